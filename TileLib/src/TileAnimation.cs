/*
 * Times a horizontal strip of animated tiles, setting Dirty only on updates where a frame period
 * has elapsed.
 */
using System.Xml.Serialization;

namespace TileLib
{
	public class TileAnimation
	{
		private float frameSecondsElapsed;

		public int YTileOffset { get; set; }
		public int XTileOffsetStart { get; set; }
		public int NumFrames { get; set; }
		public float SecondsPerFrame { get; set; }

		[XmlIgnore]
		public bool Dirty { get; private set; }

		public void Update(float secondsElapsed)
		{
			Dirty = false;
			frameSecondsElapsed += secondsElapsed;
			if (frameSecondsElapsed > SecondsPerFrame)
			{
				// Only one period is subtracted per call, so a long frame advances a single step
				// and the rest carries over.
				frameSecondsElapsed -= SecondsPerFrame;
				Dirty = true;
			}
		}
	}
}
