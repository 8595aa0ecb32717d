/*
 * Labels the rooms of a plan by running a neural network on rasters of each room plus per-room
 * meta values. OverrideHeuristics then turns the per-room probability vectors into the final
 * labels. A plan with one room is labelled Living without the model running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utils;
using Dorvomex.Entities;
using Dorvomex.Settings;
using ML.NeuralNetwork;
using NeuralNetworkVersion = ML.NeuralNetwork.NeuralNetworkVersion;
using Dorvomex.ClassificationRooms;

namespace Dorvomex.Furnishing.ClassificationRooms;

public class RoomClassifier
{
    /// <summary>
    /// The model is loaded once, in the static initializer, and all instances share it. A failure
    /// while reading it surfaces as a TypeInitializationException on first use of the class.
    /// </summary>
    private static readonly NeuralNetwork model = IO.DeserializedObjectFromFilePath<NeuralNetwork>($"{HP.modelDirectory}room_classifier.json", true);
    private readonly Plan plan;
    private readonly PlanRaster raster;
    public RoomClassifier(Plan plan, PlanRaster raster)
    {
        this.plan = plan;
        this.raster = raster;
    }

    public string[] Classify()
    {
        if (plan.Rooms.Length == 1)
        {
            return new string[] { "Living" };
        }

        // These input names are paired by index with raster.gridSizes, so gridSizes may hold at
        // most four entries before raster_images[i] goes out of range.
        string[] raster_images = new string[] { "image_s", "image_m", "image_l", "image_xl" };

        List<double[]> roomsProbabilityImages = new List<double[]>();
        for (int i = 0; i < plan.Rooms.Length; i++)
        {
            double[] roomProb = GetPredictedProbabilitiesRoom(i, raster_images);
            roomsProbabilityImages.Add(roomProb);
        }


        return OverrideHeuristics.Compute(plan, roomsProbabilityImages);
    }

    private double[] GetPredictedProbabilitiesRoom(int roomIndex, string[] raster_images)
    {
        Room? room = plan.Rooms[roomIndex];
        Dictionary<string, Matrix> inputRepresentation = new Dictionary<string, Matrix>();
        for (int i = 0; i < raster.gridSizes.Length; i++)
        {
            Matrix roomMatrix = raster.CreateRoomRaster(room.Boundary, i);
            inputRepresentation.Add(raster_images[i], roomMatrix);
        }
        // Meta values are rounded to multiples of 1/255. For example, 0.5 becomes
        // Math.Round(127.5) = 128, and 128/255 ≈ 0.502.
        var metaAdditional = raster.CreateMetaRoom(plan.Rooms.Length, roomIndex).Select(x => Math.Round(x * 255) / 255).ToArray();
        Matrix metaMatrix = new Matrix(metaAdditional, new int[]{metaAdditional.Length});
        inputRepresentation.Add("meta", metaMatrix);
        return model.PassForward(inputRepresentation).First().Value.Values;
    }
}
