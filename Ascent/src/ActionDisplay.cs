/*
 * Shows the current action prompt as an input icon followed by a text label, and stays hidden
 * until SetActionText supplies text. If no icon image is found, a yellow "[Spacebar]" label stands
 * in for it. In touch mode, every SetActionText call copies the prompt's visibility onto
 * InGameState's action button flag, so the on-screen button shows and hides with the prompt.
 */
using System;
using PixelEngine;


namespace Ascent
{
    public class ActionDisplay : HorizontalStack
    {
        private TextBlock actionText;

        public ActionDisplay()
        {
            // Touch mode uses the game's own "Action" image, while other modes ask the input
            // manager for the image of whatever is bound to "Action".
            PixImage actionImg = AscentGame.UseTouchInput ? PixGame.Instance.GetImage("Action") : PixGame.InputManager.GetInputImage("Action");
            if(actionImg == null)
            {
                Children.Add(new TextBlock("[Spacebar]") { TextColor = PixColor.Yellow });
            }
            else
            {
                var img = new ImageElement(actionImg)
                {
                    VerticalAlignment = EVerticalAlignment.Center,
                };

                if (AscentGame.UseTouchInput)
                {
                    // Only the touch image is enlarged by PixelScale; input-manager images keep
                    // their own scale.
                    img.Scale = PixGame.PixelScale;
                }

                Children.Add(img);
            }

            actionText = new TextBlock()
            {
                HorizontalPadding = PixGame.PixelScale * 2,
                VerticalAlignment = EVerticalAlignment.Center
            };
            Children.Add(actionText);

            this.Visible = false;
        }

        public void SetActionText(string text)
        {
            if (text == null)
            {
                Visible = false;
            }
            else
            {
                // Layout is flagged only when the prompt appears or its text changes, so calling
                // this every frame with the same text costs nothing.
                if (!Visible || actionText.Text != text)
                {
                    actionText.Text = text;
                    Visible = true;
                    PixGame.Instance.UserInterface.NeedLayoutUpdate = true;
                }
            }

            // Runs for null text too, so the action button flag follows Visible on every call.
            if (AscentGame.UseTouchInput)
            {
                InGameState.Instance.ActionButtonVisible = Visible;
            }
        }
    }
}
