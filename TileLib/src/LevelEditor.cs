/*
 * A game state hosting the level editor UI: a Dock holding the EditElement, a label with the layer
 * name, and a hidden TileSelector overlay. Assigning EditLayers selects layer 0 and copies its
 * tile size, image and name into the selector and the label. Assigning LevelObjects initializes
 * every object and hands the list, along with the first object definition, to the EditElement.
 * Update opens the selector, cycles through the layers while skipping null entries, and updates
 * each object's EditEntity. Draw paints every layer, tinting all but the active one, and then
 * draws the objects. Both lists must be assigned before Update or Draw runs.
 */
using System.Collections.Generic;
using PixelEngine;

namespace TileLib
{
    public class LevelEditor : PixGameState
    {
        Dock mainDock;
        EditElement editElement;
        TileSelector tileSelector;
        TextBlock layerText;

        /// <summary>
        /// Forwards to editElement, so the constructor must create editElement before it sets this
        /// property.
        /// </summary>
        public bool ConfineCameraToLevel
        {
            get { return editElement.ConfineCameraToLevel; }
            set { editElement.ConfineCameraToLevel = value; }
        }

        List<TileLayer> editLayers;

        public List<TileLayer> EditLayers
        {
            get { return editLayers; }
            // The setter calls SetEditLayer(0), so the assigned list needs a non-null first entry.
            set { editLayers = value; SetEditLayer(0);
            }
        }

        List<LevelObjectInstance> levelObjects;

        public List<LevelObjectInstance> LevelObjects
        {
            get { return levelObjects; }

            set
            {
                levelObjects = value;
                foreach (var x in levelObjects)
                {
                    x.Initialize();
                }
                editElement.LevelObjects = levelObjects;
                // levelObjectDefinitions comes from the constructor. An empty definition list
                // makes this index throw.
                editElement.CurrentObjectDefinition = levelObjectDefinitions[0];
            }
        }

        int editLayerPos = 0;

        List<LevelObjectDefinition> levelObjectDefinitions;

        public LevelEditor()
        {
            mainDock = new Dock();

            editElement = new EditElement();
            editElement.HorizontalAlignment = EHorizontalAlignment.Center;
            editElement.VerticalAlignment = EVerticalAlignment.Center;
            mainDock.Children.Add(editElement);

            layerText = new TextBlock();
            layerText.HorizontalAlignment = EHorizontalAlignment.Left;
            layerText.VerticalAlignment = EVerticalAlignment.Top;
            mainDock.Children.Add(layerText);

            tileSelector = new TileSelector();
            tileSelector.BackgroundColor = new PixColor(0, 0, 0, 128);
            tileSelector.HorizontalAlignment = EHorizontalAlignment.Center;
            tileSelector.VerticalAlignment = EVerticalAlignment.Center;
            tileSelector.Visible = false;
            mainDock.Children.Add(tileSelector);

            editElement.TileSelector = tileSelector;

            ConfineCameraToLevel = true;

            // Definitions are loaded once, when the editor is constructed.
            levelObjectDefinitions = LevelObjectDefinition.GetAllDefinitions();


        }

        /// <summary>
        /// Makes layer pos the one being edited and syncs the selector and label to it. The
        /// selector takes a single tile size, read from TileWidth.
        /// </summary>
        private void SetEditLayer(int pos)
        {
            editLayerPos = pos;
            editElement.EditLayer = editLayers[editLayerPos];
            tileSelector.TileSize = editElement.EditLayer.TileWidth;
            tileSelector.Image = editElement.EditLayer.TileImage;
            layerText.Text = editElement.EditLayer.Name;
        }

        public override void Start()
        {
            base.Start();
            // The chained assignment makes mainDock both the root element and the element that
            // receives input.
            PixGame.Instance.UserInterface.ActiveInputUIElement = PixGame.Instance.UserInterface.RootUIElement = mainDock;
            PixGame.Instance.UserInterface.NeedLayoutUpdate = true;

            // Every Start resets the camera to the map origin.
            PixGame.Instance.CameraX = 0;
            PixGame.Instance.CameraY = 0;
        }

        public override void Stop()
        {
            base.Stop();
        }

        public override void Update(float secondsElapsed)
        {
            base.Update(secondsElapsed);
            if (PixGame.InputManager.WasPressed("SelectTile"))
            {
                tileSelector.Visible = true;
                // The selector is pushed as the active input element; it hides itself and pops
                // itself on the next SelectTile press.
                PixGame.Instance.UserInterface.PushActiveInputElement(tileSelector);
                PixGame.Instance.UserInterface.NeedLayoutUpdate = true;
            }

            if (PixGame.InputManager.WasPressed("NextLayer"))
            {
                do
                {
                    // Steps forward with wraparound, skipping null layers: with 3 layers, position
                    // 2 moves to 0.
                    editLayerPos = (editLayerPos + 1) % editLayers.Count;
                }
                while (editLayers[editLayerPos] == null);
                SetEditLayer(editLayerPos);
            }
            else if (PixGame.InputManager.WasPressed("PreviousLayer"))
            {
                do
                {
                    editLayerPos--;

                    // Stepping back from 0 wraps to the last layer.
                    if (editLayerPos < 0)
                    {
                        editLayerPos = editLayers.Count - 1;
                    }
                }
                while (editLayers[editLayerPos] == null);
                SetEditLayer(editLayerPos);
            }

            foreach (var x in levelObjects)
            {
                x.EditEntity.Update(secondsElapsed);
            }
        }

        public override void Draw()
        {
            base.Draw();

            // Layers other than the active one are drawn with a semi-transparent red tint (alpha
            // 100 of 255).
            PixColor onTop = new PixColor(255, 0, 0, 100);
            // Layers are drawn in list order, so later layers appear above earlier ones. Objects
            // are drawn after all of the layers.
            foreach (var i in editLayers)
            {
                if (i == editElement.EditLayer)
                {
                    i.Draw();
                }
                else if (i != null)
                {
                    i.Draw(onTop);
                }
            }

            foreach (var x in levelObjects)
            {
                x.EditEntity.Draw();
            }
        }
    }
}
