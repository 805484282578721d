/*
 * Convenience constructors for an InputDialog. The body is either text wrapped in a TextBlock or a
 * given element, framed by a nine-patch image that defaults to "PopupBox". Each supplied input is
 * added in the order given.
 */
using PixelEngine;

namespace Ascent
{
    public class Popup : InputDialog
    {
        /// <summary>
        /// Passes the default "PopupBox" image on to the text-and-image overload.
        /// </summary>
        public Popup(string bodyText, params DialogInput[] inputs)
            :this(bodyText, PixGame.Instance.GetImage("PopupBox"), inputs)
        {
        }

        public Popup(string bodyText, PixImage ninePatchImage, params DialogInput[] inputs)
            :base(ninePatchImage, new TextBlock(bodyText))
        {
            // Because inputs is a params array, a call with no inputs just adds nothing.
            foreach (DialogInput input in inputs)
                AddInput(input);
        }

        public Popup(UIElement bodyElement, PixImage ninePatchImage, params DialogInput[] inputs)
            :base(ninePatchImage, bodyElement)
        {
            foreach (DialogInput input in inputs)
                AddInput(input);
        }
    }
}
