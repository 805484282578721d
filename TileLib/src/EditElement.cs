/*
 * Turns touches and drag gestures on the editing surface into level edits. Touch positions are
 * offset by the game camera to get map coordinates. While DrawModifier or ClearModifier is held, a
 * touch paints the tile picked in TileSelector into EditLayer, or clears it. While AddObject is
 * held, a Down touch grabs the object under the finger or creates one from
 * CurrentObjectDefinition, and later Moved touches drag it; dragObject and its offsets carry that
 * state until a Lifted touch. A drag gesture with none of these held pans the camera instead.
 */
using System.Collections.Generic;
using PixelEngine;
using System.Linq;

namespace TileLib
{
    public class EditElement : UIElement
    {
        public bool ConfineCameraToLevel { get; set; }
        public TileLayer EditLayer { get; set; }
        public List<LevelObjectInstance> LevelObjects { get; set; }
        public TileSelector TileSelector { get; set; }
        public LevelObjectDefinition CurrentObjectDefinition { get; set; }

        public override bool HandleTouch(PixTouch touch)
        {
            // Screen position plus camera gives the map coordinate, truncated by the cast: a touch
            // at X 10.7 with CameraX 100 gives mapX 110.
            int mapX = (int)(touch.Position.X + PixGame.Instance.CameraX);
            int mapY = (int)(touch.Position.Y + PixGame.Instance.CameraY) ;

            // Touches outside the layer's rectangle return false so the event is not consumed
            // here, though a lift there still ends a drag; the upper bounds are exclusive, so a
            // layer 320 wide at BaseX 0 accepts 0..319.
            if (mapX < EditLayer.BaseX || mapX >= EditLayer.BaseX + EditLayer.LayerWidth ||
                mapY < EditLayer.BaseY || mapY >= EditLayer.BaseY + EditLayer.LayerHeight)
            {
                if (touch.TouchState == EPixTouchState.Lifted)
                {
                    dragObject = null;
                }
                return false;
            }

            // Down, Moved and Stationary all paint, so holding a finger still keeps writing the
            // tile. DrawModifier is checked first and wins when both modifiers are held. The tile
            // index is the map coordinate divided by the tile size: mapX 37 with TileWidth 16
            // gives column 2.
            switch (touch.TouchState)
            {
                case EPixTouchState.Down:
                case EPixTouchState.Moved:
                case EPixTouchState.Stationary:
                    {
                        if (PixGameBase.InputManager.IsDown("DrawModifier"))
                        {
                            EditLayer.SetTile(mapX / EditLayer.TileWidth, mapY / EditLayer.TileHeight, TileSelector.TileX, TileSelector.TileY);
                        }
                        else if (PixGameBase.InputManager.IsDown("ClearModifier"))
                        {
                            EditLayer.ClearTile(mapX / EditLayer.TileWidth, mapY / EditLayer.TileHeight);
                        }
                    }
                    break;
            }

            // A second, independent switch handles objects, so a Down touch can both paint a tile
            // and place or grab an object.
            switch (touch.TouchState)
            {
                case EPixTouchState.Down:
                    {
                        if (PixGameBase.InputManager.IsDown("AddObject"))
                        {
                            // GetObject returns the first object in list order whose box holds the
                            // point, so with overlapping objects the earlier one is grabbed.
                            var obj = GetObject(mapX, mapY);

                            if (obj != null)
                            {
                                dragObject = obj;
                                // The offset keeps the grab point under the finger while dragging:
                                // an object at X 40 touched at mapX 47 gets dragOffsetX 7.
                                dragOffsetX = mapX - dragObject.X;
                                dragOffsetY = mapY - dragObject.Y;
                            }
                            else
                            {
                                // The new object is snapped down to a multiple of PixelScale, so
                                // mapX 45 with PixelScale 4 gives X 44. CurrentObjectDefinition
                                // must be set here, or reading its Name throws.
                                var newObject = new LevelObjectInstance
                                {
                                    X = mapX / PixGame.PixelScale * PixGame.PixelScale,
                                    Y = mapY / PixGame.PixelScale * PixGame.PixelScale,
                                    DefinitionName = CurrentObjectDefinition.Name
                                };

                                // Initialize runs before the object joins LevelObjects, in the
                                // same way LevelEditor initializes each object when that list is
                                // assigned.
                                newObject.Initialize();

                                LevelObjects.Add(newObject);
                                dragObject = newObject;
                                // A new object starts its drag with zero offset, so it is anchored
                                // at the snapped touch point.
                                dragOffsetX = dragOffsetY = 0;
                            }
                        }
                    }
                    break;
                case EPixTouchState.Lifted:
                    // Releasing inside the layer ends the drag. Releasing outside it is handled by
                    // the bounds check above.
                    dragObject = null;
                    break;
                case EPixTouchState.Moved:
                    {
                        // Only Moved touches move the dragged object; Stationary does not. With
                        // mapX 103, offset 7 and PixelScale 4, X becomes 96 / 4 * 4 = 96.
                        // EditEntity is given the same position so that the drawn entity follows
                        // the data.
                        if (dragObject != null)
                        {
                            dragObject.X = (mapX - dragOffsetX) / PixGame.PixelScale * PixGame.PixelScale;
                            dragObject.Y = (mapY - dragOffsetY) / PixGame.PixelScale * PixGame.PixelScale;
                            dragObject.EditEntity.X = dragObject.X;
                            dragObject.EditEntity.Y = dragObject.Y;
                        }
                    }
                    break;
            }
            // Any touch inside the layer is reported as handled, even when no modifier is held and
            // nothing changed.
            return true;
        }

        /// <summary>
        /// dragObject is null whenever no drag is in progress. The two offsets have meaning only
        /// while it is non-null.
        /// </summary>
        LevelObjectInstance dragObject;
        int dragOffsetX;
        int dragOffsetY;

        private LevelObjectInstance GetObject(int x, int y)
        {
            foreach (var obj in LevelObjects)
            {
                // Objects without an EditEntity cannot be hit and are skipped.
                if (obj.EditEntity != null && obj.EditEntity.BoundingBox.Contains(x,y))
                {
                    return obj;
                }
            }
            return null;
        }

        public override bool HandleGesture(PixGesture gesture)
        {
            int mapX = (int)(gesture.Position.X + PixGame.Instance.CameraX);
            int mapY = (int)(gesture.Position.Y + PixGame.Instance.CameraY);

            switch (gesture.GestureType)
            {
                case EPixGestureType.Drag:
                    {
                        // When any edit modifier is held, a drag does nothing here, so painting or
                        // moving an object does not also scroll the view.
                        if (PixGameBase.InputManager.IsDown("DrawModifier") ||
                            PixGameBase.InputManager.IsDown("ClearModifier") ||
                            PixGameBase.InputManager.IsDown("AddObject"))
                        {
                        }
                        else
                        {
                            // The camera moves against the gesture delta so that the content
                            // follows the finger: dragging 5 pixels right lowers CameraX by 5.
                            PixGame.Instance.CameraX -= gesture.Delta.X;
                            PixGame.Instance.CameraY -= gesture.Delta.Y;

                            // Each axis clamps high first, then low; if the layer is narrower than
                            // the screen the upper limit falls below BaseX and the camera is never
                            // pushed below BaseX.
                            if (ConfineCameraToLevel)
                            {
                                // With a layer 640 wide at BaseX 0 and a screen 320 wide, CameraX
                                // is limited to 0..320.
                                if (PixGame.Instance.CameraX > EditLayer.BaseX + EditLayer.LayerWidth - PixGame.Instance.ScreenWidth)
                                {
                                    PixGame.Instance.CameraX = EditLayer.BaseX + EditLayer.LayerWidth - PixGame.Instance.ScreenWidth;
                                }
                                if (PixGame.Instance.CameraX < EditLayer.BaseX)
                                {
                                    PixGame.Instance.CameraX = EditLayer.BaseX;
                                }

                                if (PixGame.Instance.CameraY > EditLayer.BaseY + EditLayer.LayerHeight - PixGame.Instance.ScreenHeight)
                                {
                                    PixGame.Instance.CameraY = EditLayer.BaseY + EditLayer.LayerHeight - PixGame.Instance.ScreenHeight;
                                }
                                if (PixGame.Instance.CameraY < EditLayer.BaseY)
                                {
                                    PixGame.Instance.CameraY = EditLayer.BaseY;
                                }
                            }
                        }
                    }
                    break;
                // Scale gestures are accepted but ignored; the method reports every gesture as
                // handled.
                case EPixGestureType.Scale:
                    {
                    }
                    break;
            }
            return true;
        }
    }
}
