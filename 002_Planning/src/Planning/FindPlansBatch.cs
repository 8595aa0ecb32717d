/*
 * Runs floor-plan searches for a batch of inputs, searching once per cluster of matching
 * geometries and deriving the other members by transformation. ClusterInput passes the usable
 * inputs to ClusterInputs.Run, which returns a DAG whose root nodes are leaders.
 * ComputeInitialIndexes runs a full FindPlans search for each leader. Compute then copies each
 * leader's library floorplans to every member reached by an outgoing edge, applying that edge's
 * mirror, rotation and translation. The returned array is indexed by position in inputs.
 */
namespace Planning
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Utils;
    using Geometry;
    using Utils.Graph;
    using Dorvomex.PlanLibrary;
    using Dorvomex.PlanLibrary.Meta;
    using Dorvomex.Entities;
    using Dorvomex.Library;
    using Dorvomex.Settings;
    using Planning.Filters;
    using Planning.Cluster;
    using ClipperLib;
    using Geometry.Float;

    public class FindPlansBatch
    {
        /// <summary>
        /// Each entry holds the geometry with a usable flag and a string, a float copy of the
        /// geometry, two integer filter arguments, a country, the minimal fit score and a string;
        /// entries may be null.
        /// </summary>
        private readonly List<Tuple<Tuple<InputGeometry, Tuple<bool, string>>, InputGeometryFloat, int, int, Country, double, string>> inputs;

        private readonly Planlibrary library;

        private readonly double downScaling;

        private readonly double upScaling;

        private readonly int amountPlans;

        private readonly bool filterOnInHouse;

        public FindPlansBatch(List<Tuple<Tuple<InputGeometry, Tuple<bool, string>>, InputGeometryFloat, int, int, Country, double, string>> inputs, Planlibrary library, double downScaling, double upScaling, int amountPlans, bool filterOnInHouse)
        {
            this.inputs = inputs;
            this.library = library;
            this.downScaling = downScaling;
            this.upScaling = upScaling;
            this.amountPlans = amountPlans;
            this.filterOnInHouse = filterOnInHouse;
        }

        public Result[] Compute()
        {
            // An empty batch returns an empty array before any clustering is done.
            if (this.inputs.None())
            {
                return new Result[0];
            }

            var dag = this.ClusterInput();
            // Leaders are nodes with no incoming edge; Item2 of each node is its position in
            // inputs, so initialIndexes holds input indexes, not node indexes.
            var initialIndexes = dag.Nodes.SelectByIndexes(dag.NodesWithoutIncomingEdges()).Select(x => x.Item2).ToArray();
            var results = this.ComputeInitialIndexes(initialIndexes);
            // Inputs that are null or whose flag is false never enter the DAG, so their slots stay
            // null in the returned array.
            var newResults = new Result[this.inputs.Count];

            for (var index = 0; index < initialIndexes.Length; index++)
            {
                var initial = initialIndexes[index];
                newResults[initial] = results[index].Item1;
            }

            // i walks results in step with initialIndexes, since results[i] belongs to
            // initialIndexes[i].
            var i = 0;
            foreach (var idx in initialIndexes)
            {
                var result = results[i];
                // Edges refer to positions in dag.Nodes, which differ from input indexes once an
                // entry has been skipped.
                var leaderNode = dag.Nodes.FindIndex(x => x.Item2 == idx);
                var edges = dag.GetOutgoingEdges(leaderNode);
                foreach (var edge in edges)
                {
                    var member = dag.Nodes[edge.To];
                    // Members reuse the leader's library floorplans rather than running their own
                    // search.
                    var memberResult = this.RescaleAndRotate(result, edge.Data);
                    newResults[member.Item2] = memberResult;
                }

                i++;
            }

            return newResults;
        }

        private Tuple<Result, List<LibraryFloorplan>, double>[] ComputeInitialIndexes(int[] initialIndexes)
        {
            Tuple<Result, List<LibraryFloorplan>, double>[] results;
            // Leaders run in parallel only when every non-null input shares the same Item3 and the
            // same Item4; otherwise they run one after another in order.
            if (this.HaveSameBedsAndBaths(this.inputs))
            {
                results = initialIndexes.AsParallel().Select(this.ComputeFirstUnclusteredInput).ToArray();
            }
            else
            {
                results = initialIndexes.Select(this.ComputeFirstUnclusteredInput).ToArray();
            }

            return results;
        }

        private bool HaveSameBedsAndBaths(List<Tuple<Tuple<InputGeometry, Tuple<bool, string>>, InputGeometryFloat, int, int, Country, double, string>> inputs)
        {
            if (inputs.Where(x => x != null).Select(x => x.Item3).AllSame() && inputs.Where(x => x != null).Select(x => x.Item4).AllSame())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each library floorplan is deep-copied first, so mirroring does not alter the leader's
        /// floorplans that every member of the cluster shares. Rotation about the origin happens
        /// before translation, so the translation itself is not rotated, and its coordinates are
        /// truncated to whole units by the long cast.
        /// </summary>
        private Result RescaleAndRotate(Tuple<Result, List<LibraryFloorplan>, double> result, TransformFloat transform)
        {
            var rescaledPlans = new List<Plan>();
            for (int i = 0; i < result.Item2.Count; i++)
            {
                var libraryFloorplan = result.Item2[i].DeepCopy();
                if (transform.Reflection)
                {
                    libraryFloorplan.MirrorYz();
                }
                var plan = FindPlans.ToPlan(libraryFloorplan);
                plan.MakeDrawing();
                plan.Rotate(Geo.origin, transform.Rotation);
                plan.Translate(new IntPoint((long)transform.Translation.X, (long)transform.Translation.Y));
                rescaledPlans.Add(plan);
            }

            // A member result is always labelled Successful and carries none of the leader's
            // score, even when the leader's floorplan list is empty.
            return new Result(rescaledPlans, "Successful");
        }

        private Tuple<Result, List<LibraryFloorplan>, double> ComputeFirstUnclusteredInput(Tuple<Tuple<InputGeometry, Tuple<bool, string>>, InputGeometryFloat, int, int, Country, double, string> input)
        {
            // The fit filters and the private-library flag live in the shared static
            // CustomSettings, so they are reset and set again before each search.
            CustomSettingsPresenter.CustomSettings.ResetFitFilters();
            CustomSettingsPresenter.CustomSettings.FilterOnPrivateLibrary = this.filterOnInHouse;

            var filter = new PlanFilter(input.Item3, input.Item4, input.Item5, this.downScaling, this.upScaling, this.amountPlans);
            // Boundary, entrance and facade geometry come from the integer InputGeometry, while
            // the boundary of the float copy is passed as the last argument; facades are rewrapped
            // as PFPolyline from their points.
            var findPlans = new FindPlans(input.Item1.Item1.GetBoundary(), input.Item1.Item1.GetEntrancePoints(), input.Item1.Item1.GetEntranceLines(), input.Item1.Item1.GetFacades().Select(x => new PFPolyline(x.Points)), this.library, filter, input.Item2.Boundary);
            // Item6 of the input tuple is the minimal fit score a plan must reach to be kept.
            return findPlans.ComputeWithRotation(input.Item6);
        }

        private DAG<Tuple<InputGeometryFloat, int, int, int>, EnrichedEdge<TransformFloat>> ClusterInput()
        {
            // Each entry is paired with its original index before filtering, so node Item2 stays
            // an input index; only non-null entries whose nested flag is true are kept.
            return ClusterInputs.Run(this.inputs.Select((x, i) => Tuple.Create(x, i)).Where(y => y.Item1 != null && y.Item1.Item1.Item2.Item1).Select(z => Tuple.Create(z.Item1.Item2, z.Item2, z.Item1.Item3, z.Item1.Item4)).ToList());
        }

        /// <summary>
        /// Lets ComputeInitialIndexes map the leader indexes with a method group.
        /// </summary>
        private Tuple<Result, List<LibraryFloorplan>, double> ComputeFirstUnclusteredInput(int i)
        {
            return this.ComputeFirstUnclusteredInput(this.inputs[i]);
        }
    }
}
