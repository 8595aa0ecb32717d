/*
 * Runs one dense neural-network layer forward on a single input vector by wrapping plain arrays in
 * the library's matrix and layer types.
 */
using System.Collections.Generic;

using Utils;

using ML;
using ML.NeuralNetwork;
using ML.NeuralNetwork.Layers;

namespace Dorvomex.Utils.NeuralNetwork;

public static class Inference
{
    internal static double[] RunDense(double[] input, double[,] weights, double[] biases, ActivationType activationType)
    {
        // The input becomes a one-dimensional matrix, while the flattened weights keep their
        // rows-by-columns shape.
        Matrix inputMatrix = new Matrix(input, new[] { input.Length });

        Dense layer = new Dense
        {
            Weights = new Matrix(weights.Flatten(), new[] { weights.GetLength(0), weights.GetLength(1) }),
            Biases = biases,
            ActivationType = activationType
        };

        return layer.Forward(new List<Matrix> { inputMatrix }).Values;
    }
}
