// Stand-in for the PixelEngine game engine, which can't be had here: actions held and pressed,
// axes, touches and gestures.
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace PixelEngine
{
    /// <summary>
    /// A finger's first report is Began (Down), its last Ended (Lifted).
    /// </summary>
    public enum EPixTouchState
    {
        Began,
        Down = Began,
        Moved,
        Stationary,
        Ended,
        Lifted = Ended,
        Cancel
    }

    public enum EPixGestureType
    {
        Tap,
        Drag,
        Scale
    }

    public record PixTouch(int TouchID, EPixTouchState TouchState, Vector2 Position);

    public record PixGesture(EPixGestureType GestureType, Vector2 Position, Vector2 Delta);

    public abstract class PixInputAxis
    {
        public abstract float Value { get; }
    }

    /// <summary>
    /// Actions are held by the host's inputs bound to them, or by touch controls; an action is
    /// pressed in the frame it goes down.
    /// </summary>
    public class PixInputManager
    {
        private Dictionary<string, string> bindings = new Dictionary<string, string>();
        private Dictionary<string, PixInputAxis> axes = new Dictionary<string, PixInputAxis>();
        private HashSet<string> inputsDown = new HashSet<string>();
        private HashSet<string> touchHeld = new HashSet<string>();
        private HashSet<string> held = new HashSet<string>();
        private HashSet<string> pressed = new HashSet<string>();

        public void BindInput(string input, string action)
        {
            bindings[input] = action;
        }

        /// <summary>
        /// For the host: whether one of its inputs is down, seen from the next Update on.
        /// </summary>
        public void SetInputDown(string input, bool down)
        {
            if (down)
                inputsDown.Add(input);
            else
                inputsDown.Remove(input);
        }

        /// <summary>
        /// For a touch control: holds the action down, pressed at once if it was up, or lets it
        /// go at the next Update.
        /// </summary>
        public void SetActionDown(string action, bool down)
        {
            if (!down)
                touchHeld.Remove(action);
            else if (touchHeld.Add(action) && held.Add(action))
                pressed.Add(action);
        }

        public void Update()
        {
            HashSet<string> now = new HashSet<string>(touchHeld);
            foreach (string input in inputsDown)
                if (bindings.TryGetValue(input, out string action))
                    now.Add(action);
            pressed = new HashSet<string>(now.Except(held));
            held = now;
        }

        public bool IsDown(string action)
        {
            return held.Contains(action);
        }

        public bool WasPressed(string action)
        {
            return pressed.Contains(action);
        }

        public void ClearPressed()
        {
            pressed.Clear();
        }

        public void AddAxis(string name, PixInputAxis axis)
        {
            axes[name] = axis;
        }

        public float GetAxis(string name)
        {
            return axes[name].Value;
        }

        /// <summary>
        /// The image named after the input bound to the action, or null.
        /// </summary>
        public PixImage GetInputImage(string action)
        {
            string input = bindings.FirstOrDefault(binding => binding.Value == action).Key;
            return input == null ? null : PixGame.Instance.GetImage(input);
        }
    }
}
