using System.Collections.Generic;
using PixelEngine;
using TileLib;

namespace Ascent
{
    /// <summary>
    /// Loads the tile sets, the level's layers and objects, registers the level object
    /// definitions and starts play.
    /// </summary>
    public class AscentGame : PixGame
    {
        public static bool UseTouchInput { get; private set; }

        public AscentGame(int screenWidth, int screenHeight, int pixelScale, bool fullScreen, bool useTouchInput)
            : base(screenWidth, screenHeight, pixelScale, fullScreen)
        {
            UseTouchInput = useTouchInput;
        }

        public override void Start()
        {
            base.Start();
            foreach (TileSet tileSet in (List<TileSet>)DeserializeXml("TileSets.xml", typeof(List<TileSet>)))
                TileSet.AddTileSet(tileSet.ImageName, tileSet);
            List<TileLayer> layers = new List<TileLayer>
            {
                TileLayer.Load("Level/Background.xml"),
                TileLayer.Load("Level/Ground.xml")
            };
            var levelObjects = (List<LevelObjectInstance>)DeserializeXml("Level/Objects.xml", typeof(List<LevelObjectInstance>));

            LevelObjectDefinition.AddDefinition("Sign", new LevelObjectDefinition { ImageName = "Sign", ObjectType = typeof(Sign) });
            LevelObjectDefinition.AddDefinition("Smoke", new LevelObjectDefinition
            {
                ImageName = "Smoke",
                // Instantiate makes no smoke object of its own and hands this null.
                InitializeAction = (obj, levelObject) => new PixEntity { Animation = LoadAnimation("Smoke") }
            });

            CurrentState = new InGameState(layers, levelObjects);
        }

        /// <summary>
        /// One frame showing the whole of the named image.
        /// </summary>
        public static PixAnimation LoadAnimation(string imageName)
        {
            PixImage image = PixGame.Instance.GetImage(imageName);
            return new PixAnimation(image, image.Width, image.Height);
        }
    }
}
