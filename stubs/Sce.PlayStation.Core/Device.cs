// Stand-in for the handheld's SDK, a device these machines lack: a 960x544 screen that shows
// nothing, system events that never come, and gamepad buttons and touches that a test or example
// sets with GamePad.SetData and Touch.SetData.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Sce.PlayStation.Core
{
    public struct Vector2
    {
        public float X;
        public float Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }
    }
}

namespace Sce.PlayStation.Core.Environment
{
    public static class SystemEvents
    {
        public static void CheckEvents()
        {
        }
    }
}

namespace Sce.PlayStation.Core.Graphics
{
    public class GraphicsContext
    {
        private Stopwatch frameClock = Stopwatch.StartNew();

        public int ScreenWidth { get { return 960; } }
        public int ScreenHeight { get { return 544; } }

        /// <summary>
        /// Waits out the rest of the frame, a sixtieth of a second since the last swap.
        /// </summary>
        public void SwapBuffers()
        {
            int wait = (int)(1000.0 / 60 - frameClock.Elapsed.TotalMilliseconds);
            if (wait > 0)
                Thread.Sleep(wait);
            frameClock.Restart();
        }
    }
}

namespace Sce.PlayStation.Core.Input
{
    [Flags]
    public enum GamePadButtons
    {
        Left = 1,
        Up = 2,
        Right = 4,
        Down = 8,
        Square = 16,
        Triangle = 32,
        Circle = 64,
        Cross = 128,
        Start = 256,
        Select = 512,
        L = 1024,
        R = 2048
    }

    public struct GamePadData
    {
        public GamePadButtons Buttons;
    }

    public static class GamePad
    {
        private static GamePadButtons held;

        public static GamePadData GetData(int deviceIndex)
        {
            return new GamePadData { Buttons = held };
        }

        /// <summary>
        /// The buttons held from now on.
        /// </summary>
        public static void SetData(GamePadButtons buttons)
        {
            held = buttons;
        }
    }

    public enum TouchStatus
    {
        Down,
        Move,
        Up,
        Canceled
    }

    /// <summary>
    /// A finger on the screen; its position is in screen pixels.
    /// </summary>
    public struct TouchData
    {
        public int ID;
        public TouchStatus Status;
        public Vector2 Position;
    }

    public static class Touch
    {
        private static List<TouchData> touches = new List<TouchData>();

        public static List<TouchData> GetData(int deviceIndex)
        {
            return touches;
        }

        /// <summary>
        /// The touches on the screen from now on.
        /// </summary>
        public static void SetData(params TouchData[] data)
        {
            touches = new List<TouchData>(data);
        }
    }
}
