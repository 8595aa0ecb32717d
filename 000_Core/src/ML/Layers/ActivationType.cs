/*
 * Names the activation a Dense layer applies to its summed outputs.
 */
namespace ML.NeuralNetwork.Layers
{
    public enum ActivationType
    {
        Linear,
        ReLU,
        Sigmoid,
        Tanh,
        Softmax
    }
}
