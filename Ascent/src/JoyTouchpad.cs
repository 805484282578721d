using Microsoft.Xna.Framework;
using PixelEngine;

namespace Ascent
{
    /// <summary>
    /// Analog pad: the finger's offset from where it touched down gives Horizontal and Vertical in
    /// -1..1, and a quick downward swipe presses SwipeDownAction.
    /// </summary>
    public class JoyTouchpad : UIElement
    {
        private Vector2 origin;
        private Vector2 last;

        public float MaxPixelScale { get; set; }
        public string SwipeDownAction { get; set; }
        public ImageElement PadImage { get; set; }
        public float Horizontal { get; private set; }
        public float Vertical { get; private set; }

        public override bool HandleTouch(PixTouch touch)
        {
            // Full deflection is half the pad art's width at MaxPixelScale.
            float maxOffset = PadImage.Image.Width / 2 * MaxPixelScale;
            switch (touch.TouchState)
            {
                case EPixTouchState.Began:
                    origin = last = touch.Position;
                    CaptureTouch(touch.TouchID);
                    PadImage.Alpha = 1.0f;
                    break;
                case EPixTouchState.Ended:
                case EPixTouchState.Cancel:
                    Horizontal = Vertical = 0;
                    ReleaseTouch();
                    PadImage.Alpha = 0.25f;
                    break;
                default:
                    Horizontal = MathHelper.Clamp((touch.Position.X - origin.X) / maxOffset, -1, 1);
                    Vertical = MathHelper.Clamp((touch.Position.Y - origin.Y) / maxOffset, -1, 1);
                    // Half a full deflection downward within one report is a swipe.
                    if (touch.Position.Y - last.Y > maxOffset / 2)
                    {
                        PixGame.InputManager.SetActionDown(SwipeDownAction, true);
                        PixGame.InputManager.SetActionDown(SwipeDownAction, false);
                    }
                    last = touch.Position;
                    break;
            }
            return true;
        }
    }

    /// <summary>
    /// The engine axis that reads one of a JoyTouchpad's two values.
    /// </summary>
    public class JoyTouchpadAxis : PixInputAxis
    {
        private JoyTouchpad pad;
        private EJoyToucpadAxisType type;

        public JoyTouchpadAxis(JoyTouchpad pad, EJoyToucpadAxisType type)
        {
            this.pad = pad;
            this.type = type;
        }

        public override float Value
        {
            get { return type == EJoyToucpadAxisType.Horizontal ? pad.Horizontal : pad.Vertical; }
        }
    }
}
