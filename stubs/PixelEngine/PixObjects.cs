// Stand-in for the PixelEngine game engine, which can't be had here: the scene's objects, each
// drawing itself into the scene it was given.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace PixelEngine
{
    public class Pix2DLocatableObject
    {
        public float X { get; set; }
        public float Y { get; set; }
    }

    public class PixCollidableObject : Pix2DLocatableObject
    {
        protected float width;
        protected float height;

        public float Width { get { return width; } }
        public float Height { get { return height; } }
        public float MidX { get { return X + width / 2; } }
        public float Depth { get; set; }
        public bool Enabled { get; set; } = true;
        /// <summary>
        /// Null is solid throughout the bounding box.
        /// </summary>
        public PixMask Mask { get; set; }
        public string CollisionGroup { get; private set; }
        protected PixScene Scene { get; private set; }

        public virtual Rectangle BoundingBox
        {
            get { return new Rectangle((int)X, (int)Y, (int)width, (int)height); }
        }

        public void SetCollisionGroup(string group)
        {
            CollisionGroup = group;
        }

        public virtual void SetScene(PixScene scene)
        {
            Scene = scene;
        }

        public virtual void Update(float secondsElapsed)
        {
        }

        public virtual void Draw()
        {
        }
    }

    /// <summary>
    /// Frames cut from the image left to right, then top to bottom; frame 0 shows until a
    /// sequence plays.
    /// </summary>
    public class PixAnimation
    {
        private Dictionary<string, int[]> sequences = new Dictionary<string, int[]>();
        private int frame;

        public PixAnimation(PixImage image, int frameWidth, int frameHeight)
        {
            Image = image;
            FrameWidth = frameWidth;
            FrameHeight = frameHeight;
        }

        public PixImage Image { get; private set; }
        public int FrameWidth { get; private set; }
        public int FrameHeight { get; private set; }

        public Rectangle FrameRectangle
        {
            get
            {
                int columns = Image.Width / FrameWidth;
                return new Rectangle(frame % columns * FrameWidth, frame / columns * FrameHeight, FrameWidth, FrameHeight);
            }
        }

        /// <summary>
        /// The stand-in shows a sequence's first frame; its timing is kept by no caller.
        /// </summary>
        public void AddSequence(string name, int[] frames, float secondsPerFrame, bool loop)
        {
            sequences[name] = frames;
        }

        public void PlaySequence(string name)
        {
            frame = sequences[name][0];
        }
    }

    public class PixEntity : PixCollidableObject
    {
        private PixAnimation animation;

        public PixAnimation Animation
        {
            get { return animation; }
            set
            {
                animation = value;
                width = value.FrameWidth;
                height = value.FrameHeight;
            }
        }

        public override void Draw()
        {
            Rectangle frame = animation.FrameRectangle;
            Scene?.DrawImage(animation.Image, X, Y, Depth, ref frame, PixColor.White);
        }
    }

    /// <summary>
    /// Text measured with its font and scale; Width and Height follow every change.
    /// </summary>
    public class PixText : PixCollidableObject
    {
        private string text = "";
        private float scale = 1.0f;
        private PixFont font = PixGame.Instance.DefaultFont;

        public PixColor Color { get; set; } = PixColor.White;

        public string Text
        {
            get { return text; }
            set { text = value ?? ""; Measure(); }
        }

        public float Scale
        {
            get { return scale; }
            set { scale = value; Measure(); }
        }

        public PixFont Font
        {
            get { return font; }
            set { font = value; Measure(); }
        }

        public void Clear()
        {
            Text = "";
        }

        public void Append(string contents)
        {
            Text += contents;
        }

        private void Measure()
        {
            Vector2 size = font.Measure(text, scale);
            width = size.X;
            height = size.Y;
        }

        public override void Draw()
        {
            Scene?.DrawText(text, X, Y, Depth, Color);
        }
    }

    /// <summary>
    /// An image drawn at width by height; the stand-in stretches it whole.
    /// </summary>
    public class NinePatchDrawable : PixCollidableObject
    {
        public NinePatchDrawable(PixImage image)
        {
            Image = image;
            width = image.Width;
            height = image.Height;
        }

        public PixImage Image { get; private set; }

        /// <summary>
        /// The width of the image's corners: a third of it.
        /// </summary>
        public int CornerTexelWidth { get { return Image.Width / 3; } }

        public void SetImageWithoutResizing(PixImage image)
        {
            Image = image;
        }

        public override void Draw()
        {
            Scene?.DrawImage(Image, X, Y, width, height, Depth, PixColor.White);
        }
    }
}
