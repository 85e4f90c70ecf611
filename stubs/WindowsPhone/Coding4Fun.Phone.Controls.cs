// Stands in for Coding4Fun.Phone.Controls: the colour picker and the text input prompt, which the host
// completes for the user.
using System;
using System.Windows;
using System.Windows.Media;

namespace Coding4Fun.Phone.Controls
{
    public class ColorPicker : FrameworkElement
    {
        private Color color;

        /// <summary>A new colour raises ColorChanged.</summary>
        public Color Color
        {
            get
            {
                return color;
            }
            set
            {
                if (!value.Equals(color))
                {
                    color = value;
                    ColorChanged?.Invoke(this, value);
                }
            }
        }

        public event Action<object, Color> ColorChanged;
    }

    public class InputPrompt
    {
        private static InputPrompt shown;

        public string Title { get; set; }

        public string Message { get; set; }

        public bool IsCancelVisible { get; set; }

        public string Value { get; set; }

        public event EventHandler<PopUpEventArgs<string, PopUpResult>> Completed;

        public void Show()
        {
            shown = this;
        }

        /// <summary>Host side: the user enters the text and taps OK, or cancels, in the prompt on the screen.</summary>
        public static void Complete(string text, PopUpResult result)
        {
            InputPrompt prompt = shown;
            shown = null;
            prompt.Completed?.Invoke(prompt, new PopUpEventArgs<string, PopUpResult> { Result = text, PopUpResult = result });
        }
    }

    public class PopUpEventArgs<T, TPopUpResult> : EventArgs
    {
        public T Result { get; set; }

        public TPopUpResult PopUpResult { get; set; }
    }

    public enum PopUpResult
    {
        Ok,
        Cancelled
    }
}
