// Model file format (read by Json.NET):
// {
//   "Inputs": [ { "Name": "image", "Size": 1536, "Channels": 6 }, { "Name": "meta", "Size": 2 } ],
//   "Layers": [ { "Weights": { "Values": [ ... ], "Dimensions": [ in, out ] },
//                 "Biases": [ ... ], "ActivationType": "Softmax" } ]
// }
// Inputs are taken in file order. An input with "Channels" > 0 is an image whose last dimension
// holds that many channels; it is reduced to its channel means (global average pooling over all
// other dimensions). Other inputs are appended as they are. The concatenation feeds the Dense
// layers in order; Weights are [in, out] row-major. "Size" is the element count the caller passes.
// An optional "Labels" array names the outputs of a classifier (read by its wrapper).
using System;
using System.Collections.Generic;
using System.Linq;
using ML.NeuralNetwork.Layers;
using ML.Serialization;
using Utils;

namespace ML.NeuralNetwork
{
    /// <summary>
    /// A feed-forward network of Dense layers over named inputs. It keeps no state between
    /// passes, so one instance may be shared.
    /// </summary>
    public class NeuralNetwork
    {
        public List<ModelInput> Inputs { get; set; } = new();
        public List<Dense> Layers { get; set; } = new();

        /// <summary>
        /// Optional names of the outputs, for classifiers whose wrapper returns a name.
        /// </summary>
        public string[] Labels { get; set; }

        /// <summary>
        /// Runs the network; the output is under key 0. Throws when an input is missing or has
        /// the wrong number of elements.
        /// </summary>
        public Dictionary<int, Matrix> PassForward(Dictionary<string, Matrix> inputs)
        {
            List<double> features = new();
            foreach (ModelInput input in Inputs)
            {
                if (!inputs.TryGetValue(input.Name, out Matrix matrix))
                    throw new ArgumentException($"Input \"{input.Name}\" is missing.");
                if (matrix.Values.Length != input.Size)
                    throw new ArgumentException(
                        $"Input \"{input.Name}\" needs {input.Size} elements, got {matrix.Values.Length}.");

                features.AddRange(input.Channels > 0 ? ChannelMeans(matrix.Values, input.Channels) : matrix.Values);
            }

            Matrix current = new Matrix(features.ToArray());
            foreach (Dense layer in Layers)
                current = layer.Forward(new List<Matrix> { current });

            return new Dictionary<int, Matrix> { [0] = current };
        }

        static double[] ChannelMeans(double[] values, int channels)
        {
            double[] means = new double[channels];
            for (int i = 0; i < values.Length; i++)
                means[i % channels] += values[i];

            int cells = values.Length / channels;
            return means.Select(m => m / cells).ToArray();
        }
    }
}
