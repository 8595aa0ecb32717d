/*
 * Computes one fully connected layer: Forward joins its inputs into one vector, checks its length
 * against the weight rows, then forms each biased weighted sum and passes the sums through
 * Activate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utils;

namespace ML.NeuralNetwork.Layers
{
    /// <summary>
    /// A fully connected layer: y_j = act(b_j + sum_i x_i * W[i, j]), with Weights of shape
    /// [in, out] stored row-major.
    /// </summary>
    public class Dense
    {
        public Matrix Weights { get; set; }
        public double[] Biases { get; set; }
        public ActivationType ActivationType { get; set; }

        /// <summary>
        /// Runs the layer on the values of the inputs, concatenated in list order.
        /// </summary>
        public Matrix Forward(List<Matrix> inputs)
        {
            // Values join in list order, so the inputs must be passed in the order the weight rows
            // expect.
            double[] x = inputs.SelectMany(i => i.Values).ToArray();
            int countIn = Weights.Dimensions[0];
            int countOut = Weights.Dimensions[1];
            if (x.Length != countIn)
                throw new ArgumentException($"Dense layer takes {countIn} values, got {x.Length}.");

            double[] y = new double[countOut];
            for (int j = 0; j < countOut; j++)
            {
                double sum = Biases[j];
                // Row-major [in, out] puts W[i, j] at i * countOut + j; with 3 outputs, W[2, 1] is
                // index 7.
                for (int i = 0; i < countIn; i++)
                    sum += x[i] * Weights.Values[i * countOut + j];
                y[j] = sum;
            }

            return new Matrix(Activate(y));
        }

        double[] Activate(double[] y)
        {
            switch (ActivationType)
            {
                case ActivationType.ReLU:
                    return y.Select(v => Math.Max(0, v)).ToArray();
                case ActivationType.Sigmoid:
                    return y.Select(v => 1 / (1 + Math.Exp(-v))).ToArray();
                case ActivationType.Tanh:
                    return y.Select(Math.Tanh).ToArray();
                case ActivationType.Softmax:
                    // Subtracting the maximum keeps every exponent at or below 0, so Exp cannot
                    // overflow, and the shift cancels in the ratio.
                    double max = y.Max();
                    double[] e = y.Select(v => Math.Exp(v - max)).ToArray();
                    double total = e.Sum();
                    return e.Select(v => v / total).ToArray();
                // Linear returns the sums unchanged.
                default:
                    return y;
            }
        }
    }
}
