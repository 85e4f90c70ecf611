/*
 * Every LocalizedStrings object returns the same static SketchPad instance through
 * LocalizedResources.
 */
namespace SketchPad
{
    public class LocalizedStrings
    {
        public LocalizedStrings()
        {

        }

        private static SketchPad localizedResources = new SketchPad();

        public SketchPad LocalizedResources { get { return localizedResources; } }
    }
}
