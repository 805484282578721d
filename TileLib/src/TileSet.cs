/*
 * Cuts a tile image into a grid of source rectangles and draws tiles from it, with a static
 * registry of sets by name. AddTileSet registers and initializes a set, and UpdateTileSets
 * advances every registered set. Each animation that ticks shifts the source rectangles of its row
 * one tile to the right. Every layer drawing those tile coordinates therefore shows the next frame
 * without changing its own data.
 */
using System.Collections.Generic;
using PixelEngine;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace TileLib
{
	public class TileSet
	{
		private static Dictionary<string, TileSet> tileSets = new Dictionary<string, TileSet>();

		public static TileSet GetTileSet(string name)
		{
			return tileSets[name];
		}

		public static void AddTileSet(string name, TileSet tileSet)
		{
			// Initialize needs ImageName, TileWidth and TileHeight already set and the image
			// loadable.
			tileSets[name] = tileSet;
			tileSet.Initialize();
		}

		public static void UpdateTileSets(float secondsElapsed)
		{
			foreach (TileSet tileSet in tileSets.Values)
				tileSet.Update(secondsElapsed);
		}

		private Rectangle[] tiles;

		public string ImageName { get; set; }
		public int TileWidth { get; set; }
		public int TileHeight { get; set; }
		public List<TileAnimation> TileAnimations { get; set; }
		[XmlIgnore]
		public int NumTilesX { get; private set; }
		[XmlIgnore]
		public int NumTilesY { get; private set; }
		[XmlIgnore]
		public PixImage TileImage { get; private set; }
		
		public TileSet()
		{
			TileAnimations = new List<TileAnimation>();
		}

		public void Initialize()
		{
			TileImage = PixGame.Instance.GetImage(ImageName);
			// Integer division drops partial tiles at the right and bottom edges.
			NumTilesX = TileImage.Width / TileWidth;
			NumTilesY = TileImage.Height / TileHeight;
			tiles = new Rectangle[NumTilesX * NumTilesY];
			for (int x = 0; x < NumTilesX; x++)
				for (int y = 0; y < NumTilesY; y++)
				{
					tiles[x + y * NumTilesX] = new Rectangle()
					{
						X = x * TileWidth,
						Y = y * TileHeight,
						Width = TileWidth,
						Height = TileHeight
					};
				}
		}

		public void Update(float secondsElapsed)
		{
			foreach (var animation in TileAnimations)
			{
				animation.Update(secondsElapsed);
				if (animation.Dirty)
					UpdateAnimation(animation);
			}
		}

		private void UpdateAnimation(TileAnimation animation)
		{
			// With XTileOffsetStart 2, NumFrames 3 and 16-pixel tiles, the range is 32 to 80. A
			// rectangle at 64 moves to 80 and wraps back to 32, so each of the three cells cycles
			// through the strip.
			int sourceRow = animation.YTileOffset * TileHeight;
			int animationStart = animation.XTileOffsetStart * TileWidth;
			int animationEnd = (animation.XTileOffsetStart + animation.NumFrames) * TileWidth;
			for (int n = 0; n < tiles.Length; n++)
			{
				Rectangle tile = tiles[n];
				if (tile.Y == sourceRow)
				{
					if ((tile.X >= animationStart) &&
						(tile.X < animationEnd))
					{
						tile.X += TileWidth;
						if (tile.X == animationEnd)
							tile.X = animationStart;
						tiles[n] = tile;
					}
				}
			}
		}

		public Rectangle GetTile(int tx, int ty)
		{
			return tiles[tx + ty * NumTilesX];
		}

		public void Draw(int x, int y, int tx, int ty, float depth, PixColor tint)
		{
			// Skips tiles wholly outside the camera view; tiles that only touch its edge are still
			// drawn.
			if ((x + TileWidth >= PixGame.Instance.CameraX) &&
				(x <= PixGame.Instance.CameraX + PixGame.Instance.ScreenWidth) &&
				(y + TileHeight >= PixGame.Instance.CameraY) &&
				(y <= PixGame.Instance.CameraY + PixGame.Instance.ScreenHeight))
			{
				PixGame.Instance.Scene.DrawImage(
					TileImage, x, y, depth,
					ref tiles[tx + ty * NumTilesX],
					tint);
			}
		}
	}
}
