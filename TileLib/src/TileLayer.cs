/*
 * Holds one layer of placed tiles and draws it and tests collisions against it. Load deserializes
 * the Tiles list, which stores each tile's grid cell and source tile. Initialize then scales sizes
 * by PixGame.PixelScale, turns cells into pixel positions and builds allTiles. That flat grid maps
 * cell x + y × NumTilesX to an index in Tiles, or to -1 when the cell is empty. Editing methods
 * keep the grid and the list in step; drawing walks the list, and collision queries visit only the
 * grid cells under an entity's bounding box.
 */
using System;
using System.Collections.Generic;
using PixelEngine;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace TileLib
{
	public class TileLayer
	{
		private PixMask tileMask;
		/// <summary>
		/// Indexes into Tiles, so it must be adjusted whenever entries in Tiles shift position.
		/// </summary>
		private int[] allTiles;
		private string xmlPath;

		public string Name { get; set; }
		public int TileWidth { get; set; }
		public int TileHeight { get; set; }
		public int LayerWidth { get; set; }
		public int LayerHeight { get; set; }
		public int BaseX { get; set; }
		public int BaseY { get; set; }
		public int NumTilesX { get; set; }
		public int NumTilesY { get; set; }
		public float Depth { get; set; }
		public float Parallax { get; set; }

		public string TileImageName { get; set; }
		public List<TileLayerPosition> Tiles { get; set; }

		[XmlIgnore]
		public PixImage TileImage { get; private set; }
		[XmlIgnore]
		public TileSet TileSet { get; private set; }

		public static TileLayer Load(String xmlPath)
		{
			TileLayer layer = PixGame.Instance.DeserializeXml(xmlPath, typeof(TileLayer)) as TileLayer;
			layer.xmlPath = xmlPath;
			layer.Initialize();
			return layer;
		}

		public TileLayer()
		{
			Parallax = 1.0f;
		}

		public void Initialize()
		{
			// The tile set is looked up only when the image loads; otherwise TileSet, TileImage
			// and tileMask stay null.
			if (PixGame.Instance.GetImage(TileImageName) != null)
			{
				TileSet = TileSet.GetTileSet(TileImageName);
				TileImage = TileSet.TileImage;
				tileMask = new PixMask(TileImage);
			}
			// Scale must run before the grid is filled, because the loop below divides pixel
			// positions by the scaled tile size.
			Scale();
			allTiles = new int[NumTilesX * NumTilesY];
			for (int x = 0; x < NumTilesX; x++)
				for (int y = 0; y < NumTilesY; y++)
					allTiles[x + (y * NumTilesX)] = -1;
			for (int n = 0; n < Tiles.Count; n++)
			{
				TileLayerPosition tilePos = Tiles[n];
				// A tile at pixel (48, 32), with 16-pixel tiles and 20 columns, lands at index 3 +
				// 2 × 20 = 43.
				allTiles[tilePos.X / TileWidth + (tilePos.Y / TileHeight) * NumTilesX] = n;
			}
		}

		/// <summary>
		/// Builds an empty layer already in pixel units; TileSet is not assigned here.
		/// </summary>
		public TileLayer(PixImage tileImage, int tileWidth, int tileHeight, float scale, int numTilesX, int numTilesY, float depth, string layerName)
		{
			TileImage = tileImage;
			TileWidth = tileWidth;
			TileHeight = tileHeight;
			NumTilesX = numTilesX;
			NumTilesY = numTilesY;
			Depth = depth;
			LayerWidth = numTilesX * tileWidth;
			LayerHeight = numTilesY * tileHeight;
			Tiles = new List<TileLayerPosition>();
			allTiles = new int[NumTilesX * NumTilesY];
			for (int x = 0; x < NumTilesX; x++)
				for( int y = 0; y < NumTilesY; y++)
					allTiles[x + y * NumTilesX] = -1;
		}

		/// <summary>
		/// screenX and screenY are grid cells, not pixels. An occupied cell is overwritten in
		/// place, so its index in Tiles does not change.
		/// </summary>
		public void SetTile(int screenX, int screenY, int tileX, int tileY)
		{
			int n = screenX + screenY * NumTilesX;
			int t = allTiles[n];
			TileLayerPosition tilePos = new TileLayerPosition()
			{
				X = screenX * TileWidth,
				Y = screenY * TileHeight,
				TX = tileX,
				TY = tileY
			};
			if (t == -1)
			{
				Tiles.Add(tilePos);
				allTiles[n] = Tiles.Count - 1;
			}
			else
				Tiles[t] = tilePos;
		}

		public int GetTile(int screenX, int screenY)
		{
			// Returns the index into Tiles, or -1 for an empty cell.
			return allTiles[screenX + screenY * NumTilesX];
		}

		public void ClearTile(int screenX, int screenY)
		{
			int n = screenX + screenY * NumTilesX;
			int t = allTiles[n];
			if (t == -1) return;
			// RemoveAt shifts every later entry down by one, so grid entries above t are
			// decremented: clearing index 2 turns 3 and 4 into 2 and 3.
			Tiles.RemoveAt(t);
			allTiles[n] = -1;
			for (int x = 0; x < NumTilesX; x++)
				for (int y = 0; y < NumTilesY; y++)
				{
					int index = x + y * NumTilesX;
					if (allTiles[index] > t)
					{
						allTiles[index]--;
					}
				}
		}

		public void Draw()
		{
			Draw(PixColor.White);
		}

		public void Draw(PixColor tint)
		{
			Draw(tint, 0, 0);
		}

		public void Draw(PixColor tint, int xOffset, int yOffset)
		{
			xOffset += BaseX;
			yOffset += BaseY;
			// Parallax 1 keeps the layer fixed to the world, and 0 makes it follow the camera.
			// With CameraX 100, base 0 and Parallax 0.5, the layer is offset by 50 and scrolls at
			// half speed.
			float parallaxOffsetX = (PixGame.Instance.CameraX - xOffset);
			float parallaxOffsetY = (PixGame.Instance.CameraY - yOffset);
			xOffset += (int)(parallaxOffsetX * (1 - Parallax));
			yOffset += (int)(parallaxOffsetY * (1 - Parallax));
			for (int n = 0; n < Tiles.Count; n++)
			{
				TileSet.Draw(Tiles[n].X + xOffset,
					Tiles[n].Y + yOffset,
					Tiles[n].TX, Tiles[n].TY,
					Depth, tint);
			}
		}

		/// <summary>
		/// Works out the tile cells covered by the bounding box, then runs a per-pixel test on each
		/// occupied cell and returns on the first hit. Cells outside the layer are skipped.
		/// </summary>
		public bool CheckCollision(PixCollidableObject entity, PixMask mask)
		{
			int entityLeft = entity.BoundingBox.Left / TileWidth;
			int entityRight = entity.BoundingBox.Right / TileWidth;
			int entityTop = entity.BoundingBox.Top / TileHeight;
			int entityBottom = entity.BoundingBox.Bottom / TileHeight;

			for (int x = entityLeft; x <= entityRight; x++)
				for (int y = entityTop; y <= entityBottom; y++)
				{
					if (x < 0 || x > (NumTilesX - 1) || y < 0 || y > (NumTilesY - 1)) continue;
					int n = allTiles[x + y * NumTilesX];
					if (n == -1) continue;
					TileLayerPosition tilePos = Tiles[n];
					Rectangle tileRec = TileSet.GetTile(tilePos.TX, tilePos.TY);
					// The mask offset follows the tile's current source rectangle, which TileSet
					// animation may have moved, so the collision shape matches the frame being
					// drawn.
					tileMask.MaskOffsetX = tileRec.X;
					tileMask.MaskOffsetY = tileRec.Y;
					if (PixelCollision.IntersectPixels(
						entity.BoundingBox, entity.Mask,
						new Rectangle(tilePos.X, tilePos.Y, TileWidth-1, TileHeight-1),
						tileMask))
					{
						return true;
					}
				}
			return false;
		}

		/// <summary>
		/// Averages the coordinates of the overlapping pixels. If nothing overlaps, numPixels is 0
		/// and the float division yields NaN.
		/// </summary>
		public void GetCollisionCenter(PixCollidableObject entity, PixMask mask, out float centerX, out float centerY)
		{
			centerX = 0.0f;
			centerY = 0.0f;
			int numPixels = 0;
			AccumulateCollisionCenter(entity, mask, ref centerX, ref centerY, ref numPixels);
			centerX /= numPixels;
			centerY /= numPixels;
		}

		/// <summary>
		/// Adds into the caller's running totals without dividing, so several layers can be summed
		/// before one final division.
		/// </summary>
		public void AccumulateCollisionCenter(PixCollidableObject entity, PixMask mask, ref float centerX, ref float centerY, ref int numPixels)
		{
			int entityLeft = entity.BoundingBox.Left / TileWidth;
			int entityRight = entity.BoundingBox.Right / TileWidth;
			int entityTop = entity.BoundingBox.Top / TileHeight;
			int entityBottom = entity.BoundingBox.Bottom / TileHeight;

			for (int x = entityLeft; x <= entityRight; x++)
				for (int y = entityTop; y <= entityBottom; y++)
				{
					if (x < 0 || x > (NumTilesX - 1) || y < 0 || y > (NumTilesY - 1)) continue;
					int n = allTiles[x + y * NumTilesX];
					if (n == -1) continue;
					TileLayerPosition tilePos = Tiles[n];
					Rectangle tileRec = TileSet.GetTile(tilePos.TX, tilePos.TY);
					tileMask.MaskOffsetX = tileRec.X;
					tileMask.MaskOffsetY = tileRec.Y;
					PixelCollision.AccumulateIntersectionCenter(
						entity.BoundingBox, entity.Mask,
						new Rectangle(tilePos.X, tilePos.Y, TileWidth - 1, TileHeight - 1),
						tileMask, ref centerX, ref centerY, ref numPixels);
				}
		}

		/// <summary>
		/// Reports every occupied cell under the bounding box, with no pixel test.
		/// </summary>
		public void CheckCollidingTiles(PixCollidableObject entity, PixMask mask, Action<TileLayerPosition> collideAction)
		{
			int entityLeft = entity.BoundingBox.Left / TileWidth;
			int entityRight = entity.BoundingBox.Right / TileWidth;
			int entityTop = entity.BoundingBox.Top / TileHeight;
			int entityBottom = entity.BoundingBox.Bottom / TileHeight;

			for (int x = entityLeft; x <= entityRight; x++)
				for (int y = entityTop; y <= entityBottom; y++)
				{
					if (x < 0 || x > (NumTilesX - 1) || y < 0 || y > (NumTilesY - 1)) continue;
					int n = allTiles[x + y * NumTilesX];
					if (n == -1) continue;
					TileLayerPosition tilePos = Tiles[n];
					collideAction(tilePos);
				}
		}

		/// <summary>
		/// Converts serialized cell coordinates to pixels. Tile sizes are scaled first, so with
		/// PixelScale 2 and TileWidth 8, cell X 3 becomes 3 × 16 = 48. A second call would scale
		/// everything again.
		/// </summary>
		public void Scale()
		{
			TileWidth *= PixGame.PixelScale;
			TileHeight *= PixGame.PixelScale;
			LayerWidth *= PixGame.PixelScale;
			LayerHeight *= PixGame.PixelScale;
			for (int n = 0; n < Tiles.Count; n++)
			{
				TileLayerPosition tilePos = Tiles[n];
				Tiles[n] = new TileLayerPosition()
				{
					X = tilePos.X * TileWidth,
					Y = tilePos.Y * TileHeight,
					TX = tilePos.TX,
					TY = tilePos.TY
				};
			}
		}

		/// <summary>
		/// Inverse of Scale: positions are divided while the tile size is still scaled, and only
		/// then do the sizes shrink back.
		/// </summary>
		public void DeScale()
		{
			for (int n = 0; n < Tiles.Count; n++)
			{
				TileLayerPosition tilePos = Tiles[n];
				Tiles[n] = new TileLayerPosition()
				{
					X = tilePos.X / TileWidth,
					Y = tilePos.Y / TileHeight,
					TX = tilePos.TX,
					TY = tilePos.TY
				};
			}
			TileWidth /= PixGame.PixelScale;
			TileHeight /= PixGame.PixelScale;
			LayerWidth /= PixGame.PixelScale;
			LayerHeight /= PixGame.PixelScale;
		}
	}
}
