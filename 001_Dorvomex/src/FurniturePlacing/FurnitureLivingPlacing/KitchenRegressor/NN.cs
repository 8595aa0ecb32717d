using System.Collections.Generic;
using System.Linq;
using ML.NeuralNetwork;
using Utils;
using Dorvomex.Settings;

namespace Dorvomex.FurniturePlacing.FurnitureLivingPlacing.KitchenRegressor;

/// <summary>
/// The kitchen length regressor: plan features in, kitchen length in metres out. The model is
/// loaded from HP.modelDirectory on first use and then shared.
/// </summary>
internal static class NN
{
    private const string fileName = "kitchen_regressor.json";

    private static NeuralNetwork neuralNetwork;

    private static NeuralNetwork GetNeuralNetwork()
    {
        if (neuralNetwork == null)
            neuralNetwork = IO.DeserializedObjectFromFilePath<NeuralNetwork>(HP.modelDirectory + fileName, true);
        return neuralNetwork;
    }

    /// <summary>
    /// Each feature is passed as a one-value input named by its key; the first output value is
    /// returned.
    /// </summary>
    public static double PassForward(SortedDictionary<string, double> features)
    {
        Dictionary<string, Matrix> inputs = features.ToDictionary(feature => feature.Key, feature => new Matrix(new[] { feature.Value }, 1));
        return GetNeuralNetwork().PassForward(inputs)[0].Values[0];
    }
}
