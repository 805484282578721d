using System.Collections.Generic;
using System.Linq;
using Ascent;
using PixelEngine;
using Sce.PlayStation.Core.Input;
using Xunit;

// The engine and the device keep static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs the game as AppMain does, frame by frame, with buttons and touches set on the device.
    /// </summary>
    public class Play
    {
        public PSMHost Host { get; } = new PSMHost();
        public int Width;
        public int Height;

        public Play()
        {
            Host.SetScreenScale(960, ref Width, ref Height);
            Host.StartGame(new AscentGame(Width, Height, 4, false, true));
            Frame(0);
        }

        public static List<PixDrawCall> Drawn { get { return PixGame.Instance.Scene.Drawn; } }

        public void Frame(GamePadButtons buttons, params TouchData[] touches)
        {
            GamePad.SetData(buttons);
            Touch.SetData(touches);
            Host.Update();
        }

        public static TouchData Finger(int id, TouchStatus status, Microsoft.Xna.Framework.Vector2 at)
        {
            return new TouchData { ID = id, Status = status, Position = new Sce.PlayStation.Core.Vector2(at.X, at.Y) };
        }

        /// <summary>
        /// A finger put down and lifted.
        /// </summary>
        public void Tap(Microsoft.Xna.Framework.Vector2 at)
        {
            Frame(0, Finger(9, TouchStatus.Down, at));
            Frame(0, Finger(9, TouchStatus.Up, at));
        }

        /// <summary>
        /// A finger put down, moved and lifted, with the buttons held throughout.
        /// </summary>
        public void Drag(GamePadButtons buttons, Microsoft.Xna.Framework.Vector2 from, Microsoft.Xna.Framework.Vector2 to)
        {
            Frame(buttons, Finger(1, TouchStatus.Down, from));
            Frame(buttons, Finger(1, TouchStatus.Move, to));
            Frame(buttons, Finger(1, TouchStatus.Up, to));
        }

        public static Microsoft.Xna.Framework.Vector2 Centre(UIElement element)
        {
            return element.Position + element.Size / 2;
        }

        public static IEnumerable<UIElement> Elements(UIElement element)
        {
            return new[] { element }.Concat(element.Children.SelectMany(Elements));
        }

        public static IEnumerable<T> Shown<T>()
        {
            return Elements(PixGame.Instance.UserInterface.RootUIElement).OfType<T>();
        }

        public static DPadTouchButton Button(string imageName)
        {
            return Shown<DPadTouchButton>().Single(button => ((ImageElement)button.Child).Image.Name == imageName);
        }

        public static IEnumerable<PixDrawCall> DrawnImages(string imageName)
        {
            return Drawn.Where(call => call.Image?.Name == imageName);
        }
    }
}
