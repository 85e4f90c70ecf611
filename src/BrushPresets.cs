/*
 * Builds a fixed list of brush sizes, each paired with a radius of half its size; for example,
 * size 5 gets radius 2.5.
 */
using System.Collections.ObjectModel;

namespace SketchPad
{
    public class BrushPresets
    {
        public ObservableCollection<BrushSize> Sizes { get; private set; }

        public BrushPresets()
        {
            Sizes = new ObservableCollection<BrushSize>();
            // The step of two keeps sizes odd, giving ten entries from 1 to 19.
            for (int i = 1; i < 20; i = i + 2)
            {
                Sizes.Add(new BrushSize() { Radius = i / 2.0, Size = i });
            }
        }
    }

    public class BrushSize
    {
        public double Radius { get; set; }

        public int Size { get; set; }
    }
}
