namespace Planning.Generate
{
    using System.Collections.Generic;
	using System.Linq;
    using global::Geometry;
    using ML.NeuralNetwork;
    using global::Utils;
    using Dorvomex;
    using Dorvomex.PlanLibrary.Meta;
    using Raster = global::Geometry.Raster;

    /// <summary>
    /// Predict the program for a set of geometry constraints using a neural net
    /// </summary>
    public class PredictProgram
    {
        /// <summary>
        /// Loaded once when the type is first used; a missing or unreadable model file makes every
        /// call to this class fail.
        /// </summary>
        private static readonly NeuralNetwork nn = Utils.IO.DeserializedObjectFromFilePath<NeuralNetwork>(Dorvomex.Settings.HP.modelDirectory + "program_prediction.json");
        /// <summary>
        /// Fixed positions in the network's output vector; they must match the order the model was
        /// trained with.
        /// </summary>
        private const int CIRCULATION_INDEX = 0;
        private const int LIVING_INDEX = 1;
        private const int BED_INDEX = 2;
        private const int BATH_INDEX = 3;

        /// <summary>
        /// Run the IQ prediction for some geometry constraints represented by multiple ply layers.
        /// </summary>
        public static Dictionary<string, int> Run(PFPolygon boundary, List<PFPolyline> facades, PFPoint entrancePoint, Country country)
        {
            // Make a feature matrix
            Matrix featureMatrix = new(new[] { Settings.dim, Settings.dim, 4 });

            // Get the translation of the boundary
            const int gridCenter = 10000;
            var bBox = boundary.MakeBoundingBox();
            var boundaryCentroid = bBox.Centroid();
            // Shifts the bounding-box centre to (10000, 10000), so with 40 cells of 500 units the
            // centre lands mid-grid and a footprint up to 20000 units wide fits.
            var translate = new ClipperLib.IntPoint(gridCenter - boundaryCentroid.X, gridCenter - boundaryCentroid.Y);

            // Translate the boundary
            var sBoundary = boundary.DeepCopy();
            // The copy is moved so the caller's boundary keeps its coordinates.
            sBoundary.Translate(translate);

            // Remove the boundary area from the outer edges of the ply
            var innerLines = boundary.AxisAlignedDifferenceLineLevel(facades).ToList();
            // The inner lines are new objects from the difference, so they can be translated in
            // place without touching the caller's facades.
            for (int i = 0; i < innerLines.Count; i++)
            {
                // Apply the translation to the inner lines
                innerLines[i].Translate(translate);
            }
            
            // Facades are deep-copied before translating so the caller's polylines stay put.
            var lines = facades.Select(l => l.DeepCopy()).ToList();
            for (int i = 0; i < lines.Count; i++)
            {
                // Apply the translation to the facades
                lines[i].Translate(translate);
            }
            
            // Entrance is a point rectangle
            var entrance = entrancePoint.DeepCopy();
            // Translated with the same vector so the entrance stays aligned with the boundary and
            // lines.
            entrance.Translate(translate);
            // Builds the entrance rectangle on the translated boundary from the translated point;
            // the numbers are model units and must stay as the model saw them in training.
            var entranceBox = sBoundary.PerpRectangleFromCenterline(entrance.ToIntPoint(), 250, 750, 500);
            
            // Fill the boundary
            Raster.Fill2D(featureMatrix, Settings.gridSize, 0, sBoundary, 3);
            
            // Fill all the ply separately
            Raster.Fill2D(featureMatrix, Settings.gridSize, 0, lines.SelectMany(l=>l.ExplodeToLines()).Select(l=>l.ThickenAndExtend(Settings.gridSize)), 1);
            
            // Fill all the ply separately
            Raster.Fill2D(featureMatrix, Settings.gridSize, 0, innerLines.SelectMany(l => l.ExplodeToLines()).Select(l => l.ThickenAndExtend(Settings.gridSize)), 0);
            
            // Fill the entrance box
            Raster.Fill2D(featureMatrix, Settings.gridSize, 0, entranceBox, 2);
            
            // Make a meta matrix
            Matrix metaMatrix = new(new double[]{
                // One-hot encode the country as an array of doubles
                country == Country.BOL ? 1 : 0,
                country == Country.CHL ? 1 : 0,
                country == Country.CRI ? 1 : 0,
                country == Country.FRA ? 1 : 0,
                country == Country.GBR ? 1 : 0,
                country == Country.COL ? 1 : 0,
                country == Country.ECU ? 1 : 0,
                country == Country.GTM ? 1 : 0,
                country == Country.MEX ? 1 : 0,
                country == Country.PER ? 1 : 0,
                country == Country.ESP ? 1 : 0,
                country == Country.GER ? 1 : 0,
                country == Country.ITA ? 1 : 0
            });
            
            // Predict the outcome given the features and meta data.
            var inputs = new Dictionary<string, Matrix>
            {
                {"image", featureMatrix},
                {"meta", metaMatrix}
            };
            // Feature and meta matrices are passed under the keys "image" and "meta"; these names
            // and the one-hot order above must match the trained network's inputs.
            var prediction = nn.PassForward(inputs);
            // Only the first output of the network is read.
            var predDataMatrix = prediction.First().Value;
            var doubles = predDataMatrix.Values;
            // The output must hold at least 15 values, or the indexing below throws.
            return TransformPredictionToProgram(doubles);
        }

        /// <summary>
        /// Each value is rounded to a whole count; e.g. bed slots of 0.6, 0.4, 0.2 and 0.0 round to
        /// 1, 0, 0 and 0, giving one bed.
        /// </summary>
        private static Dictionary<string, int> TransformPredictionToProgram(double[] doubles)
        {
            Dictionary<string, int> program = new Dictionary<string, int>
            {
                // Ply 0 is the circulation
                { "Circulation", doubles[CIRCULATION_INDEX].ToRoundedInt() },
                // Ply 1 is the living
                { "Living", doubles[LIVING_INDEX].ToRoundedInt() },
                // Ply [2..6) are the beds
                { "Bed", 0 }
            };
            // Four bed slots are rounded one by one and then summed, so four slots of 0.4 give 0
            // rather than 2.
            for (int i = BED_INDEX; i < BED_INDEX + 4; ++i)
                program["Bed"] += doubles[i].ToRoundedInt();

            // Ply [6..10) are the baths
            program.Add("Bath", 0);
            // Same four-slot sum for baths, at indices 6 to 9.
            for (int i = 6; i < 10; ++i)
                program["Bath"] += doubles[i].ToRoundedInt();

            // Ply 10 is the toilet
            program["WC"] = doubles[10].ToRoundedInt();

            // Ply 11 is the storage
            program["Storage"] = doubles[11].ToRoundedInt();
            
            // Ply 12 is the kitchen
            program["Kitchen"] = doubles[12].ToRoundedInt();
            
            // Ply 13 is the walk-in closet
            program["WalkInCloset"] = doubles[13].ToRoundedInt();

            // Ply 14 is the fusebox
            program["FuseBox"] = doubles[14].ToRoundedInt();
            
            // Shaft is never set here, so callers get no shaft count from the prediction.
            return program;
        }
    }
}
