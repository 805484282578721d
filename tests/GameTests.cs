/*
 * Plays the game through the Play helper frame by frame with gamepad buttons and fingers. It
 * checks the screen size, the recorded draw calls, the camera, input state read from
 * PixGameBase.InputManager, and the interface elements found with Shown and Button. Each test
 * starts a new Play and runs frames before asserting, because the state it checks changes only as
 * frames run.
 */
using System.Linq;
using Ascent;
using Microsoft.Xna.Framework;
using PixelEngine;
using Sce.PlayStation.Core.Input;
using Xunit;
using static Tests.Play;

namespace Tests
{
    public class GameTests
    {
        [Fact]
        public void GameStartsOnTheDeviceScreenAndRunsFrames()
        {
            Play play = new Play();

            // 960 by 544 is the screen size of the device stub's GraphicsContext.
            Assert.Equal((960, 544), (play.Width, play.Height));
            Assert.IsType<InGameState>(PixGame.Instance.CurrentState);
            Assert.True(InGameState.Instance.InGame);
            Assert.NotEmpty(Drawn);
        }

        [Fact]
        public void PlayScreenDrawsTheLevelAndFollowsThePlayer()
        {
            Play play = new Play();
            PixEntity player = InGameState.Instance.Player;

            Assert.Contains(DrawnImages("Tiles"), call => call.Depth == 0.9f);
            Assert.Contains(DrawnImages("Tiles"), call => call.Depth == 0.5f);
            Assert.Contains(Drawn, call => call.Text == "Ascent" && call.Tint == PixColor.Yellow);
            Assert.Contains(Drawn, call => call.Text == "Climb to the top");
            Assert.Single(DrawnImages("Sign"));
            Assert.Single(DrawnImages("Smoke"));
            Assert.Equal(new Vector2(player.X, player.Y), DrawnImages("Player").Select(call => new Vector2(call.X, call.Y)).Single());
            // 480 is half the 960-pixel width, so the player's middle sits at the screen's
            // horizontal centre.
            Assert.Equal(player.MidX - 480, PixGame.Instance.CameraX);

            // The animated tile shows its next frame after half a second.
            for (int n = 0; n < 60 && !DrawnImages("Tiles").Any(call => call.Source.X == 64 && call.Source.Y == 64); n++)
                play.Frame(0);
            // The loop runs at most 60 frames and stops once a Tiles draw with source corner (64,
            // 64) appears; if none does, this fails. That frame must be drawn at X 320.
            Assert.Contains(DrawnImages("Tiles"), call => call.X == 320 && call.Source == new Rectangle(64, 64, 64, 64));
        }

        [Fact]
        public void TouchControlsHoldActionsAndMoveTheAxes()
        {
            Play play = new Play();
            JoyTouchpad pad = Shown<JoyTouchpad>().Single();
            Vector2 padAt = Centre(pad);

            play.Frame(0, Finger(1, TouchStatus.Down, Centre(Button("Jump"))), Finger(2, TouchStatus.Down, padAt));
            play.Frame(0, Finger(1, TouchStatus.Move, Centre(Button("Jump"))), Finger(2, TouchStatus.Move, padAt + new Vector2(32, 0)));
            // Finger 1 holds Jump. The pad finger, 32 pixels right of centre, reads 0.5 on
            // MoveLeftRight.
            Assert.True(PixGameBase.InputManager.IsDown("Jump"));
            Assert.Equal(0.5f, PixGameBase.InputManager.GetAxis("MoveLeftRight"));
            Assert.Equal(1.0f, pad.PadImage.Alpha);

            play.Frame(0, Finger(2, TouchStatus.Move, padAt + new Vector2(32, 40)));
            // Moving the pad finger 32 right and 40 down from its start registers a Stomp press.
            Assert.True(PixGameBase.InputManager.WasPressed("Stomp"));
            play.Frame(0, Finger(1, TouchStatus.Up, Centre(Button("Jump"))), Finger(2, TouchStatus.Up, padAt));
            play.Frame(0);
            // After both fingers lift and an empty frame runs, Jump is released and MoveUpDown is
            // back at 0.
            Assert.False(PixGameBase.InputManager.IsDown("Jump"));
            Assert.Equal(0, PixGameBase.InputManager.GetAxis("MoveUpDown"));
        }

        [Fact]
        public void TouchControlsFollowTheirScale()
        {
            Play play = new Play();
            DPad.Scale = 2;
            Shown<ButtonDock>().Single().UpdateScale();
            // The layout flag makes the next frame arrange the interface again, so the buttons
            // take their new size.
            PixGame.Instance.UserInterface.NeedLayoutUpdate = true;
            play.Frame(0);
            // The size checked below comes from the layout made at scale 2, so setting DPad.Scale
            // to 4 here does not change it. The art is 16 × 2 = 32; adding 4 × 2 on each side
            // gives 48 wide, and adding 3 × 2 on each side gives 44 high.
            DPad.Scale = 4;

            // 16-pixel art at scale 2 inside 4 and 3 units of padding.
            Assert.Equal(new Vector2(48, 44), Button("Jump").Size);
        }

        [Fact]
        public void HiddenButtonTakesNoTouch()
        {
            Play play = new Play();
            Assert.False(Button("Action").Visible);

            // Touches pass over invisible elements as they go down the interface tree, so this
            // finger presses nothing.
            play.Frame(0, Finger(1, TouchStatus.Down, Centre(Button("Action"))));

            Assert.False(PixGameBase.InputManager.IsDown("Action"));
        }

        [Fact]
        public void DraggingThePlayAreaPansTheCameraWhileOtherFingersWorkTheButtons()
        {
            Play play = new Play();
            Vector2 following = new Vector2(PixGame.Instance.CameraX, PixGame.Instance.CameraY);
            Vector2 jump = Centre(Button("Jump"));

            play.Frame(0, Finger(1, TouchStatus.Down, new Vector2(480, 200)));
            play.Frame(0, Finger(1, TouchStatus.Move, new Vector2(430, 180)), Finger(2, TouchStatus.Down, jump));
            // The camera moves opposite to the finger's (-50, -20), in the same frame the second
            // finger goes down on Jump.
            Assert.Equal(following + new Vector2(50, 20), new Vector2(PixGame.Instance.CameraX, PixGame.Instance.CameraY));
            Assert.True(PixGameBase.InputManager.IsDown("Jump"));

            play.Frame(0, Finger(1, TouchStatus.Move, new Vector2(430, 180)), Finger(2, TouchStatus.Move, jump));
            // A Move at an unchanged position makes no drag, so the camera keeps its place.
            Assert.Equal(following + new Vector2(50, 20), new Vector2(PixGame.Instance.CameraX, PixGame.Instance.CameraY));

            play.Frame(0, Finger(1, TouchStatus.Up, new Vector2(430, 180)), Finger(2, TouchStatus.Move, jump));
            // Lifting the panning finger returns the camera to where it followed the player, while
            // finger 2 still holds Jump.
            Assert.Equal(following, new Vector2(PixGame.Instance.CameraX, PixGame.Instance.CameraY));
            Assert.True(PixGameBase.InputManager.IsDown("Jump"));
        }

        [Fact]
        public void PauseMenuShowsOnStartOrTheMenuButtonAndResumes()
        {
            Play play = new Play();
            Popup menu = Shown<Popup>().Single();

            play.Frame(GamePadButtons.Start);
            Assert.True(menu.Visible);
            // The menu is now the top of the active-input stack, so touches go down its tree only.
            Assert.Same(menu, PixGame.Instance.UserInterface.ActiveInputUIElement);
            float cameraX = PixGame.Instance.CameraX;
            InGameState.Instance.Player.X += 100;
            play.Frame(0);
            // While the menu is up the camera ignores the player's 100-pixel move.
            Assert.Equal(cameraX, PixGame.Instance.CameraX);

            play.Tap(Centre(Shown<DialogInput>().Single(input => input.Text == "Resume")));
            Assert.False(menu.Visible);
            // Resume hides the menu, and the active element is a Dock again.
            Assert.IsType<Dock>(PixGame.Instance.UserInterface.ActiveInputUIElement);

            play.Tap(Centre(Button("ShowPauseMenu")));
            Assert.True(menu.Visible);
        }

        [Fact]
        public void ActionPromptShowsWithTheActionButton()
        {
            Play play = new Play();
            ActionDisplay prompt = Shown<ActionDisplay>().Single();

            prompt.SetActionText("Open");
            play.Frame(0);
            Assert.True(Button("Action").Visible);
            Assert.Contains(Drawn, call => call.Text == "Open");
            Assert.Contains(DrawnImages("Action"), call => call.Width == 64);

            prompt.SetActionText(null);
            play.Frame(0);
            Assert.False(prompt.Visible);
            Assert.False(Button("Action").Visible);
            Assert.DoesNotContain(Drawn, call => call.Text == "Open");
        }

        [Fact]
        public void ActionPromptLaysOutOnlyOnChange()
        {
            Play play = new Play();
            ActionDisplay prompt = Shown<ActionDisplay>().Single();
            prompt.SetActionText("Open");
            play.Frame(0);

            prompt.SetActionText("Open");
            // The frame after the first SetActionText cleared the layout flag. The same text
            // leaves the flag clear, and only a new text sets it.
            Assert.False(PixGame.Instance.UserInterface.NeedLayoutUpdate);
            prompt.SetActionText("Read");
            Assert.True(PixGame.Instance.UserInterface.NeedLayoutUpdate);
        }

        [Fact]
        public void BreathMeterIsAsWideAsItsSizeAndTenPixels()
        {
            Play play = new Play();

            Shown<BreathMeter>().Single().SetSize(100);
            play.Frame(0);

            Assert.Equal(140, DrawnImages("BreathMeter").Single().Width);
        }

        [Fact]
        public void SignSaysItsTextInABubbleThatFlipsSides()
        {
            Play play = new Play();
            PixDrawCall bubble = DrawnImages("SpeechBubble").Single();
            // The bubble is 96 wide over the sign at (448, 640), its corners 32; "Hi!" is 72 by 32.
            Assert.Equal(new Vector2(512 - (96 - 32), 640 - 64), new Vector2(bubble.X, bubble.Y));
            // So the bubble's corner is at 512 - 64 = 448 by 576. The text sits 12 right of it and
            // 16 - 12 = 4 below its top.
            Assert.Contains(Drawn, call => call.Text == "Hi!" && call.X == bubble.X + 12 && call.Y == bubble.Y + 16 - 12);

            // With the sign in the left quarter of the screen the bubble turns right.
            // The bubble reads the camera as the previous frame left it.
            InGameState.Instance.Player.X = 800;
            play.Frame(0);
            play.Frame(0);
            // The right-facing bubble is drawn 32 left of the sign's 448.
            Assert.Equal(448 - 32, DrawnImages("SpeechBubbleRight").Single().X);

            InGameState.Instance.Player.X = 0;
            play.Frame(0);
            play.Frame(0);
            // With the player back at 0 and two more frames, the draw call equals the first one
            // exactly.
            Assert.Equal(bubble, DrawnImages("SpeechBubble").Single());
        }

        [Fact]
        public void EmptyBubbleIsNotDrawn()
        {
            new Play();
            SpeechBubble bubble = new SpeechBubble();
            bubble.SetScene(PixGame.Instance.Scene);
            bubble.SayText(InGameState.Instance.Player, "");
            // The draws made during setup are cleared, so only what Draw adds is checked.
            Drawn.Clear();

            bubble.Draw();

            Assert.Empty(Drawn);
        }
    }
}
