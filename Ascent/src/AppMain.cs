/*
 * Gets a screen size from the host, builds the game at that size, starts it, then handles system
 * events and host updates in an endless loop.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;

namespace Ascent
{
	public class AppMain
	{
		private static void Main(string[] args)
		{
			PSMHost host = new PSMHost();

			int width = 0, height = 0;

			// Width and height start at zero and are filled in by reference from the call with
			// 960.
			host.SetScreenScale(960, ref width, ref height);

			AscentGame game = new AscentGame(width, height, 4, false, true);

			host.StartGame(game);

			// Nothing leaves this loop, so Main never returns.
			while(true)
			{
				SystemEvents.CheckEvents();
				host.Update();
			}
		}
	}
}
