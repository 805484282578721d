// Stand-in for the PixelEngine game engine, which can't be had here: images, masks, pixel
// collision, colours and fonts, and a scene that draws nothing but records each call of the
// current frame.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace PixelEngine
{
    public record struct PixColor(byte R, byte G, byte B, byte A)
    {
        public static readonly PixColor White = new PixColor(255, 255, 255, 255);
        public static readonly PixColor Yellow = new PixColor(255, 255, 0, 255);
    }

    public class PixImage
    {
        public string Name { get; init; }
        public int Width { get; init; }
        public int Height { get; init; }
        /// <summary>
        /// Four bytes a pixel, red, green, blue, alpha, row after row.
        /// </summary>
        public byte[] Pixels { get; init; }
    }

    /// <summary>
    /// The pixels of an image that are solid: those whose alpha is above zero.
    /// </summary>
    public class PixMask
    {
        private PixImage image;

        public PixMask(PixImage image)
        {
            this.image = image;
        }

        public int MaskOffsetX { get; set; }
        public int MaskOffsetY { get; set; }

        /// <summary>
        /// Reads the image at (x + MaskOffsetX, y + MaskOffsetY); outside it nothing is solid.
        /// </summary>
        public bool IsSolid(int x, int y)
        {
            x += MaskOffsetX;
            y += MaskOffsetY;
            return x >= 0 && y >= 0 && x < image.Width && y < image.Height &&
                image.Pixels[(x + y * image.Width) * 4 + 3] > 0;
        }
    }

    public static class PixelCollision
    {
        public static bool IntersectPixels(Rectangle rectA, PixMask maskA, Rectangle rectB, PixMask maskB)
        {
            return SolidOverlap(rectA, maskA, rectB, maskB).Any();
        }

        public static void AccumulateIntersectionCenter(Rectangle rectA, PixMask maskA, Rectangle rectB, PixMask maskB,
            ref float centerX, ref float centerY, ref int numPixels)
        {
            foreach (Point pixel in SolidOverlap(rectA, maskA, rectB, maskB))
            {
                centerX += pixel.X;
                centerY += pixel.Y;
                numPixels++;
            }
        }

        /// <summary>
        /// The pixels of the two rectangles' overlap that are solid in both masks, a null mask
        /// being solid throughout. Right and Bottom count as inside, as TileLayer's tile
        /// rectangles are one pixel less than a tile.
        /// </summary>
        private static IEnumerable<Point> SolidOverlap(Rectangle rectA, PixMask maskA, Rectangle rectB, PixMask maskB)
        {
            for (int y = Math.Max(rectA.Top, rectB.Top); y <= Math.Min(rectA.Bottom, rectB.Bottom); y++)
                for (int x = Math.Max(rectA.Left, rectB.Left); x <= Math.Min(rectA.Right, rectB.Right); x++)
                {
                    if ((maskA == null || maskA.IsSolid(x - rectA.X, y - rectA.Y)) &&
                        (maskB == null || maskB.IsSolid(x - rectB.X, y - rectB.Y)))
                        yield return new Point(x, y);
                }
        }
    }

    /// <summary>
    /// A fixed-size font: every character is CharWidth by CharHeight.
    /// </summary>
    public class PixFont
    {
        public PixFont(int charWidth, int charHeight)
        {
            CharWidth = charWidth;
            CharHeight = charHeight;
        }

        public int CharWidth { get; private set; }
        public int CharHeight { get; private set; }

        public Vector2 Measure(string text, float scale)
        {
            string[] lines = (text ?? "").Split('\n');
            return new Vector2(lines.Max(line => line.Length) * CharWidth, lines.Length * CharHeight) * scale;
        }
    }

    /// <summary>
    /// One recorded drawing call: an image (Source is the part of it drawn) or a text.
    /// </summary>
    public record PixDrawCall(PixImage Image, string Text, float X, float Y, float Width, float Height,
        float Depth, Rectangle Source, PixColor Tint);

    public class PixScene
    {
        public List<PixDrawCall> Drawn { get; } = new List<PixDrawCall>();

        public void DrawImage(PixImage image, float x, float y, float depth, ref Rectangle source, PixColor tint)
        {
            Drawn.Add(new PixDrawCall(image, null, x, y, source.Width, source.Height, depth, source, tint));
        }

        public void DrawImage(PixImage image, float x, float y, float width, float height, float depth, PixColor tint)
        {
            Drawn.Add(new PixDrawCall(image, null, x, y, width, height, depth,
                new Rectangle(0, 0, image.Width, image.Height), tint));
        }

        public void DrawText(string text, float x, float y, float depth, PixColor color)
        {
            Drawn.Add(new PixDrawCall(null, text, x, y, 0, 0, depth, Rectangle.Empty, color));
        }
    }
}
