// Stand-in for the PixelEngine game engine, which can't be had here: the game, its states and
// the frame loop, with no window. Images load from <content>/Images/<name>.png as they are.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using StbImageSharp;

namespace PixelEngine
{
    public class PixGameBase
    {
        public static PixInputManager InputManager { get; protected set; }
    }

    public class PixGame : PixGameBase
    {
        private static readonly string contentPath = Path.Combine(AppContext.BaseDirectory, "Content");
        private Dictionary<string, PixImage> images = new Dictionary<string, PixImage>();
        private PixGameState currentState;
        private float time;

        public static PixGame Instance { get; private set; }
        public static int PixelScale { get; private set; }

        public int ScreenWidth { get; private set; }
        public int ScreenHeight { get; private set; }
        public float CameraX { get; set; }
        public float CameraY { get; set; }
        public PixScene Scene { get; } = new PixScene();
        public UserInterface UserInterface { get; } = new UserInterface();
        public PixFont DefaultFont { get; private set; }

        /// <summary>
        /// fullScreen means nothing to this stand-in, which opens no window.
        /// </summary>
        public PixGame(int screenWidth, int screenHeight, int pixelScale, bool fullScreen)
        {
            Instance = this;
            PixelScale = pixelScale;
            ScreenWidth = screenWidth;
            ScreenHeight = screenHeight;
            InputManager = new PixInputManager();
            DefaultFont = new PixFont(6 * pixelScale, 8 * pixelScale);
        }

        /// <summary>
        /// Switching stops the running state, then starts the new one.
        /// </summary>
        public PixGameState CurrentState
        {
            get { return currentState; }
            set
            {
                currentState?.Stop();
                currentState = value;
                currentState.Start();
            }
        }

        public virtual void Start()
        {
        }

        /// <summary>
        /// Loaded once and kept; null where there is no such image.
        /// </summary>
        public PixImage GetImage(string name)
        {
            if (!images.TryGetValue(name, out PixImage image))
            {
                string path = Path.Combine(contentPath, "Images", name + ".png");
                if (File.Exists(path))
                {
                    ImageResult result = ImageResult.FromMemory(File.ReadAllBytes(path), ColorComponents.RedGreenBlueAlpha);
                    image = new PixImage { Name = name, Width = result.Width, Height = result.Height, Pixels = result.Data };
                }
                images[name] = image;
            }
            return image;
        }

        public object DeserializeXml(string path, Type type)
        {
            using (FileStream stream = File.OpenRead(Path.Combine(contentPath, path)))
                return new XmlSerializer(type).Deserialize(stream);
        }

        /// <summary>
        /// One frame: the input, then the user interface's input, then the running state.
        /// </summary>
        public void Update(float secondsElapsed, List<PixTouch> touches)
        {
            time += secondsElapsed;
            InputManager.Update();
            UserInterface.HandleInput(touches, time);
            currentState?.Update(secondsElapsed);
        }

        /// <summary>
        /// Records the frame's drawing in Scene: the running state, then the user interface.
        /// </summary>
        public void Draw()
        {
            Scene.Drawn.Clear();
            currentState?.Draw();
            UserInterface.Draw();
        }
    }

    public class PixGameState
    {
        public virtual void Start()
        {
        }

        public virtual void Stop()
        {
        }

        public virtual void Update(float secondsElapsed)
        {
        }

        public virtual void Draw()
        {
        }
    }
}
