// Stands in for Microsoft.Xna.Framework.Input.Touch: the touch panel's set of enabled gestures.
namespace Microsoft.Xna.Framework.Input.Touch
{
    public static class TouchPanel
    {
        public static GestureType EnabledGestures { get; set; }
    }

    [System.Flags]
    public enum GestureType
    {
        None = 0
    }
}
