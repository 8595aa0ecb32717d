using System;
using System.Linq;
using Newtonsoft.Json;

namespace Utils
{
    /// <summary>
    /// A dense n-dimensional array of doubles stored flat in row-major order (last dimension
    /// fastest). Rasters are laid out [x, y, channel], so index = (x * sizeY + y) * channels + c.
    /// </summary>
    public class Matrix
    {
        /// <summary>
        /// The values in storage order.
        /// </summary>
        public double[] Values { get; }

        /// <summary>
        /// The shape; setting it reshapes the same values without copying.
        /// </summary>
        public int[] Dimensions { get; set; }

        /// <summary>
        /// A zero-filled matrix of the given shape.
        /// </summary>
        public Matrix(params int[] shape)
        {
            Values = new double[Product(shape)];
            Dimensions = shape;
        }

        /// <summary>
        /// A one-dimensional matrix holding the values.
        /// </summary>
        public Matrix(double[] values)
        {
            Values = values;
            Dimensions = new[] { values.Length };
        }

        /// <summary>
        /// A matrix of the given shape holding the values; throws when the value count differs
        /// from the product of the shape.
        /// </summary>
        [JsonConstructor]
        public Matrix(double[] values, params int[] dimensions)
        {
            if (values.Length != Product(dimensions))
                throw new ArgumentException(
                    $"Matrix of shape [{string.Join(", ", dimensions)}] needs {Product(dimensions)} values, got {values.Length}.");

            Values = values;
            Dimensions = dimensions;
        }

        /// <summary>
        /// Cuts a square of (2 * radius) x (2 * radius) cells from an [x, y, channel] grid, cells
        /// cx - radius to cx + radius - 1 along each axis, keeping channelCount channels from
        /// channelStart on. Cells outside the grid are 0. The result is [2r, 2r, channelCount].
        /// </summary>
        public Matrix Get2DSliceFromCenter(int cx, int cy, int radius, int channelStart, int channelCount)
        {
            int sizeX = Dimensions[0];
            int sizeY = Dimensions[1];
            int channels = Dimensions[2];
            int side = radius * 2;
            Matrix slice = new Matrix(side, side, channelCount);

            for (int i = 0; i < side; i++)
            {
                int x = cx - radius + i;
                if (x < 0 || x >= sizeX)
                    continue;

                for (int j = 0; j < side; j++)
                {
                    int y = cy - radius + j;
                    if (y < 0 || y >= sizeY)
                        continue;

                    Array.Copy(Values, (x * sizeY + y) * channels + channelStart,
                               slice.Values, (i * side + j) * channelCount, channelCount);
                }
            }

            return slice;
        }

        /// <summary>
        /// The values in storage order, each rounded to the nearest byte (clamped to 0..255).
        /// </summary>
        public byte[] ToByteArray()
        {
            return Values.Select(v => (byte)Math.Clamp(Math.Round(v), 0, 255)).ToArray();
        }

        static int Product(int[] shape)
        {
            return shape.Aggregate(1, (a, b) => a * b);
        }
    }
}
