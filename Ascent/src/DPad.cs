using PixelEngine;

namespace Ascent
{
    /// <summary>
    /// The scale of the touch controls; ButtonDock.UpdateScale applies a change.
    /// </summary>
    public static class DPad
    {
        public static int Scale { get; set; } = 4;
    }

    /// <summary>
    /// An on-screen button, its image in a padded wrapper, holding its action down while a finger
    /// is on it.
    /// </summary>
    public class DPadTouchButton : UIElementWrapper
    {
        private string actionName;

        public DPadTouchButton(string imageName, string actionName)
        {
            this.actionName = actionName;
            Child = new ImageElement(imageName);
        }

        public override bool HandleTouch(PixTouch touch)
        {
            bool down = touch.TouchState != EPixTouchState.Ended && touch.TouchState != EPixTouchState.Cancel;
            PixGame.InputManager.SetActionDown(actionName, down);
            // The finger keeps the button until it lifts, even if it slides off.
            if (down)
                CaptureTouch(touch.TouchID);
            else
                ReleaseTouch();
            return true;
        }
    }
}
