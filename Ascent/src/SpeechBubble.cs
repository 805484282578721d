/*
 * Draws a nine-patch speech bubble with centered white text above a speaker object. Update makes
 * the bubble at least as large as its image, flips the tail image when the speaker nears a screen
 * edge, and places the bubble and text relative to the speaker. SayText sets the contents and
 * calls Update(0) at once, so the layout is right before the next draw. Speaker must be set before
 * any Update, because Update reads it unconditionally. Draw skips everything while the text is
 * empty.
 */
using System;
using System.Linq;
using PixelEngine;

using Sce.PlayStation.Core.Input;

namespace Ascent
{
    public class SpeechBubble : NinePatchDrawable
    {
        private PixText text;
        private PixImage leftImage;
        private PixImage rightImage;

        public PixCollidableObject Speaker { get; private set; }

        private bool left = true;

        public SpeechBubble()
            : base(PixGame.Instance.GetImage("SpeechBubble"))
        {
            text = new PixText();
            text.Color = PixColor.White;
            Depth = 0.1f;
            text.Depth = Depth - 0.01f;

            leftImage = PixGame.Instance.GetImage("SpeechBubble");
            rightImage = PixGame.Instance.GetImage("SpeechBubbleRight");
        }
        public override void SetScene(PixScene scene)
        {
            base.SetScene(scene);
            // The text is a separate drawable and must join the same scene as the bubble.
            text.SetScene(scene);
        }

        public void SayText(PixCollidableObject speaker, string contents)
        {
            Speaker = speaker;
            SayText(contents);
        }
        public void SayText(string contents)
        {
            text.Clear();
            text.Append(contents);
            Update(0.0f);
        }

        public override void Update(float secondsElapsed)
        {
            width = Math.Max(text.Width, Image.Width);
            height = Math.Max(text.Height, Image.Height);

            // The two thresholds keep the current side between them, so the bubble does not
            // flicker. With CameraX 0 and ScreenWidth 960, the bubble switches to the right image
            // when MidX drops below 240 and back to the left image only when MidX passes 720.
            if (left && Speaker.MidX < PixGame.Instance.CameraX + PixGame.Instance.ScreenWidth * 0.25f)
            {
                left = false;
                SetImageWithoutResizing(rightImage);
            }
            else if (Speaker.MidX > PixGame.Instance.CameraX + PixGame.Instance.ScreenWidth * 0.75f)
            {
                left = true;
                SetImageWithoutResizing(leftImage);
            }

            if (left)
            {
                // Left-side placement puts the bubble's right edge CornerTexelWidth past the
                // speaker's right edge, while right-side placement starts the bubble
                // CornerTexelWidth left of the speaker.
                X = Speaker.BoundingBox.Right - (Width - CornerTexelWidth);
            }
            else
            {
                X = Speaker.X - CornerTexelWidth;
            }
            // The bubble's bottom rests on the speaker's top Y.
            Y = Speaker.Y - Height;

            text.X = X + (Width - text.Width) / 2;
            // The text is centered in the bubble and then raised by 3 pixel units.
            text.Y = Y + (Height - text.Height) / 2 - PixGame.PixelScale * 3;

            base.Update(secondsElapsed);
        }
        public override void Draw()
        {
            // Null or empty text hides the bubble as well as the text.
            if (string.IsNullOrEmpty(text.Text))
                return;
            base.Draw();
            text.Draw();
        }
    }
}
