using System;
using System.Collections.Generic;
using System.Linq;
using ML.NeuralNetwork;
using Utils;
using Dorvomex.Entities;
using Dorvomex.Furnishing;
using Dorvomex.Settings;

namespace Dorvomex.FurniturePlacing.FurnitureLivingPlacing.DiningClassifier;

/// <summary>
/// Picks the dining table type that suits a plan. The model is loaded from HP.modelDirectory on
/// first use; its Labels name the FurnitureType of each output.
/// </summary>
public static class DiningClassifier
{
    private const string fileName = "dining_classifier.json";

    private static NeuralNetwork neuralNetwork;

    private static NeuralNetwork GetNeuralNetwork()
    {
        if (neuralNetwork == null)
            neuralNetwork = IO.DeserializedObjectFromFilePath<NeuralNetwork>(HP.modelDirectory + fileName, true);
        return neuralNetwork;
    }

    /// <summary>
    /// Passes the plan features, each as a one-value input named by its key, and returns the type
    /// labelling the highest output.
    /// </summary>
    public static FurnitureType Compute(Plan plan)
    {
        NeuralNetwork network = GetNeuralNetwork();
        Dictionary<string, Matrix> inputs = PlanFeatures.Compute(plan).ToDictionary(feature => feature.Key, feature => new Matrix(new[] { feature.Value }, 1));
        double[] scores = network.PassForward(inputs)[0].Values;
        return Enum.Parse<FurnitureType>(network.Labels[scores.MaxIndex()]);
    }
}
