/*
 * Builds PatternCount square dab bitmaps of one colour at construction and hands them out by
 * index. Each pixel inside the circle is kept or dropped by a Random seeded from the dab index and
 * pattern id, so the same inputs always give the same speckle; Paintbrush1 raises both coverage
 * and alpha towards the centre. The bitmaps are frozen, so they cannot change once built.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DraveZo.BrushPattern
{
    /// <summary>
    /// PatternCount round dabs of one colour, speckled so that each covers about BrushDensity of
    /// its area; a paintbrush dab is soft at the edge, a crayon dab is grainy throughout.
    /// </summary>
    public class BrushPatternLookupTable
    {
        public const int PatternCount = 8;

        private readonly BitmapSource[] _images = new BitmapSource[PatternCount];
        private readonly int _lineThickness;

        public BrushPatternLookupTable(PatternID id, int lineThickness, Color color, double density)
        {
            _lineThickness = lineThickness;
            BrushDensity = density;
            int size = lineThickness;
            double r = size / 2.0;
            for (int n = 0; n < PatternCount; n++)
            {
                // Seed is n*7919+id: for n=2 and Paintbrush1 (1) it is 15839, so dabs differ from
                // each other but repeat across runs.
                Random random = new Random(n * 7919 + (int)id);
                byte[] pixels = new byte[size * size * 4];
                for (int y = 0; y < size; y++)
                {
                    for (int x = 0; x < size; x++)
                    {
                        // For size 4, r=2, pixel (0,0) gives d of about 1.06 and is skipped as
                        // outside the circle.
                        double dx = x + 0.5 - r, dy = y + 0.5 - r;
                        double d = Math.Sqrt(dx * dx + dy * dy) / r;
                        // A pixel is kept with chance density for Brush1; Paintbrush1 adds
                        // (1-density)(1-d), so density 0.5 at d=0.2 keeps with 0.9.
                        if (d > 1.0 || random.NextDouble() > density + (1 - density) * (id == PatternID.Paintbrush1 ? 1 - d : 0))
                            continue;
                        int i = (y * size + x) * 4;
                        // Paintbrush1 fades alpha by 1-d², so an opaque colour at d=0.5 gets alpha
                        // 191.
                        byte a = (byte)(color.A * (id == PatternID.Paintbrush1 ? 1 - d * d : 1));
                        // Premultiplied BGRA.
                        pixels[i] = (byte)(color.B * a / 255);
                        pixels[i + 1] = (byte)(color.G * a / 255);
                        pixels[i + 2] = (byte)(color.R * a / 255);
                        pixels[i + 3] = a;
                    }
                }
                BitmapSource image = BitmapSource.Create(size, size, 96, 96, PixelFormats.Pbgra32, null, pixels, size * 4);
                image.Freeze();
                _images[n] = image;
            }
        }

        public double BrushDensity { get; private set; }

        /// <summary>
        /// Null for an index outside 0..PatternCount-1.
        /// </summary>
        public BitmapSource GetBrushImage(int index)
        {
            return (index >= 0 && index < PatternCount) ? _images[index] : null;
        }

        public double GetLineThickness()
        {
            return _lineThickness;
        }
    }
}
