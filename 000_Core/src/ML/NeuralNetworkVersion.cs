/*
 * Lists the network versions; V1 is the only value.
 */
namespace ML.NeuralNetwork
{
    public enum NeuralNetworkVersion
    {
        V1
    }
}
