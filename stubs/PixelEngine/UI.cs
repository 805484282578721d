// Stand-in for the PixelEngine game engine, which can't be had here: the user interface, laid
// out plainly, handing touches and gestures down its tree and drawing into the scene's record.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace PixelEngine
{
    public enum EHorizontalAlignment
    {
        Stretch,
        Left,
        Center,
        Right
    }

    public enum EVerticalAlignment
    {
        Stretch,
        Top,
        Center,
        Bottom
    }

    public class UserInterface
    {
        private List<UIElement> activeInput = new List<UIElement>();
        private Dictionary<int, UIElement> captures = new Dictionary<int, UIElement>();
        private Dictionary<int, (Vector2 Start, float Time, Vector2 Last)> fingers =
            new Dictionary<int, (Vector2, float, Vector2)>();

        public UIElement RootUIElement { get; set; }
        public bool NeedLayoutUpdate { get; set; }

        /// <summary>
        /// The top of the active-input stack; setting it replaces the whole stack.
        /// </summary>
        public UIElement ActiveInputUIElement
        {
            get { return activeInput.LastOrDefault(); }
            set
            {
                activeInput.Clear();
                activeInput.Add(value);
            }
        }

        public void PushActiveInputElement(UIElement element)
        {
            activeInput.Add(element);
        }

        public void PopActiveInputElement()
        {
            activeInput.RemoveAt(activeInput.Count - 1);
        }

        internal void Capture(int touchID, UIElement element)
        {
            captures[touchID] = element;
        }

        internal void Release(UIElement element)
        {
            foreach (int touchID in captures.Where(capture => capture.Value == element).Select(capture => capture.Key).ToList())
                captures.Remove(touchID);
        }

        /// <summary>
        /// The top active element's HandleInput, then each touch and the gesture it makes: a
        /// finger that moves drags, one lifted soon near where it began taps.
        /// </summary>
        internal void HandleInput(List<PixTouch> touches, float time)
        {
            Layout();
            ActiveInputUIElement?.HandleInput(PixGameBase.InputManager);
            foreach (PixTouch touch in touches)
            {
                Dispatch(touch.TouchID, touch.Position, (element, position) => element.HandleTouch(touch with { Position = position }));
                if (touch.TouchState == EPixTouchState.Began)
                {
                    fingers[touch.TouchID] = (touch.Position, time, touch.Position);
                    continue;
                }
                if (!fingers.TryGetValue(touch.TouchID, out var finger))
                    continue;
                PixGesture gesture = null;
                if (touch.TouchState == EPixTouchState.Moved && touch.Position != finger.Last)
                    gesture = new PixGesture(EPixGestureType.Drag, touch.Position, touch.Position - finger.Last);
                else if (touch.TouchState == EPixTouchState.Ended && time - finger.Time < 0.5f &&
                    Vector2.Distance(touch.Position, finger.Start) < 20)
                    gesture = new PixGesture(EPixGestureType.Tap, touch.Position, Vector2.Zero);
                if (gesture != null)
                    Dispatch(touch.TouchID, gesture.Position, (element, position) => element.HandleGesture(gesture with { Position = position }));
                if (touch.TouchState == EPixTouchState.Ended || touch.TouchState == EPixTouchState.Cancel)
                    fingers.Remove(touch.TouchID);
                else
                    fingers[touch.TouchID] = (finger.Start, finger.Time, touch.Position);
            }
        }

        /// <summary>
        /// A captured finger goes to its capturer first, then down the top active element's tree.
        /// </summary>
        private void Dispatch(int touchID, Vector2 position, Func<UIElement, Vector2, bool> handle)
        {
            if (captures.TryGetValue(touchID, out UIElement capturer) && capturer.Visible &&
                handle(capturer, position - capturer.Position))
                return;
            if (ActiveInputUIElement != null)
                DispatchDown(ActiveInputUIElement, position, handle);
        }

        /// <summary>
        /// Visible elements whose area holds the point, last-added child first, each given the
        /// point relative to itself.
        /// </summary>
        private static bool DispatchDown(UIElement element, Vector2 position, Func<UIElement, Vector2, bool> handle)
        {
            if (!element.Visible || position.X < element.Position.X || position.Y < element.Position.Y ||
                position.X >= element.Position.X + element.Size.X || position.Y >= element.Position.Y + element.Size.Y)
                return false;
            for (int n = element.Children.Count - 1; n >= 0; n--)
                if (DispatchDown(element.Children[n], position, handle))
                    return true;
            return handle(element, position - element.Position);
        }

        private void Layout()
        {
            if (NeedLayoutUpdate && RootUIElement != null)
            {
                NeedLayoutUpdate = false;
                RootUIElement.Arrange(0, 0, PixGame.Instance.ScreenWidth, PixGame.Instance.ScreenHeight);
            }
        }

        internal void Draw()
        {
            Layout();
            RootUIElement?.Draw();
        }
    }

    public class UIElement
    {
        private float width;
        private float height;

        public List<UIElement> Children { get; } = new List<UIElement>();
        public bool Visible { get; set; } = true;
        public EHorizontalAlignment HorizontalAlignment { get; set; }
        public EVerticalAlignment VerticalAlignment { get; set; }
        public float HorizontalPadding { get; set; }
        public float VerticalPadding { get; set; }
        public PixColor BackgroundColor { get; set; }
        /// <summary>
        /// Where the last layout put the element, in screen pixels.
        /// </summary>
        public Vector2 Position { get; private set; }
        public Vector2 Size { get; private set; }

        /// <summary>
        /// A size set here wins over the content's; 0 is unset.
        /// </summary>
        public float Width
        {
            get { return width; }
            set { width = value; PixGame.Instance.UserInterface.NeedLayoutUpdate = true; }
        }

        public float Height
        {
            get { return height; }
            set { height = value; PixGame.Instance.UserInterface.NeedLayoutUpdate = true; }
        }

        public virtual void HandleInput(PixInputManager inputManager)
        {
        }

        public virtual bool HandleTouch(PixTouch touch)
        {
            return false;
        }

        public virtual bool HandleGesture(PixGesture gesture)
        {
            return false;
        }

        public void CaptureTouch(int touchID)
        {
            PixGame.Instance.UserInterface.Capture(touchID, this);
        }

        public void ReleaseTouch()
        {
            PixGame.Instance.UserInterface.Release(this);
        }

        /// <summary>
        /// The content's size, here the largest child's; null for an element with no content,
        /// which fills the space it is given.
        /// </summary>
        protected virtual Vector2? ContentSize
        {
            get
            {
                if (Children.Count == 0)
                    return null;
                return new Vector2(Children.Max(child => child.DesiredSize.X), Children.Max(child => child.DesiredSize.Y));
            }
        }

        internal Vector2 DesiredSize
        {
            get
            {
                Vector2 content = ContentSize ?? Vector2.Zero;
                return new Vector2(width > 0 ? width : content.X + 2 * HorizontalPadding,
                    height > 0 ? height : content.Y + 2 * VerticalPadding);
            }
        }

        internal void Arrange(float x, float y, float availableWidth, float availableHeight)
        {
            bool fills = ContentSize == null;
            Vector2 size = DesiredSize;
            if (width <= 0 && (fills || HorizontalAlignment == EHorizontalAlignment.Stretch))
                size.X = availableWidth;
            if (height <= 0 && (fills || VerticalAlignment == EVerticalAlignment.Stretch))
                size.Y = availableHeight;
            if (HorizontalAlignment == EHorizontalAlignment.Center)
                x += (availableWidth - size.X) / 2;
            else if (HorizontalAlignment == EHorizontalAlignment.Right)
                x += availableWidth - size.X;
            if (VerticalAlignment == EVerticalAlignment.Center)
                y += (availableHeight - size.Y) / 2;
            else if (VerticalAlignment == EVerticalAlignment.Bottom)
                y += availableHeight - size.Y;
            Position = new Vector2(x, y);
            Size = size;
            ArrangeChildren(x + HorizontalPadding, y + VerticalPadding, size.X - 2 * HorizontalPadding, size.Y - 2 * VerticalPadding);
        }

        /// <summary>
        /// Each child is placed in the whole content area by its alignment.
        /// </summary>
        protected virtual void ArrangeChildren(float x, float y, float width, float height)
        {
            foreach (UIElement child in Children)
                child.Arrange(x, y, width, height);
        }

        public void Draw()
        {
            if (!Visible)
                return;
            DrawContent();
            foreach (UIElement child in Children)
                child.Draw();
        }

        protected virtual void DrawContent()
        {
        }
    }

    public class Dock : UIElement
    {
    }

    /// <summary>
    /// Children one after another along the stack, each as long as it wants.
    /// </summary>
    public abstract class StackPanel : UIElement
    {
        private bool horizontal;

        protected StackPanel(bool horizontal)
        {
            this.horizontal = horizontal;
        }

        protected override Vector2? ContentSize
        {
            get
            {
                Vector2 size = Vector2.Zero;
                foreach (UIElement child in Children)
                {
                    Vector2 childSize = child.DesiredSize;
                    size = horizontal ? new Vector2(size.X + childSize.X, Math.Max(size.Y, childSize.Y))
                        : new Vector2(Math.Max(size.X, childSize.X), size.Y + childSize.Y);
                }
                return size;
            }
        }

        protected override void ArrangeChildren(float x, float y, float width, float height)
        {
            foreach (UIElement child in Children)
            {
                Vector2 childSize = child.DesiredSize;
                child.Arrange(x, y, horizontal ? childSize.X : width, horizontal ? height : childSize.Y);
                if (horizontal)
                    x += childSize.X;
                else
                    y += childSize.Y;
            }
        }
    }

    public class HorizontalStack : StackPanel
    {
        public HorizontalStack()
            : base(true)
        {
        }
    }

    public class VerticalStack : StackPanel
    {
        public VerticalStack()
            : base(false)
        {
        }
    }

    public class UIElementWrapper : UIElement
    {
        public UIElement Child
        {
            get { return Children.FirstOrDefault(); }
            set
            {
                Children.Clear();
                Children.Add(value);
            }
        }
    }

    /// <summary>
    /// A frame image stretched around its child.
    /// </summary>
    public class NinePatch : UIElementWrapper
    {
        private PixImage image;

        public NinePatch(PixImage image)
        {
            this.image = image;
        }

        protected override void DrawContent()
        {
            PixGame.Instance.Scene.DrawImage(image, Position.X, Position.Y, Size.X, Size.Y, 0, PixColor.White);
        }
    }

    public class TextBlock : UIElement
    {
        public TextBlock()
        {
        }

        public TextBlock(string text)
        {
            Text = text;
        }

        public string Text { get; set; }
        public PixColor TextColor { get; set; } = PixColor.White;

        protected override Vector2? ContentSize
        {
            get { return PixGame.Instance.DefaultFont.Measure(Text, 1.0f); }
        }

        protected override void DrawContent()
        {
            PixGame.Instance.Scene.DrawText(Text, Position.X + HorizontalPadding, Position.Y + VerticalPadding, 0, TextColor);
        }
    }

    public class ImageElement : UIElement
    {
        public ImageElement()
        {
        }

        public ImageElement(string imageName)
            : this(PixGame.Instance.GetImage(imageName))
        {
        }

        public ImageElement(PixImage image)
        {
            Image = image;
        }

        public PixImage Image { get; set; }
        public float Scale { get; set; } = 1.0f;
        public float Alpha { get; set; } = 1.0f;

        protected override Vector2? ContentSize
        {
            get { return Image == null ? null : new Vector2(Image.Width, Image.Height) * Scale; }
        }

        protected override void DrawContent()
        {
            if (Image != null)
                PixGame.Instance.Scene.DrawImage(Image, Position.X, Position.Y, Size.X, Size.Y, 0,
                    new PixColor(255, 255, 255, (byte)(Alpha * 255)));
        }
    }

    /// <summary>
    /// A framed body with a row under it for each input; shown on top of the active input.
    /// </summary>
    public class InputDialog : NinePatch
    {
        private VerticalStack rows = new VerticalStack();

        public InputDialog(PixImage ninePatchImage, UIElement bodyElement)
            : base(ninePatchImage)
        {
            HorizontalAlignment = EHorizontalAlignment.Center;
            VerticalAlignment = EVerticalAlignment.Center;
            rows.Children.Add(bodyElement);
            Child = rows;
        }

        public void AddInput(DialogInput input)
        {
            input.Dialog = this;
            rows.Children.Add(input);
        }

        public void Show()
        {
            Visible = true;
            PixGame.Instance.UserInterface.PushActiveInputElement(this);
            PixGame.Instance.UserInterface.NeedLayoutUpdate = true;
        }

        public void Close()
        {
            Visible = false;
            PixGame.Instance.UserInterface.PopActiveInputElement();
        }
    }

    /// <summary>
    /// A dialog's row: tapping it closes the dialog, then runs the action.
    /// </summary>
    public class DialogInput : TextBlock
    {
        private Action action;

        public DialogInput(string text, Action action)
            : base(text)
        {
            this.action = action;
        }

        internal InputDialog Dialog { get; set; }

        public override bool HandleGesture(PixGesture gesture)
        {
            if (gesture.GestureType != EPixGestureType.Tap)
                return false;
            Dialog.Close();
            action?.Invoke();
            return true;
        }
    }
}
