/*
 * A nine-patch frame around an empty child that is 8 pixel units tall; SetSize widens that child
 * to the given size plus 10 pixel units.
 */
using PixelEngine;

namespace Ascent
{
    public class BreathMeter : NinePatch
    {
        public BreathMeter()
            :base(PixGame.Instance.GetImage("BreathMeter"))
        {
            Child = new UIElement { Height = PixGame.PixelScale * 8 };
        }

        public void SetSize(float size)
        {
            // For example, with PixelScale 2 and size 40, the child width becomes 40 + 20 = 60.
            Child.Width = size + PixGame.PixelScale * 10;
        }
    }
}
