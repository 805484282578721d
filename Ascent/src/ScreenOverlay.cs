/*
 * Lets a single finger drag the in-game camera. HandleTouch captures a touch when it begins, moves
 * or stays still, remembers its ID and sets ForceCameraOffset. HandleGesture turns drag deltas
 * into camera offsets only while that capture is held. Outside play, or while the player is
 * disabled, all input goes to the base class.
 */
using PixelEngine;
using Microsoft.Xna.Framework;

using Sce.PlayStation.Core.Input;


namespace Ascent
{
    /// <summary>
    /// Selects which axis of a joy touchpad a JoyTouchpadAxis reports.
    /// </summary>
    public enum EJoyToucpadAxisType
    {
        Horizontal,
        Vertical
    }

    public class ScreenOverlay : UIElement
    {
        int touchID;
        bool havePress = false;

        public override bool HandleGesture(PixGesture gesture)
        {
            if (!InGameState.Instance.InGame || !InGameState.Instance.Player.Enabled)
                return false;

            if (havePress && gesture.GestureType == EPixGestureType.Drag)
            {
                // The delta is negated so the camera moves opposite to the drag.
                InGameState.Instance.OffsetCamera(-gesture.Delta.X, -gesture.Delta.Y);
                return true;
            }

            return base.HandleGesture(gesture);
        }
        
        public override bool HandleTouch(PixTouch touch)
        {
            if (!InGameState.Instance.InGame || !InGameState.Instance.Player.Enabled)
                return base.HandleTouch(touch);

            // Once a finger is captured, any other touch goes to the base class, so a second
            // finger cannot take over the camera drag.
            if (havePress && touch.TouchID != touchID)
            {
                return base.HandleTouch(touch);
            }

            switch (touch.TouchState)
            {
                case EPixTouchState.Began:
                case EPixTouchState.Moved:
                    // On the first Began or Moved event, Capture sets havePress, so the check
                    // below returns true at once.
                    if (!havePress)
                    {
                        Capture(touch);
                    }
                    if (havePress)
                    {
                        InGameState.Instance.ForceCameraOffset = true;
                        return true;
                    }
                    break;
                case EPixTouchState.Ended:
                case EPixTouchState.Cancel:
                    if (havePress)
                    {
                        ReleaseTouch();
                    }
                    // Cleared whether or not a press was held, so the next touch starts fresh.
                    havePress = false;
                    break;
                case EPixTouchState.Stationary:
                    // The guard above lets only the captured finger (or any finger when none is
                    // held) reach here; capturing again refreshes touchID and then falls through
                    // to return true.
                    Capture(touch);
                    break;
            }

            return true;
        }
        
        /// <summary>
        /// Records the ID and captures the touch through the base class, so later events for this
        /// finger are routed to this element.
        /// </summary>
        private void Capture(PixTouch touch)
        {
            touchID = touch.TouchID;
            CaptureTouch(touch.TouchID);
            havePress = true;
        }
    }
}
