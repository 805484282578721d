using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using PixelEngine;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

namespace Ascent
{
	/// <summary>
	/// Runs a game on the handheld: sizes it to the screen, hands it the buttons and touches, and
	/// runs and draws one frame on each Update.
	/// </summary>
	public class PSMHost
	{
		// The device's buttons and the game actions they stand for.
		private static readonly Dictionary<GamePadButtons, string> buttonActions = new Dictionary<GamePadButtons, string>
		{
			{ GamePadButtons.Cross, "Jump" },
			{ GamePadButtons.Square, "Shoot" },
			{ GamePadButtons.Circle, "Action" },
			{ GamePadButtons.Start, "ShowMenu" },
			{ GamePadButtons.Triangle, "SelectTile" },
			{ GamePadButtons.L, "DrawModifier" },
			{ GamePadButtons.R, "ClearModifier" },
			{ GamePadButtons.Select, "AddObject" },
			{ GamePadButtons.Left, "PreviousLayer" },
			{ GamePadButtons.Right, "NextLayer" }
		};

		private GraphicsContext graphics = new GraphicsContext();
		private Stopwatch frameClock = new Stopwatch();
		private PixGame game;
		private float touchScale = 1.0f;

		/// <summary>
		/// The game is targetWidth wide and as high as keeps the screen's shape; touches are
		/// scaled to match.
		/// </summary>
		public void SetScreenScale(int targetWidth, ref int width, ref int height)
		{
			touchScale = (float)targetWidth / graphics.ScreenWidth;
			width = targetWidth;
			height = (int)(graphics.ScreenHeight * touchScale);
		}

		public void StartGame(PixGame game)
		{
			this.game = game;
			foreach (var buttonAction in buttonActions)
				PixGameBase.InputManager.BindInput(buttonAction.Key.ToString(), buttonAction.Value);
			game.Start();
			frameClock.Start();
		}

		public void Update()
		{
			GamePadButtons buttons = GamePad.GetData(0).Buttons;
			foreach (GamePadButtons button in buttonActions.Keys)
				PixGameBase.InputManager.SetInputDown(button.ToString(), (buttons & button) != 0);

			List<PixTouch> touches = new List<PixTouch>();
			foreach (TouchData touch in Touch.GetData(0))
			{
				EPixTouchState state = touch.Status == TouchStatus.Down ? EPixTouchState.Began :
					touch.Status == TouchStatus.Move ? EPixTouchState.Moved :
					touch.Status == TouchStatus.Up ? EPixTouchState.Ended : EPixTouchState.Cancel;
				touches.Add(new PixTouch(touch.ID, state, new Vector2(touch.Position.X, touch.Position.Y) * touchScale));
			}

			float secondsElapsed = (float)frameClock.Elapsed.TotalSeconds;
			frameClock.Restart();
			game.Update(secondsElapsed, touches);
			game.Draw();
			graphics.SwapBuffers();
		}
	}
}
