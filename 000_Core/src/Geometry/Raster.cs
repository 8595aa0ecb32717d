using ClipperLib;
using Utils;

namespace Geometry
{
    /// <summary>
    /// Polygons on a square grid of gridSize units per cell. Cell (0, 0) starts at
    /// (-padding * gridSize, -padding * gridSize), so a plan placed from the origin has padding
    /// empty cells on its low sides. A cell belongs to a polygon when its centre lies inside the
    /// polygon or on its outline. Matrices are [x, y, channel].
    /// </summary>
    public static class Raster
    {
        /// <summary>
        /// Sets the cells of the polygon in the channel to value; cells outside the matrix are skipped.
        /// </summary>
        public static void Fill2D(Matrix matrix, int gridSize, int padding, PFPolygon polygon, int channel, double value = 1)
        {
            Fill2D(matrix, gridSize, padding, new[] { polygon }, channel, value);
        }

        /// <summary>
        /// Sets the cells of every polygon in the channel to value; cells outside the matrix are skipped.
        /// </summary>
        public static void Fill2D(Matrix matrix, int gridSize, int padding, IEnumerable<PFPolygon> polygons, int channel, double value = 1)
        {
            int sizeX = matrix.Dimensions[0], sizeY = matrix.Dimensions[1], channels = matrix.Dimensions[2];
            foreach (var (x, y) in Cells(gridSize, padding, polygons))
            {
                if (x >= 0 && x < sizeX && y >= 0 && y < sizeY)
                {
                    matrix.Values[((long)x * sizeY + y) * channels + channel] = value;
                }
            }
        }

        /// <summary>
        /// The grid cells of the polygon.
        /// </summary>
        public static IEnumerable<Tuple<int, int>> GetCoordinatesInPolygon(int gridSize, int padding, PFPolygon polygon)
        {
            return GetCoordinatesInPolygon(gridSize, padding, new[] { polygon });
        }

        /// <summary>
        /// The grid cells of any of the polygons, each once.
        /// </summary>
        public static IEnumerable<Tuple<int, int>> GetCoordinatesInPolygon(int gridSize, int padding, IEnumerable<PFPolygon> polygons)
        {
            return Cells(gridSize, padding, polygons).Distinct().Select(c => Tuple.Create(c.X, c.Y)).ToList();
        }

        /// <summary>
        /// The centre of a grid cell, rounded.
        /// </summary>
        public static IntPoint FromGridCoordinates(long x, long y, int padding, int gridSize)
        {
            return new IntPoint(LineMath.Round(CellCentre(x, gridSize, padding)), LineMath.Round(CellCentre(y, gridSize, padding)));
        }

        private static double CellCentre(long index, int gridSize, int padding)
        {
            return (index - padding + 0.5) * gridSize;
        }

        private static IEnumerable<(int X, int Y)> Cells(int gridSize, int padding, IEnumerable<PFPolygon> polygons)
        {
            foreach (var polygon in polygons)
            {
                var outline = polygon.Points;
                if (outline.Length < 3)
                {
                    continue;
                }

                int x0 = FirstCell(outline.Min(p => p.X), gridSize, padding), x1 = LastCell(outline.Max(p => p.X), gridSize, padding);
                int y0 = FirstCell(outline.Min(p => p.Y), gridSize, padding), y1 = LastCell(outline.Max(p => p.Y), gridSize, padding);
                for (int x = x0; x <= x1; x++)
                {
                    for (int y = y0; y <= y1; y++)
                    {
                        if (LineMath.Classify(CellCentre(x, gridSize, padding), CellCentre(y, gridSize, padding), outline) >= 0)
                        {
                            yield return (x, y);
                        }
                    }
                }
            }
        }

        private static int FirstCell(long min, int gridSize, int padding)
        {
            return (int)Math.Ceiling((double)min / gridSize - 0.5) + padding;
        }

        private static int LastCell(long max, int gridSize, int padding)
        {
            return (int)Math.Floor((double)max / gridSize - 0.5) + padding;
        }
    }
}
