/*
 * A level object showing its Text property in a speech bubble; scene, update and draw each go to
 * the sign first, then to the bubble.
 */
using PixelEngine;
using TileLib;

namespace Ascent
{
    /// <summary>
    /// A level object that says its Text property in a speech bubble that follows it.
    /// </summary>
    public class Sign : PixEntity, ILevelPropertyObject
    {
        private SpeechBubble bubble = new SpeechBubble();

        public Sign()
        {
            Animation = AscentGame.LoadAnimation("Sign");
        }

        public void SetProperties(LevelObjectProperties properties)
        {
            // The bubble is given the sign as its speaker, and it is kept by the sign's own update
            // and draw.
            bubble.SayText(this, properties.GetProperty("Text"));
        }

        public override void SetScene(PixScene scene)
        {
            base.SetScene(scene);
            bubble.SetScene(scene);
        }

        public override void Update(float secondsElapsed)
        {
            base.Update(secondsElapsed);
            bubble.Update(secondsElapsed);
        }

        public override void Draw()
        {
            base.Draw();
            bubble.Draw();
        }
    }
}
