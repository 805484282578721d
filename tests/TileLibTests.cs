/*
 * Checks the tile and level-object code against the Level XML files and the Tiles image. Each test
 * builds a fresh Play first, so PixGame.Instance exists before anything loads. Layers are read
 * from file units, scaled on load, queried by grid cell, drawn with parallax and tested for pixel
 * collision against small probes. The later tests cover tile sets, object properties,
 * instantiation from definitions and the static text font. Tile-set animation and the font are
 * static, so one test's changes reach any later test that reads them.
 */
using System.Collections.Generic;
using System.Linq;
using Ascent;
using Microsoft.Xna.Framework;
using PixelEngine;
using TileLib;
using Xunit;
using static Tests.Play;

namespace Tests
{
    public class TileLibTests
    {
        /// <summary>
        /// A 4-pixel box with no mask, solid throughout.
        /// </summary>
        private static PixEntity Probe(float x, float y)
        {
            // The frame is 4 by 4, so a probe at (x, y) covers x to x+4 and y to y+4; the
            // collision tests choose their coordinates from this.
            return new PixEntity { Animation = new PixAnimation(PixGame.Instance.GetImage("Tiles"), 4, 4), X = x, Y = y };
        }

        [Fact]
        public void LayerLoadsFromXmlInScaledPixels()
        {
            new Play();
            TileLayer layer = TileLayer.Load("Level/Background.xml");

            // Sizes come back four times the file's values, as the DeScale test confirms: 16-pixel
            // tiles become 64, and a width of 480 becomes 1920.
            Assert.Equal((64, 64, 1920, 768), (layer.TileWidth, layer.TileHeight, layer.LayerWidth, layer.LayerHeight));
            // The file gives this tile's cell as (3, 2), which is 3*64 and 2*64 in pixels.
            Assert.Equal(new TileLayerPosition { X = 192, Y = 128 }, layer.Tiles[0]);
            Assert.Equal(0, layer.GetTile(3, 2));
        }

        [Fact]
        public void SetGetAndClearTileKeepTheGridInStep()
        {
            new Play();
            TileLayer layer = TileLayer.Load("Level/Background.xml");

            layer.ClearTile(3, 2);
            // Clearing tile 0 removes it from Tiles, and the grid renumbers the rest: cell (10, 4)
            // now holds 0 and cell (24, 5) holds 2, each one lower than before.
            Assert.Equal((-1, 0, 2), (layer.GetTile(3, 2), layer.GetTile(10, 4), layer.GetTile(24, 5)));
            // SetTile on an occupied cell changes that entry in place and keeps its index.
            layer.SetTile(10, 4, 1, 0);
            Assert.Equal(new TileLayerPosition { X = 640, Y = 256, TX = 1 }, layer.Tiles[0]);
            // An empty cell gets a new entry at the end of Tiles, so the count goes from 3 to 4.
            layer.SetTile(0, 0, 1, 1);
            Assert.Equal((3, 4), (layer.GetTile(0, 0), layer.Tiles.Count));
        }

        [Fact]
        public void DrawShiftsByParallaxAndSkipsTilesOutOfView()
        {
            new Play();
            TileLayer layer = TileLayer.Load("Level/Background.xml");
            // With parallax one half, a CameraX of 200 shifts every tile by 100; a CameraY of 0
            // keeps the vertical shift out of the check.
            PixGame.Instance.CameraX = 200;
            PixGame.Instance.CameraY = 0;
            Drawn.Clear();

            layer.Draw();

            // Tiles at 192, 640, 1088 and 1536, moved by half the camera.
            Assert.Equal(new[] { 292f, 740f }, Drawn.Select(call => call.X));
        }

        [Fact]
        public void PixelCollisionFollowsTheTilesAlphaAndAnimation()
        {
            new Play();
            TileLayer layer = TileLayer.Load("Level/Ground.xml");

            // The half tile at (384, 512) is solid in its top 16 rows only.
            Assert.True(layer.CheckCollision(Probe(400, 520), null));
            // The probe spans y 560 to 564, below the solid rows 512 to 528.
            Assert.False(layer.CheckCollision(Probe(400, 560), null));
            // The animated tile at (320, 640) shows a solid frame, then an empty one.
            Assert.True(layer.CheckCollision(Probe(330, 650), null));
            // The 0.6 seconds are enough to advance the static animation one frame, to the tile's
            // empty frame.
            TileSet.UpdateTileSets(0.6f);
            Assert.False(layer.CheckCollision(Probe(330, 650), null));
        }

        [Fact]
        public void CollisionCentreAndCollidingTiles()
        {
            new Play();
            TileLayer layer = TileLayer.Load("Level/Ground.xml");
            List<TileLayerPosition> hit = new List<TileLayerPosition>();

            layer.GetCollisionCenter(Probe(400, 520), null, out float centerX, out float centerY);
            // The probe spans x 446 to 450 and crosses the boundary at 448, so the callback runs
            // for the tiles at 384 and 448.
            layer.CheckCollidingTiles(Probe(446, 520), null, hit.Add);

            // The centre of the 4 by 4 probe at (400, 520) is (402, 522).
            Assert.Equal((402f, 522f), (centerX, centerY));
            Assert.Equal(new[] { 384, 448 }, hit.Select(tile => tile.X));
        }

        [Fact]
        public void DeScaleGivesBackTheFilesNumbers()
        {
            new Play();
            TileLayer layer = TileLayer.Load("Level/Background.xml");

            // DeScale puts tile positions back into grid cells: 192 becomes 3.
            layer.DeScale();
            Assert.Equal((16, 480, 3, 2), (layer.TileWidth, layer.LayerWidth, layer.Tiles[0].X, layer.Tiles[0].Y));
            // Scale reverses it and restores the loaded numbers.
            layer.Scale();
            Assert.Equal((64, 192), (layer.TileWidth, layer.Tiles[0].X));
        }

        [Fact]
        public void EmptyLayerTakesTilesInPixels()
        {
            new Play();
            // A layer built in code starts with no tiles; with 10 columns of 64 pixels its width
            // is 640.
            TileLayer layer = new TileLayer(PixGame.Instance.GetImage("Tiles"), 64, 64, 1, 10, 5, 0.5f, "Empty");

            Assert.Equal(-1, layer.GetTile(2, 3));
            layer.SetTile(2, 3, 1, 0);
            // GetTile returns the index into Tiles, and SetTile stores the position in pixels
            // (2*64, 3*64).
            Assert.Equal(new TileLayerPosition { X = 128, Y = 192, TX = 1 }, layer.Tiles[layer.GetTile(2, 3)]);
            Assert.Equal(640, layer.LayerWidth);
        }

        [Fact]
        public void TileSetCutsCellsAndAnimatesItsRow()
        {
            new Play();
            TileSet tileSet = TileSet.GetTileSet("Tiles");

            Assert.Equal((2, 2), (tileSet.NumTilesX, tileSet.NumTilesY));
            // Cells are 64 pixels wide, so cell (1, 0) starts at x 64.
            Assert.Equal(new Rectangle(64, 0, 64, 64), tileSet.GetTile(1, 0));
            TileSet.UpdateTileSets(0.6f);
            // The animated row moves one cell right and wraps; the other row stays.
            Assert.Equal((64, 0, 64), (tileSet.GetTile(0, 1).X, tileSet.GetTile(1, 1).X, tileSet.GetTile(1, 0).X));
        }

        [Fact]
        public void PropertiesFromXmlGiveTypedValues()
        {
            new Play();
            var levelObjects = (List<LevelObjectInstance>)PixGame.Instance.DeserializeXml("Level/Objects.xml", typeof(List<LevelObjectInstance>));
            LevelObjectProperties properties = levelObjects[2].Properties;
            // Values are stored as strings, and TryGetProperty converts them to the type of its
            // ref argument.
            properties.SetProperty("Speed", "2.5");
            properties.SetProperty("Count", "3");
            string text = null;
            int count = 0;
            float speed = 0;
            int missing = 7;

            Assert.True(properties.TryGetProperty("Text", ref text) && properties.TryGetProperty("Count", ref count) &&
                properties.TryGetProperty("Speed", ref speed));
            Assert.Equal(("Hi!", 3, 2.5f), (text, count, speed));
            // On a missing key it returns false and leaves the argument at 7.
            Assert.False(properties.TryGetProperty("Missing", ref missing));
            Assert.Equal(7, missing);
            Assert.Null(properties.GetProperty("Missing"));
            // The title has no properties element, and a new object has none yet.
            Assert.False(levelObjects[0].Properties.PropertyExists("Text"));
            // Passes as long as SetProperty on a fresh instance does not throw; nothing is
            // asserted.
            new LevelObjectInstance().Properties.SetProperty("Text", "Bye");
        }

        [Fact]
        public void InstantiateMakesEachKindAndResetHandsPropertiesOn()
        {
            new Play();
            var levelObjects = (List<LevelObjectInstance>)PixGame.Instance.DeserializeXml("Level/Objects.xml", typeof(List<LevelObjectInstance>));

            PixCollidableText title = Assert.IsType<PixCollidableText>(levelObjects[0].Instantiate());
            Assert.Equal(("Ascent", PixColor.Yellow, 192f, 64f), (title.Text, title.Color, title.X, title.Y));
            // This object's file entry gives no colour, and it comes out white.
            Assert.Equal(PixColor.White, Assert.IsType<PixCollidableText>(levelObjects[1].Instantiate()).Color);
            Sign sign = Assert.IsType<Sign>(levelObjects[2].Instantiate());
            Assert.IsType<PixEntity>(levelObjects[3].Instantiate());

            levelObjects[2].Properties.SetProperty("Text", "Bye");
            sign.X = 0;
            // ResetEntity moves the existing sign back to its file position, 448, and takes the
            // changed Text.
            levelObjects[2].ResetEntity();
            // Puts the sign in the scene whose Drawn list the assertion reads.
            sign.SetScene(PixGame.Instance.Scene);
            Drawn.Clear();
            sign.Draw();
            Assert.Equal(448, sign.X);
            Assert.Contains(Drawn, call => call.Text == "Bye");
        }

        [Fact]
        public void InitializeActionGetsTheDefinitionsObjectOrNullForSmoke()
        {
            new Play();
            List<Pix2DLocatableObject> handed = new List<Pix2DLocatableObject>();
            // The action receives the object built from ObjectType, or null, and returns the
            // object that Instantiate hands back.
            InitializeAction action = (obj, levelObject) => { handed.Add(obj); return new PixText(); };
            LevelObjectDefinition.AddDefinition("Crate", new LevelObjectDefinition { ObjectType = typeof(PixEntity), InitializeAction = action });
            LevelObjectDefinition.AddDefinition("Smoke", new LevelObjectDefinition { ObjectType = typeof(PixEntity), InitializeAction = action });
            LevelObjectInstance crate = new LevelObjectInstance { X = 8, Y = 4, DefinitionName = "Crate" };

            Pix2DLocatableObject made = crate.Instantiate();
            new LevelObjectInstance { DefinitionName = "Smoke" }.Instantiate();

            Assert.IsType<PixText>(made);
            // The instance's X and Y are set on the returned PixText, not on the PixEntity the
            // action received.
            Assert.Equal((8f, 4f), (made.X, made.Y));
            Assert.IsType<PixEntity>(handed[0]);
            // Even with an ObjectType, the Smoke definition passes null to the action.
            Assert.Null(handed[1]);
        }

        [Fact]
        public void EditEntityShowsItsSpriteFrameAtPixelScale()
        {
            new Play();
            LevelObjectDefinition.AddDefinition("Crate", new LevelObjectDefinition
            {
                ImageName = "Tiles",
                ImageSpriteWidth = 16,
                ImageSpriteHeight = 16,
                ImageSpriteFrame = 1
            });
            LevelObjectInstance crate = new LevelObjectInstance { X = 8, Y = 4, DefinitionName = "Crate" };

            crate.Initialize();
            Drawn.Clear();
            crate.EditEntity.Draw();

            // A 16-pixel frame 1 scales to a source that starts at 64 and is 64 wide.
            Assert.Equal(new Rectangle(64, 0, 64, 64), Drawn.Single().Source);
        }

        [Fact]
        public void TextBlocksTakeTheFontSetBeforeThemAndTrimTheirBox()
        {
            new Play();
            PixCollidableText before = new PixCollidableText { Text = "AB" };
            PixFont font = new PixFont(10, 20);
            PixCollidableText.SetFont(font, 2, 3);
            PixCollidableText after = new PixCollidableText { Text = "AB", X = 5, Y = 7 };
            Rectangle box = after.BoundingBox;
            // Sets the static font back so the tests that follow get default text.
            PixCollidableText.SetFont(PixGame.Instance.DefaultFont, 1, 0);

            // SetFont changes only the texts made after it; the one made before keeps its font.
            Assert.NotSame(font, before.Font);
            Assert.Same(font, after.Font);
            // Two characters of 10 by 20 at scale 2, trimmed by 3 at top and bottom.
            Assert.Equal(new Rectangle(5, 10, 40, 34), box);
        }
    }
}
