/*
 * Checks the neural network runner. A small network deserialised from inline JSON is run forward
 * on hand-computed inputs, and misnamed or misshaped inputs are refused by name. Grid slicing is
 * checked against the matrix layout, and every model file in the models folder is loaded and run
 * to show it responds to its inputs. Inputs are passed as a dictionary from input name to Matrix,
 * and the first matrix returned by PassForward holds the outputs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using ML.NeuralNetwork;
using Newtonsoft.Json;
using Utils;

namespace Tests.Core
{
    public class MLTests
    {
        // Image [2, 2, 2] pooled to its 2 channel means, then a flat input of 1: 3 features,
        // a ReLU layer [3, 2] and a Sigmoid layer [2, 1].
        const string SmallNetwork = @"{
            ""Inputs"": [ { ""Name"": ""image"", ""Size"": 8, ""Channels"": 2 }, { ""Name"": ""meta"", ""Size"": 1 } ],
            ""Layers"": [
                { ""Weights"": { ""Values"": [ 1, -1, 2, 0, 0, 3 ], ""Dimensions"": [ 3, 2 ] },
                  ""Biases"": [ 0.5, -1 ], ""ActivationType"": ""ReLU"" },
                { ""Weights"": { ""Values"": [ 1, -2 ], ""Dimensions"": [ 2, 1 ] },
                  ""Biases"": [ 0.25 ], ""ActivationType"": ""Sigmoid"" } ] }";

        /// <summary>
        /// Wraps the image as a 2 x 2 x 2 matrix and meta as a one-value matrix, then returns the
        /// single output value.
        /// </summary>
        static double Run(NeuralNetwork network, double[] image, double meta)
        {
            var inputs = new Dictionary<string, Matrix>
            {
                { "image", new Matrix(image, 2, 2, 2) },
                { "meta", new Matrix(new[] { meta }) }
            };
            return network.PassForward(inputs)[0].Values.Single();
        }

        [Fact]
        public void PassForwardPoolsImagesAndRunsTheLayers()
        {
            // The weights have one row per input feature: row 0 (1, -1) feeds the first channel
            // mean into both hidden units, and row 2 (0, 3) feeds meta only into the second unit.
            var network = JsonConvert.DeserializeObject<NeuralNetwork>(SmallNetwork);

            // Channel means 0.5 and 1; meta 2. Hidden: relu(0.5 + 0.5*1 + 1*2) = 3,
            // relu(-1 - 0.5 + 0 + 2*3) = 4.5. Output: sigmoid(0.25 + 3 - 9) = sigmoid(-5.75).
            double first = Run(network, new double[] { 1, 1, 0, 1, 1, 1, 0, 1 }, 2);
            // Image values are interleaved by channel, so the even slots 1, 0, 1, 0 average 0.5
            // and the odd slots average 1.
            Assert.Equal(1 / (1 + Math.Exp(5.75)), first, 12);

            // Channel means 2 and 0; meta 0. Hidden: relu(0.5 + 2) = 2.5, relu(-1 - 2) = 0.
            // Output: sigmoid(0.25 + 2.5) = sigmoid(2.75).
            double second = Run(network, new double[] { 2, 0, 2, 0, 2, 0, 2, 0 }, 0);
            Assert.Equal(1 / (1 + Math.Exp(-2.75)), second, 12);
        }

        [Fact]
        public void PassForwardRefusesMissingOrMisshapedInputsByName()
        {
            var network = JsonConvert.DeserializeObject<NeuralNetwork>(SmallNetwork);

            // Only image is supplied, so the error must name the missing meta input.
            var missing = Assert.Throws<ArgumentException>(() => network.PassForward(
                new Dictionary<string, Matrix> { { "image", new Matrix(2, 2, 2) } }));
            Assert.Contains("meta", missing.Message);

            // A 3 x 2 x 2 matrix holds 12 values where image declares 8, so the error names image.
            var wrongCount = Assert.Throws<ArgumentException>(() => network.PassForward(
                new Dictionary<string, Matrix> { { "image", new Matrix(3, 2, 2) }, { "meta", new Matrix(1) } }));
            Assert.Contains("image", wrongCount.Message);
        }

        [Fact]
        public void SliceFromCenterKeepsTheGridLayoutAndZerosOutside()
        {
            // Grid [x=3, y=4, c=2] with value 100x + 10y + c.
            var grid = new Matrix(3, 4, 2);
            for (int x = 0; x < 3; x++)
                for (int y = 0; y < 4; y++)
                    for (int c = 0; c < 2; c++)
                        grid.Values[(x * 4 + y) * 2 + c] = 100 * x + 10 * y + c;

            // Radius 1 around (0, 3), channel 1: cells x -1..0, y 2..3; x = -1 is outside.
            Matrix slice = grid.Get2DSliceFromCenter(0, 3, 1, 1, 1);
            // The window runs from centre - radius up to but not including centre + radius in x
            // and y, so radius 1 gives 2 x 2 cells of one channel.
            Assert.Equal(new[] { 2, 2, 1 }, slice.Dimensions);
            // The cells come in the order (-1, 2), (-1, 3), (0, 2), (0, 3). The first two are off
            // the grid and read 0; the others are 10 * y + 1.
            Assert.Equal(new double[] { 0, 0, 21, 31 }, slice.Values);

            // Five values cannot fill 2 x 2 = 4 slots.
            Assert.Throws<ArgumentException>(() => new Matrix(new double[5], 2, 2));
        }

        /// <summary>
        /// The shipped models folder, found by walking up from the test output folder to the one
        /// holding Dorvomex.sln (from this source file when the output lives elsewhere).
        /// </summary>
        static string ModelDirectory([CallerFilePath] string sourceFile = "")
        {
            // Climbs parent folders from the test binary's folder until one holds the solution
            // file. Reaching null means the file system root was passed without a match.
            var directory = new DirectoryInfo(AppContext.BaseDirectory);
            while (directory != null && !File.Exists(Path.Combine(directory.FullName, "Dorvomex.sln")))
                directory = directory.Parent;
            // In that case it falls back to two levels above the folder of this source file, whose
            // path the compiler supplies through CallerFilePath.
            directory ??= new DirectoryInfo(Path.GetDirectoryName(sourceFile)).Parent.Parent;
            return Path.Combine(directory.FullName, "001_Dorvomex", "models");
        }

        [Theory]
        [InlineData("bed_furnisher.json", 1, "image", 56, "meta", 2)]
        [InlineData("bath_furnisher.json", 6, "image", 144, "meta", 13)]
        [InlineData("bath_set_classifier.json", -1, "image", 1536)]
        [InlineData("living_furnisher.json", 1, "image", 96, "meta", 1)]
        [InlineData("door_predictor.json", 1, "image", 1296, "meta", 24)]
        [InlineData("room_classifier.json", 6, "image_s", 1536, "image_m", 1536, "image_l", 1536, "image_xl", 1536, "meta", 2)]
        [InlineData("program_prediction.json", 15, "image", 6400, "meta", 13)]
        public void ShippedModelsTakeTheCallersInputsAndDependOnThem(string file, int outputs, params object[] sizes)
        {
            string directory = ModelDirectory();
            var network = JsonConvert.DeserializeObject<NeuralNetwork>(File.ReadAllText(Path.Combine(directory, file)));
            // A negative output count means the count is read from the furnishing sets file: one
            // output per list in its outer list.
            if (outputs < 0)
                outputs = JsonConvert.DeserializeObject<List<List<string>>>(
                    File.ReadAllText(Path.Combine(directory, "bath_furnishing_sets.json"))).Count;

            var zeros = new Dictionary<string, Matrix>();
            var ones = new Dictionary<string, Matrix>();
            // After the file name and output count, sizes holds name, length pairs. Each named
            // input gets a flat vector of that length, all zeros in one dictionary and all ones in
            // the other.
            for (int i = 0; i < sizes.Length; i += 2)
            {
                int size = (int)sizes[i + 1];
                zeros[(string)sizes[i]] = new Matrix(new double[size]);
                ones[(string)sizes[i]] = new Matrix(Enumerable.Repeat(1.0, size).ToArray());
            }

            double[] atZero = network.PassForward(zeros)[0].Values;
            double[] atOne = network.PassForward(ones)[0].Values;
            Assert.Equal(outputs, atZero.Length);
            // The all-zero and all-one inputs must give different outputs, which shows the loaded
            // weights depend on the inputs.
            Assert.NotEqual(atZero, atOne);
        }

        [Fact]
        public void ScalarModelsGiveKitchenLengthsAndDiningTablesThatGrowWithThePlan()
        {
            string directory = ModelDirectory();
            var kitchen = JsonConvert.DeserializeObject<NeuralNetwork>(File.ReadAllText(Path.Combine(directory, "kitchen_regressor.json")));
            var dining = JsonConvert.DeserializeObject<NeuralNetwork>(File.ReadAllText(Path.Combine(directory, "dining_classifier.json")));
            Assert.Equal(25, kitchen.Inputs.Count);
            Assert.Equal(23, dining.Inputs.Count);

            // plan_area is normalised between 10 and 300 m2: 60 m2 and 200 m2.
            double[] Kitchen(double area) => kitchen.PassForward(kitchen.Inputs.ToDictionary(
                i => i.Name, i => new Matrix(new[] { i.Name == "plan_area" ? area : i.Name == "kitchen_count" ? 1 : 0.2 })))[0].Values;
            string Dining(double area) => dining.Labels[dining.PassForward(dining.Inputs.ToDictionary(
                i => i.Name, i => new Matrix(new[] { i.Name == "plan_area" ? area : 0.2 })))[0].Values.MaxIndex()];

            // Each input is a one-value matrix holding the given plan area, one for kitchen_count,
            // and 0.2 for every other feature.
            double small = Kitchen(50 / 290.0)[0];
            double large = Kitchen(190 / 290.0)[0];
            // Both lengths must fall within 2.4..4.5, and the larger plan's kitchen must be at
            // least 0.1 longer.
            Assert.InRange(small, 2.4, 4.5);
            Assert.InRange(large, small + 0.1, 4.5);
            Assert.Equal("DiningFour", Dining(50 / 290.0));
            Assert.Equal("DiningEight", Dining(190 / 290.0));
        }
    }
}
