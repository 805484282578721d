/*
 * Builds the bottom-docked on-screen controls, which start hidden. In touch mode it adds a
 * translucent joystick pad at the lower left, whose touchpad feeds the "MoveLeftRight" and
 * "MoveUpDown" input axes. It also adds a right-hand cluster of Shoot, Action and Jump buttons. A
 * centered pause-menu button is added in every mode. UpdateScale sets all paddings and image
 * scales from DPad.Scale; the constructor calls it once, and it can be called again after
 * DPad.Scale changes. In non-touch mode the touch-only fields stay null, which is why UpdateScale
 * checks the input mode before using them.
 */
using System;
using PixelEngine;

using Sce.PlayStation.Core.Input;

namespace Ascent
{
    public class ButtonDock : Dock
    {
        private UIElementWrapper imageWrapper;
        private ImageElement padImage;

        public DPadTouchButton ShootButton { get; private set; }
        public DPadTouchButton ActionButton { get; private set; }
        private DPadTouchButton jumpButton;
        private DPadTouchButton menuButton;
        public JoyTouchpad JoyTouchPad { get; private set; }

        public ButtonDock()
        {
            Visible = false;

            HorizontalAlignment = EHorizontalAlignment.Stretch;
            VerticalAlignment = EVerticalAlignment.Bottom;
            
            if (AscentGame.UseTouchInput)
            {
                var pad = new Dock()
                {
                    HorizontalAlignment = EHorizontalAlignment.Left,
                    VerticalAlignment = EVerticalAlignment.Bottom
                };
                Children.Add(pad);


                // The pad image sits inside a wrapper, so UpdateScale can inset it from the corner
                // through the wrapper's padding without touching the touchpad that stretches over
                // the same dock.
                imageWrapper = new UIElementWrapper();
                pad.Children.Add(imageWrapper);
                padImage = new ImageElement("JoyTouchpad")
                {
                    HorizontalAlignment = EHorizontalAlignment.Left,
                    VerticalAlignment = EVerticalAlignment.Bottom,
                    Alpha = 0.25f
                };
                imageWrapper.Child = padImage;
                // The touchpad stretches across the whole pad dock and holds a reference to the
                // pad image; a downward swipe is mapped to the "Stomp" action.
                JoyTouchPad = new JoyTouchpad
                {
                    MaxPixelScale = DPad.Scale,
                    HorizontalAlignment = EHorizontalAlignment.Stretch,
                    VerticalAlignment = EVerticalAlignment.Stretch,
                    SwipeDownAction = "Stomp",
                    PadImage = padImage
                };
                // These axes read the touchpad's horizontal and vertical positions, so movement
                // code queries the named axes the same way it would in any other input mode.
                PixGame.InputManager.AddAxis("MoveLeftRight", new JoyTouchpadAxis(JoyTouchPad, EJoyToucpadAxisType.Horizontal));
                PixGame.InputManager.AddAxis("MoveUpDown", new JoyTouchpadAxis(JoyTouchPad, EJoyToucpadAxisType.Vertical));
                pad.Children.Add(JoyTouchPad);

                



                var buttons = new HorizontalStack
                {
                    HorizontalAlignment = EHorizontalAlignment.Right,
                    VerticalAlignment = EVerticalAlignment.Bottom,
                    HorizontalPadding = PixGame.PixelScale,
                    VerticalPadding = DPad.Scale
                };

                // Shoot sits to the left of a vertical stack that holds Action above Jump.
                buttons.Children.Add(ShootButton = new DPadTouchButton("Shoot", "Shoot")
                {
                    VerticalAlignment = EVerticalAlignment.Bottom
                });

                var rightButtonStack = new VerticalStack();
                rightButtonStack.Children.Add(ActionButton = new DPadTouchButton("Action", "Action")
                {
                    HorizontalAlignment = EHorizontalAlignment.Center,
                    VerticalAlignment = EVerticalAlignment.Center
                });
                rightButtonStack.Children.Add(jumpButton = new DPadTouchButton("Jump", "Jump")
                {
                    HorizontalAlignment = EHorizontalAlignment.Center,
                    VerticalAlignment = EVerticalAlignment.Center
                });
                buttons.Children.Add(rightButtonStack);

                Children.Add(buttons);
            }

            // This button is added outside the touch check, so the pause menu can be reached in
            // every input mode.
            Children.Add(menuButton = new DPadTouchButton("ShowPauseMenu", "ShowMenu")
            {
                HorizontalAlignment = EHorizontalAlignment.Center,
                VerticalAlignment = EVerticalAlignment.Bottom
            });

            UpdateScale();
        }

        /// <summary>
        /// All sizes are multiples of DPad.Scale: the pad inset is 5, Shoot's horizontal padding is
        /// 6, and the other buttons use 4 horizontally; all buttons use 3 vertically. For example,
        /// DPad.Scale 2 gives the Action button 8 by 6 padding.
        /// </summary>
        public void UpdateScale()
        {
            if (AscentGame.UseTouchInput)
            {
                imageWrapper.HorizontalPadding = 5 * DPad.Scale;
                imageWrapper.VerticalPadding = 5 * DPad.Scale;
                padImage.Scale = DPad.Scale;

                ActionButton.HorizontalPadding = 4 * DPad.Scale;
                ActionButton.VerticalPadding = 3 * DPad.Scale;
                (ActionButton.Child as ImageElement).Scale = DPad.Scale;

                ShootButton.HorizontalPadding = 6 * DPad.Scale;
                ShootButton.VerticalPadding = 3 * DPad.Scale;
                (ShootButton.Child as ImageElement).Scale = DPad.Scale;

                jumpButton.HorizontalPadding = 4 * DPad.Scale;
                jumpButton.VerticalPadding = 3 * DPad.Scale;
                (jumpButton.Child as ImageElement).Scale = DPad.Scale;
            }

            // The menu button is scaled outside the touch check because it exists in every mode.
            menuButton.HorizontalPadding = 4 * DPad.Scale;
            menuButton.VerticalPadding = 3 * DPad.Scale;
            (menuButton.Child as ImageElement).Scale = DPad.Scale;
        }
    }
}
