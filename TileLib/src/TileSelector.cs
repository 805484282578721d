/*
 * Image overlay for picking the tile that EditElement paints. It is shown at half scale. A tap
 * converts its position into the column and row stored in TileX and TileY, dividing by Scale and
 * TileSize. Pressing SelectTile while the selector holds input hides it, pops it off the input
 * stack, requests a new layout and clears the pressed-input state.
 */
using PixelEngine;

namespace TileLib
{
    public class TileSelector : ImageElement
    {
        public int TileX { get; set; }
        public int TileY { get; set; }
        public int TileSize { get; set; }

        public TileSelector()
        {
            this.Scale = 0.5f;
        }

        public override void HandleInput(PixInputManager inputManager)
        {
            base.HandleInput(inputManager);
            if (inputManager.WasPressed("SelectTile"))
            {
                Visible = false;
                PixGame.Instance.UserInterface.PopActiveInputElement();
                PixGame.Instance.UserInterface.NeedLayoutUpdate = true;
                PixGameBase.InputManager.ClearPressed();
            }
        }

        public override bool HandleGesture(PixGesture gesture)
        {
            switch (gesture.GestureType)
            {
                case EPixGestureType.Drag:
                    {

                    }
                    break;
                case EPixGestureType.Scale:
                    {
                    }
                    break;
                case EPixGestureType.Tap:
                    {
                        // Undoes the half scale, then divides by the tile size: a tap at X 40 with
                        // TileSize 16 gives 40 / 0.5 / 16 = 5.
                        TileX = (int)(gesture.Position.X / Scale / TileSize);
                        TileY = (int)(gesture.Position.Y / Scale / TileSize);
                    }
                    break;
            }
            return true;
        }
    }
}
