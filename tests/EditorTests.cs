/*
 * Drives the level editor through the Play helper one frame at a time, with held gamepad buttons
 * and touches, then checks the recorded draw calls, the camera and the edited object list. The
 * first test reaches the editor from the pause menu. The other two set a LevelEditor with their
 * own layers and objects directly as the current state.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using PixelEngine;
using Sce.PlayStation.Core.Input;
using TileLib;
using Xunit;
using static Tests.Play;

namespace Tests
{
    public class EditorTests
    {
        /// <summary>
        /// True when any Tiles draw call has exactly this depth and top-left corner; callers pass
        /// whole tile corners such as (64, 64), so exact float equality is enough.
        /// </summary>
        private static bool DrawnTile(float depth, float x, float y)
        {
            return DrawnImages("Tiles").Any(call => call.Depth == depth && call.X == x && call.Y == y);
        }

        [Fact]
        public void PauseMenuOpensTheEditorWorkedByButtonsAndTouches()
        {
            Play play = new Play();
            play.Frame(GamePadButtons.Start);
            play.Tap(Centre(Shown<DialogInput>().Single(input => input.Text == "Edit level")));
            Assert.IsType<LevelEditor>(PixGame.Instance.CurrentState);
            // Before any layer switch the 0.9 depth layer draws untinted and the 0.5 one with a
            // red tint of alpha 100.
            Assert.Contains(DrawnImages("Tiles"), call => call.Depth == 0.9f && call.Tint == PixColor.White);
            Assert.Contains(DrawnImages("Tiles"), call => call.Depth == 0.5f && call.Tint == new PixColor(255, 0, 0, 100));

            // The sheet is shown at half size: 40, 10 in it is tile (1, 0).
            play.Frame(GamePadButtons.Triangle);
            play.Tap(Shown<TileSelector>().Single().Position + new Vector2(40, 10));
            play.Frame(GamePadButtons.Triangle);
            Assert.False(Shown<TileSelector>().Single().Visible);

            play.Drag(GamePadButtons.L, new Vector2(96, 96), new Vector2(96, 96));
            // The half-size sheet doubles the touch offset: (40, 10) becomes (80, 20), which is
            // column 1, row 0 of 64-pixel tiles, hence source (64, 0, 64, 64). L with a touch at
            // (96, 96) and the camera at the origin paints the cell with corner (64, 64), because
            // 96 / 64 rounds down to 1.
            Assert.Contains(DrawnImages("Tiles"), call => call.X == 64 && call.Y == 64 && call.Source == new Rectangle(64, 0, 64, 64));
            play.Drag(GamePadButtons.R, new Vector2(96, 96), new Vector2(96, 96));
            // R over the same cell takes the tile away again.
            Assert.False(DrawnTile(0.9f, 64, 64));

            play.Drag(GamePadButtons.Select, new Vector2(600, 400), new Vector2(660, 420));
            // The sign is drawn at the point where the finger was lifted, not where it went down.
            Assert.Contains(DrawnImages("Sign"), call => call.X == 660 && call.Y == 420);

            play.Drag(0, new Vector2(500, 300), new Vector2(400, 250));
            // With nothing held the drag pans against the finger: a move of (-100, -50) gives the
            // camera (100, 50). Dragging back by (200, 150) would reach (-100, -100), but the
            // camera stops at (0, 0).
            Assert.Equal((100f, 50f), (PixGame.Instance.CameraX, PixGame.Instance.CameraY));
            play.Drag(0, new Vector2(400, 250), new Vector2(600, 400));
            Assert.Equal((0f, 0f), (PixGame.Instance.CameraX, PixGame.Instance.CameraY));

            // Right moves editing to the Ground layer, whose 0.5 depth tiles now draw untinted; an
            // empty frame comes before Left returns to Background.
            play.Frame(GamePadButtons.Right);
            Assert.Contains(Drawn, call => call.Text == "Ground");
            Assert.Contains(DrawnImages("Tiles"), call => call.Depth == 0.5f && call.Tint == PixColor.White);
            play.Frame(0);
            play.Frame(GamePadButtons.Left);
            Assert.Contains(Drawn, call => call.Text == "Background");
        }

        [Fact]
        public void EditorSkipsNullLayersAndKeepsTheCameraOnANarrowLayerAndEndsADragLiftedOffIt()
        {
            Play play = new Play();
            TileLayer narrow = new TileLayer(PixGame.Instance.GetImage("Tiles"), 64, 64, 1, 5, 20, 0.5f, "Narrow");
            List<LevelObjectInstance> levelObjects = new List<LevelObjectInstance>
            {
                new LevelObjectInstance { X = 64, Y = 64, DefinitionName = "Sign" }
            };
            PixGame.Instance.CurrentState = new LevelEditor
            {
                EditLayers = new List<TileLayer> { narrow, null, TileLayer.Load("Level/Ground.xml") },
                LevelObjects = levelObjects
            };

            // The sign is dropped with the finger lifted right of the layer; the next drag moves only the camera.
            play.Frame(GamePadButtons.Select, Finger(1, TouchStatus.Down, new Vector2(80, 80)));
            play.Frame(GamePadButtons.Select, Finger(1, TouchStatus.Move, new Vector2(100, 100)));
            play.Frame(GamePadButtons.Select, Finger(1, TouchStatus.Up, new Vector2(400, 100)));
            // 320 wide, the layer can't fill the screen: the camera stays at its left edge.
            play.Drag(0, new Vector2(300, 300), new Vector2(200, 200));
            // The drag of (-100, -100) would put the camera at (100, 100); only Y gets there.
            Assert.Equal((0f, 100f), (PixGame.Instance.CameraX, PixGame.Instance.CameraY));
            // The sign followed only the Move step from (80, 80) to (100, 100), so 64 + 20 = 84 on
            // each axis; the lift at (400, 100) added nothing.
            Assert.Equal((84, 84), (levelObjects[0].X, levelObjects[0].Y));

            play.Frame(GamePadButtons.Right);
            // One Right press passes over the null entry and lands on Ground.
            Assert.Contains(Drawn, call => call.Text == "Ground");
        }

        [Fact]
        public void NewObjectIsDraggedFromWhereItWasPlaced()
        {
            Play play = new Play();
            List<LevelObjectInstance> levelObjects = new List<LevelObjectInstance>
            {
                new LevelObjectInstance { X = 448, Y = 320, DefinitionName = "Sign" }
            };
            PixGame.Instance.CurrentState = new LevelEditor
            {
                EditLayers = new List<TileLayer> { TileLayer.Load("Level/Ground.xml") },
                LevelObjects = levelObjects
            };

            play.Drag(GamePadButtons.Select, new Vector2(470, 330), new Vector2(500, 340));
            play.Drag(GamePadButtons.Select, new Vector2(100, 100), new Vector2(120, 140));

            // The first drag moves the existing object. The second adds levelObjects[1], which
            // ends where that drag ended.
            Assert.Equal((476, 328), (levelObjects[0].X, levelObjects[0].Y));
            Assert.Equal((120, 140), (levelObjects[1].X, levelObjects[1].Y));
        }
    }
}
