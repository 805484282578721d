/*
 * Runs play for one level from its tile layers and object instances. The constructor places the
 * player and builds the interface tree, and Start makes that tree the active user interface. Each
 * Update first checks the pause menu, then advances tiles, player and objects, then moves the
 * camera. Draw records layers, objects and player in that order. OffsetCamera adds to an offset
 * that survives only frames in which ForceCameraOffset was set. The static Instance is the most
 * recently constructed state.
 */
using System.Collections.Generic;
using PixelEngine;
using TileLib;

namespace Ascent
{
    /// <summary>
    /// Play: the level's layers and objects, the player, a camera that follows the player, the
    /// touch controls and the pause menu.
    /// </summary>
    public class InGameState : PixGameState
    {
        private List<TileLayer> layers;
        private List<LevelObjectInstance> levelObjects;
        /// <summary>
        /// Objects built from levelObjects, in the same order; updated and drawn after the layers.
        /// </summary>
        private List<PixCollidableObject> objects = new List<PixCollidableObject>();
        private Dock root = new Dock();
        private ButtonDock buttonDock;
        private Popup pauseMenu;
        /// <summary>
        /// Pixels added to the centred camera; reset to zero each Update unless ForceCameraOffset
        /// was set.
        /// </summary>
        private float cameraOffsetX;
        private float cameraOffsetY;

        public static InGameState Instance { get; private set; }

        public bool InGame { get; private set; }
        public PixEntity Player { get; private set; }
        /// <summary>
        /// Set while a finger drags the camera; the hand offset is kept for that frame only.
        /// </summary>
        public bool ForceCameraOffset { get; set; }

        public bool ActionButtonVisible
        {
            get { return buttonDock.ActionButton.Visible; }
            set { buttonDock.ActionButton.Visible = value; }
        }

        public InGameState(List<TileLayer> layers, List<LevelObjectInstance> levelObjects)
        {
            Instance = this;
            this.layers = layers;
            this.levelObjects = levelObjects;

            // The player starts two tiles in, standing on the bottom row of the front layer.
            TileLayer ground = layers[layers.Count - 1];
            Player = new PixEntity { Animation = AscentGame.LoadAnimation("Player") };
            // With BaseX 0, BaseY 0, 16-pixel tiles, a 160-pixel layer and a 24-pixel player: X =
            // 32, Y = 160 - 16 - 24 = 120, so the feet rest at 136, the top of the bottom row.
            Player.X = ground.BaseX + 2 * ground.TileWidth;
            Player.Y = ground.BaseY + ground.LayerHeight - ground.TileHeight - Player.Height;
            Player.SetScene(PixGame.Instance.Scene);

            foreach (LevelObjectInstance levelObject in levelObjects)
            {
                PixCollidableObject obj = levelObject.Instantiate() as PixCollidableObject;
                obj.SetScene(PixGame.Instance.Scene);
                objects.Add(obj);
            }

            buttonDock = new ButtonDock { Visible = true };
            pauseMenu = new Popup("Paused", new DialogInput("Resume", null), new DialogInput("Edit level", OpenEditor))
            {
                Visible = false
            };
            root.Children.Add(new ScreenOverlay());
            root.Children.Add(new ActionDisplay
            {
                HorizontalAlignment = EHorizontalAlignment.Center,
                VerticalAlignment = EVerticalAlignment.Top
            });
            root.Children.Add(new BreathMeter
            {
                HorizontalAlignment = EHorizontalAlignment.Left,
                VerticalAlignment = EVerticalAlignment.Top
            });
            root.Children.Add(buttonDock);
            root.Children.Add(pauseMenu);
            // With touch controls the action button starts hidden; ActionButtonVisible lets other
            // code show it.
            if (AscentGame.UseTouchInput)
                ActionButtonVisible = false;
        }

        public override void Start()
        {
            base.Start();
            InGame = true;
            // The tree is both what is drawn and what gets input. The PixGame CurrentState setter
            // calls this after stopping the previous state.
            PixGame.Instance.UserInterface.ActiveInputUIElement = PixGame.Instance.UserInterface.RootUIElement = root;
            PixGame.Instance.UserInterface.NeedLayoutUpdate = true;
        }

        public override void Stop()
        {
            base.Stop();
            InGame = false;
        }

        public void OffsetCamera(float x, float y)
        {
            cameraOffsetX += x;
            cameraOffsetY += y;
        }

        public override void Update(float secondsElapsed)
        {
            base.Update(secondsElapsed);
            // WasPressed is true only in the frame ShowMenu goes down, so holding it does not
            // reopen the menu.
            if (!pauseMenu.Visible && PixGame.InputManager.WasPressed("ShowMenu"))
                pauseMenu.Show();
            // Play stands still while the pause menu is up.
            if (pauseMenu.Visible)
                return;

            TileSet.UpdateTileSets(secondsElapsed);
            Player.Update(secondsElapsed);
            foreach (PixCollidableObject obj in objects)
                obj.Update(secondsElapsed);

            // A drag that sets ForceCameraOffset keeps the offset one more frame. Otherwise it is
            // dropped, and the camera snaps back to the player.
            if (!ForceCameraOffset)
                cameraOffsetX = cameraOffsetY = 0;
            ForceCameraOffset = false;
            // Centres the player: with MidX 200 and a 320-pixel screen, CameraX = 200 - 160 +
            // offset = 40 + offset.
            PixGame.Instance.CameraX = Player.MidX - PixGame.Instance.ScreenWidth / 2 + cameraOffsetX;
            PixGame.Instance.CameraY = Player.Y + Player.Height / 2 - PixGame.Instance.ScreenHeight / 2 + cameraOffsetY;
        }

        public override void Draw()
        {
            base.Draw();
            // Later calls are recorded after earlier ones, so the layers, from back to front, come
            // first and the player comes last.
            foreach (TileLayer layer in layers)
                layer.Draw();
            foreach (PixCollidableObject obj in objects)
                obj.Draw();
            Player.Draw();
        }

        /// <summary>
        /// Edits the level being played: its layers and its objects.
        /// </summary>
        private void OpenEditor()
        {
            // Setting CurrentState stops this state, so InGame becomes false. The editor gets the
            // same list objects, not copies.
            PixGame.Instance.CurrentState = new LevelEditor { EditLayers = layers, LevelObjects = levelObjects };
        }
    }
}
