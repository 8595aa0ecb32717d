/*
 * Searches a floorplan library for plans that fit the input boundary and builds Plan objects from
 * the best fits. GetFeasibleIndexes narrows the library to plan indexes with allowed orientation
 * codes. CreateCandidates places each plan against the input's bounding box corners, FitCandidates
 * tries scale options, PlaceFloorplans transforms a copy of each kept library floorplan the same
 * way, and CreatePlans parses those floorplans into scored plans. Both entry points first validate
 * the aligned boundary and return an empty result with the validator's message when it fails.
 * Filters and scores read Input's aligned geometry and layout and the shared
 * CustomSettingsPresenter.CustomSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Planning;
using Geometry;
using Dorvomex;
using Dorvomex.PlanLibrary;
using Meta = Dorvomex.PlanLibrary.Meta;
using Planning.Filters;
using ClipperLib;
using Dorvomex.Settings;
using Dorvomex.Entities;
using Utils;
using Dorvomex.Library;

namespace Planning
{
    public class FindPlans
    {
        /// <summary>
        /// The plan library used by every step. Floorplans is addressed by the ushort plan indexes
        /// that GetFeasibleIndexes yields, and Indexer supplies the bucketed lookups for area,
        /// dimensions, beds, baths, countries and facade patterns. Only deep copies of its
        /// floorplans are transformed here.
        /// </summary>
        private readonly Planlibrary library;
        #region Properties

        private Input input;
        /// <summary>
        /// Holds the filter, boundary, entrances, facades and rotation built by SetInput. The
        /// search and scoring methods read its aligned geometry and layout, so replacing it between
        /// calls changes what is matched.
        /// </summary>
        public Input Input
        {
            get { return input; }
            set { input = value; }
        }

        #endregion

        /// <summary>
        /// Uses the caller's library and filter as given.
        /// </summary>
        public FindPlans(PFPolygon inputBoundary, IEnumerable<PFPoint> entrancePoints, IEnumerable<PFLine> entranceLines, IEnumerable<PFPolyline> facades, Planlibrary library, PlanFilter filter, Geometry.Float.Polygon2D boundary)
        {
            SetInput(inputBoundary, entrancePoints, entranceLines, facades, filter, boundary);
            this.library = library;
        }

        /// <summary>
        /// Builds Input with a new default PlanFilter and loads the library through
        /// Create.LoadPlanLibrary. The spatial filter domains read by GetFeasibleIndexes then come
        /// from that default filter.
        /// </summary>
        public FindPlans(PFPolygon inputBoundary, IEnumerable<PFPoint> entrancePoints, IEnumerable<PFLine> entranceLines, IEnumerable<PFPolyline> facades, string pluginDirectory, Geometry.Float.Polygon2D boundary)
        {
            PlanFilter filter = new PlanFilter();
            SetInput(inputBoundary, entrancePoints, entranceLines, facades, filter, boundary);
            library = Create.LoadPlanLibrary(pluginDirectory, true);
        }

        private void SetInput(PFPolygon inputBoundary, IEnumerable<PFPoint> entrancePoints, IEnumerable<PFLine> entranceLines, IEnumerable<PFPoly> facades, PlanFilter filter, Geometry.Float.Polygon2D boundary)
        {
            Input = new Input(filter, inputBoundary, entrancePoints, entranceLines, facades, boundary);
        }

        /// <summary>
        /// Returns plans in the aligned frame, without MakeDrawing and without rotating back.
        /// Because CreatePlans runs with its 0.0 default, candidates whose combined score is
        /// negative are dropped.
        /// </summary>
        public Result Compute()
        {
            return ComputePlans();
        }

        /// <summary>
        /// Builds plans one candidate at a time, so each kept plan can be paired with its
        /// floorplan. Plans scoring below minimalAreaIntersectionPct are dropped, and the rest are
        /// drawn and rotated back by the input rotation. The third tuple item is the angle applied,
        /// or 0.0 when validation fails.
        /// </summary>
        internal Tuple<Result, List<LibraryFloorplan>, double> ComputeWithRotation(double minimalAreaIntersectionPct)
        {
            Tuple<bool, string> inputFulfilled = BoundaryValidator.ValidateBoundary(Input.GetAlignedGeometry().GetBoundary());
            if (!inputFulfilled.Item1)
            {
                Result output = new Result(new List<Plan>(0), inputFulfilled.Item2);
                return Tuple.Create(output, new List<LibraryFloorplan>(0), 0.0);
            }

            List<PlanCandidate> plan_instances = FindCandidates();
            // Floorplans are deep-copied before plans are built, so the returned list is not
            // changed by MakeDrawing or by the rotation below. Only the floorplans of the plans
            // kept are returned, in the same order as the plans.
            var kept = plan_instances.Select(p => (Floorplan: p.GetFloorplan().DeepCopy(), Plan: CreatePlans(new[] { p }, minimalAreaIntersectionPct).FirstOrDefault()))
                .Where(k => k.Plan != null).ToList();
            List<LibraryFloorplan> floorplans = kept.Select(k => k.Floorplan).ToList();
            List<Plan> plans = kept.Select(k => k.Plan).ToList();
            plans.ForEach(p => p.MakeDrawing());
            for(int p = 0; p < plans.Count; p++)
            {
                plans[p].Rotate(Geo.origin, -Input.Rotation);
            }

            Result result = new Result(plans, "Successful");
            // The returned angle is the same value passed to Rotate; the returned floorplans were
            // not rotated by the loop above.
            return Tuple.Create(result, floorplans, -Input.Rotation);
        }
        /// <summary>
        /// CreatePlans is lazy, so ToList is what runs ToPlan and the scoring for each candidate.
        /// </summary>
        private Result ComputePlans()
        {
            Tuple<bool, string> inputFulfilled = BoundaryValidator.ValidateBoundary(Input.GetAlignedGeometry().GetBoundary());
            if (!inputFulfilled.Item1)
            {
                return new Result(new List<Plan>(0), inputFulfilled.Item2);
            }
            
            List<PlanCandidate> plan_instances = FindCandidates();
            return new Result(CreatePlans(plan_instances).ToList(), "Successful");
        }

        /// <summary>
        /// The steps run in a fixed order. Candidates are ordered by fit before grouping, and
        /// GroupBy keeps source order within and between groups, so Take(1) keeps each group's best
        /// candidate. The pooled list therefore stays in descending fit order. That matters because
        /// FitCandidates only scores its first AmountPlansFit entries.
        /// </summary>
        private List<PlanCandidate> FindCandidates()
        {
            // Get indexes of feasible floorplans in given input
            DefaultDictionary<ushort, HashSet<ushort>> plan_indexes = GetFeasibleIndexes();
            List<PlanCandidate> plan_instances = CreateCandidates(plan_indexes);
            // Candidates are ranked by fit score, then only the best candidate per (floorplan index,
            // mirrored) key is kept. The floorplan index later indexes library.Floorplans, so at
            // most one candidate per floorplan and mirror state survives.
            List<PlanCandidate> filteredPooled = OrderByFit(plan_instances).GroupBy(i => (i.GetFloorplanIndex(), i.GetIsMirrored())).SelectMany(g => g.Take(1)).ToList();

            // When false, FitCandidates accepts every scale option without building and checking a
            // scaled library floorplan.
            bool filterOnDimensions = CustomSettingsPresenter.CustomSettings.FilterOnDimensions();
            FitCandidates(filteredPooled, filterOnDimensions);
            // A candidate is kept only if FitCandidates marked it compact: some scale option
            // scored above zero and passed the dimension check when that check is on.
            List<PlanCandidate> possiblePlans = filteredPooled.Where(p => p.GetIsCompact()).ToList();
            Common.Cap(possiblePlans, CustomSettingsPresenter.CustomSettings.AmountPlansFit);
            // Placement must follow fitting, because it reads each candidate's chosen scale
            // factors and corner index.
            PlaceFloorplans(possiblePlans);
            // The final order uses the fitted geometry plus a positional tie-break, so it can
            // differ from the fit order used above.
            return possiblePlans.OrderByDescending(CandidateRankScore).ToList();}   
        #region Create acceptable plans

        /// <summary>
        /// This is an iterator, so each candidate's floorplan is parsed and scored only when
        /// enumerated. A plan is yielded only if parsing put the input into rooms correctly and its
        /// score is at least minimalAreaIntersectionPct. A NaN score fails the negated comparison
        /// and is skipped too. The score comes from the candidate's fitted geometry, not from the
        /// parsed plan.
        /// </summary>
        private IEnumerable<Plan> CreatePlans(IEnumerable<PlanCandidate> candidates, double minimalAreaIntersectionPct = 0.0)
        {
            foreach (PlanCandidate candidate in candidates)
            {
                Plan plan = ToPlan(candidate.GetFloorplan());
                if (!plan.Meta.ParsedInputToRoomsCorrectly)
                    continue;

                plan.Meta.FitScore = CombinedScore(candidate.GetGeometry());
                if (!(plan.Meta.FitScore >= minimalAreaIntersectionPct))
                    continue;

                yield return plan;
            }
        }

        /// <summary>
        /// Parses the floorplan's boundary, internal walls, facades and entrance point, converted
        /// to an IntPoint, into a Plan. The method is static and reads no FindPlans state.
        /// </summary>
        internal static Plan ToPlan(LibraryFloorplan fp)
        {
            return new ParseInput(fp.Boundary, fp.InternalWalls.ToList(), fp.Facades, fp.Entrance.Point.ToIntPoint()).MakePlanFromLibraryPlan(fp, false, false);
        }

        /// <summary>
        /// Repeats on a deep copy of the library floorplan the steps CreateCandidates applied to
        /// its geometry, in the same order: mirror, rotate, then align the chosen bounding box
        /// corner. It then scales about that aligned corner, the same point FitCandidates scaled
        /// about, so the placed floorplan matches the scored geometry.
        /// </summary>
        private void PlaceFloorplans(IEnumerable<PlanCandidate> filteredPooled)
        {
            foreach (PlanCandidate candidate in filteredPooled)
            {
                LibraryFloorplan library_fp = library.Floorplans[candidate.GetFloorplanIndex()].DeepCopy();
                if (candidate.GetIsMirrored())
                {
                    library_fp.MirrorYz();
                }

                library_fp.Rotate(Geo.origin, candidate.GetRotationStep());
                library_fp.Translate(Geo.VectorTwoPoint(library_fp.Boundary.MakeBoundingBox().Corners()[candidate.GetCornerIndex()],
                    Input.GetAlignedGeometry().GetBoundary().MakeBoundingBox().Corners()[candidate.GetCornerIndex()]));
                library_fp.Scale(library_fp.Boundary.MakeBoundingBox().Corners()[candidate.GetCornerIndex()], candidate.GetScaleFactors(), 1);
                candidate.SetFloorplan(library_fp);
            }
        }

        /// <summary>
        /// Scores up to AmountPlansFit candidates from the front of the list, trying every scale
        /// option on a fresh clone of each candidate's source geometry. An option replaces the
        /// candidate's scale factors and geometry and marks it compact only if its score is
        /// strictly higher than the best so far, starting from zero, and it passes the dimension
        /// check. Ties keep the earlier option, so (1,1) wins over an equal stretch. A candidate
        /// whose options all score zero or less is left unchanged.
        /// </summary>
        private void FitCandidates(IList<PlanCandidate> candidates, bool filterOnDimensions)
        {
            for (int i = 0, successfulPlans = 0; i < CustomSettingsPresenter.CustomSettings.AmountPlansFit && i < candidates.Count && successfulPlans < CustomSettingsPresenter.CustomSettings.AmountPlansFit; i++)
            {
                PlanCandidate current_Instance = candidates[i];

                PFBoundingBox bb = new PFBoundingBox(current_Instance.sourceGeometry.GetPolygon());
                List<IntPoint> corners = bb.Corners().ToList();
                // The entrance point is appended after the four bounding box corners, so corner
                // index 4 scales about the entrance. Indexes 0 to 3 scale about a corner.
                corners.Add(current_Instance.sourceGeometry.GetPoint().ToIntPoint());
                
                // Example: corner index 2 scales about the third bounding box corner of the source
                // geometry, the same corner CreateCandidates aligned to the input.
                IntPoint corner = corners[current_Instance.GetCornerIndex()];
                List<Tuple<double, double>> scales = GetScaleOptions(bb);
                double max_val = 0.0;

                foreach (Tuple<double, double> scale in scales)
                {
                    FloorplanGeometry scaledGeometry = current_Instance.sourceGeometry.Clone();
                    scaledGeometry.Scale(corner, scale);
                    double curr_val = CombinedScore(scaledGeometry);
                    bool areMinimalDimensionsCorrect = !filterOnDimensions || MeetsMinimalDimensions(current_Instance.GetFloorplanIndex(), scale);

                    if (!(curr_val > max_val) || !(areMinimalDimensionsCorrect))
                        continue;
                    
                    max_val = curr_val;
                    current_Instance.SetScaleFactors(scale);
                    current_Instance.SetGeometry(scaledGeometry);
                    current_Instance.SetIsCompact(true);
                }

                // successfulPlans counts candidates that found a nonzero best score, and it is one
                // of the loop bounds.
                if (!Common.AlmostEqualsZero(max_val))
                    successfulPlans++;
            }
        }

        /// <summary>
        /// Scales a deep copy of the unmirrored, unrotated library floorplan about the origin by
        /// the given factors. RoomLayoutChecker then decides whether the resulting layout is valid.
        /// </summary>
        private bool MeetsMinimalDimensions(int floorplanIndex, Tuple<double, double> scale)
        {
            LibraryFloorplan fp = library.Floorplans[floorplanIndex].DeepCopy();
            fp.Scale(Geo.origin, scale, 1);
            RoomLayoutChecker checker = new RoomLayoutChecker(fp);

            return checker.IsLayoutValid();
        }

        /// <summary>
        /// Gives four options: unscaled, both axes at their limits, and each axis alone at its
        /// limit. Example: limits (1.2, 0.9) give (1,1), (1.2,0.9), (1,0.9) and (1.2,1), tried in
        /// that order.
        /// </summary>
        private List<Tuple<double, double>> GetScaleOptions(PFBoundingBox bb)
        {
            Tuple<double, double> limits = ScaleLimits(bb);
            return new List<Tuple<double, double>>()
            {
                Tuple.Create(1.0, 1.0), Tuple.Create(limits.Item1, limits.Item2), Tuple.Create(1.0, limits.Item2),
                Tuple.Create(limits.Item1, 1.0),
            };
        }

        /// <summary>
        /// Ranks by the combined score of each candidate's unscaled source geometry.
        /// OrderByDescending is stable, so equal scores keep the CreateCandidates order.
        /// </summary>
        private IOrderedEnumerable<PlanCandidate> OrderByFit(List<PlanCandidate> items)
        {
            return items.OrderByDescending(CandidateFitScore);
        }
        #endregion

        /// <summary>
        /// Builds one candidate per plan index, allowed code and outline index of the input layout.
        /// Each uses the library boundary and entrance point, plus the facades only when the input
        /// has facades. Example: two plans with eight codes each and an outline count of four give
        /// 64 candidates.
        /// </summary>
        private List<PlanCandidate> CreateCandidates(DefaultDictionary<ushort, HashSet<ushort>> indexes)
        {
            bool hasFacades = Input.GetAlignedGeometry().GetFacades().Any();

            List<PlanCandidate> candidates = new List<PlanCandidate>();
            foreach (ushort planIndex in indexes.Keys)
            {
                foreach (ushort code in indexes[planIndex])
                {
                    // Each feasible code packs orientation and mirroring: code / 2 is the rotation
                    // count passed to Rotate, and code % 2 is 1 when the plan is mirrored.
                    // Example: code 5 gives orientation 2, mirrored.
                    int facadeOrientation = code / 2;
                    int mirror = code % 2;

                    for (int i = 0; i < Input.GetLayout().GetOutline().Count; i++)
                    {
                        FloorplanGeometry currInput;
                        if (hasFacades)
                            currInput = new FloorplanGeometry(library.Floorplans[planIndex].Boundary,
                            library.Floorplans[planIndex].Entrance.Point, library.Floorplans[planIndex].Facades);
                        else
                            currInput = new FloorplanGeometry(library.Floorplans[planIndex].Boundary,
                            library.Floorplans[planIndex].Entrance.Point);

                        if (mirror == 1)
                            currInput.MirrorYz();

                        // Mirroring comes before rotation and alignment, matching PlaceFloorplans.
                        // The translation then moves bounding box corner i of the transformed plan
                        // onto corner i of the input boundary's bounding box.
                        currInput.Rotate(Geo.origin, facadeOrientation);
                        currInput.Translate(Geo.VectorTwoPoint(currInput.GetPolygon().MakeBoundingBox().Corners()[i], Input.GetAlignedGeometry().GetBoundary().MakeBoundingBox().Corners()[i]));
                        candidates.Add(new PlanCandidate(currInput, planIndex, i, mirror == 1, facadeOrientation));
                    }
                }
            }

            return candidates;
        }


        /// <summary>
        /// Maps each plan index to its allowed orientation codes, 0 to 7. External plans are
        /// filtered by beds, baths and country straight from their rooms and meta. The library is
        /// then filtered through Indexer buckets for area, beds, baths, country and dimensions.
        /// Codes are chosen from facade patterns when the input has facades, otherwise from which
        /// axis order fits the size domains.
        /// </summary>
        private DefaultDictionary<ushort, HashSet<ushort>> GetFeasibleIndexes()
        {
            DefaultDictionary<ushort, HashSet<ushort>> indexes = new DefaultDictionary<ushort, HashSet<ushort>>();
            bool[] wantedBeds = CustomSettingsPresenter.CustomSettings.AllowBeds();
            // wantedBeds[k] allows plans with exactly k beds, so index 0 means none;
            // wantedBaths[k] allows k + 1 baths. Each filter applies only when at least one of its
            // entries is true.
            bool useBeds = wantedBeds.Any(b => b);
            bool[] wantedBaths = CustomSettingsPresenter.CustomSettings.AllowBaths();
            bool useBaths = wantedBaths.Any(b => b);
            bool someCountry = CustomSettingsPresenter.CustomSettings.SelectedCountryNL ||
                              CustomSettingsPresenter.CustomSettings.SelectedCountryDE ||
                              CustomSettingsPresenter.CustomSettings.SelectedCountryUK ||
                              CustomSettingsPresenter.CustomSettings.SelectedCountryOther;

            HashSet<ushort> allOrientationCodes = new HashSet<ushort>() {0, 1, 2, 3, 4, 5, 6, 7};
            for (int i = 0; i < library.Floorplans.Length; i++)
            {
                if (!library.Floorplans[i].Meta.External)
                    continue;

                // Filter Beds
                LibraryFloorplan currFp = library.Floorplans[i];
                if (useBeds)
                {
                    int bedCount = currFp.Rooms.Count((r) => r.RoomFunction == "Bed");
                    // Example: a wantedBeds of length 4 rejects plans with 4 or more beds, and a
                    // 2-bed plan passes only if wantedBeds[2] is true.
                    if (bedCount >= wantedBeds.Length || !wantedBeds[bedCount])
                        continue;
                }

                if (useBaths)
                {
                    int bathCount = currFp.Rooms.Count((r) => r.RoomFunction == "Bath");
                    // Plans without a bath are rejected here. With wantedBaths = {false, true},
                    // only plans with exactly 2 baths pass.
                    if (bathCount < 1 || bathCount > wantedBaths.Length || !wantedBaths[bathCount-1])
                        continue;
                }

                if (someCountry)
                {
                    Meta.Country country = currFp.Meta.Country;

                    // A plan's country must be selected; countries other than NL, DE and UK count
                    // as Other.
                    if (country == Meta.Country.NL && !CustomSettingsPresenter.CustomSettings.SelectedCountryNL ||
                        country == Meta.Country.DE && !CustomSettingsPresenter.CustomSettings.SelectedCountryDE ||
                        country == Meta.Country.UK && !CustomSettingsPresenter.CustomSettings.SelectedCountryUK ||
                        (country != Meta.Country.NL && country != Meta.Country.DE && country != Meta.Country.UK &&
                         !CustomSettingsPresenter.CustomSettings.SelectedCountryOther))
                        continue;
                }

                // Every private plan that passes the filters gets all eight orientation codes. If
                // the private library filter is on, these are returned unchanged. Otherwise the
                // indexed filters below add the plans they pass, with the codes they allow, through
                // SafeAdd; a private plan keeps all eight.
                indexes.Add((ushort)i, allOrientationCodes);
            }

            // With the private library filter on, only the External plans gathered above are
            // returned and the indexed search is skipped.
            if (CustomSettingsPresenter.CustomSettings.FilterOnPrivateLibrary)
            {
                return indexes;
            }
            HashSet<ushort> validRange = new HashSet<ushort>();

            Domain areaDomain = Input.Filter.SpatialFilter.AreaDomain;
            // NearestValue turns the area domain bounds into bucket keys with step 1,000,000, and
            // each step between them is looked up; missing buckets are skipped. Example: bounds
            // that give 50,000,000 and 52,000,000 look up three keys.
            long lowerRange = areaDomain.Va.NearestValue(1000000);
            long upperRange = areaDomain.Vb.NearestValue(1000000);
            for (long i = lowerRange; i <= upperRange; i += 1000000)
            {
                uint bucketKey = (uint) i;
                if (!library.Indexer.Areas.ContainsKey(bucketKey))
                    continue;

                validRange.UnionWith(library.Indexer.Areas[bucketKey]);
            }

            if (useBeds)
            {
                HashSet<ushort> validBeds = new HashSet<ushort>();
                for (int i = 0; i < wantedBeds.Length; i++)
                {
                    if (wantedBeds[i])
                        validBeds.UnionWith(library.Indexer.Beds[(byte) i]);
                }
                // Each enabled filter narrows validRange by intersection, so a plan must be in an
                // allowed area bucket and pass every enabled filter.
                validRange.IntersectWith(validBeds);
            }

            if (useBaths)
            {
                HashSet<ushort> validBaths = new HashSet<ushort>();
                for (int i = 0; i < wantedBaths.Length; i++)
                {
                    if (wantedBaths[i])
                        validBaths.UnionWith(library.Indexer.Baths[(byte)(i + 1)]);
                }
                validRange.IntersectWith(validBaths);
            }

            if (CustomSettingsPresenter.CustomSettings.SelectedCountryOther || CustomSettingsPresenter.CustomSettings.SelectedCountryNL ||
                CustomSettingsPresenter.CustomSettings.SelectedCountryUK || CustomSettingsPresenter.CustomSettings.SelectedCountryDE)
            {
                HashSet<ushort> validCountries = new HashSet<ushort>();
                if (CustomSettingsPresenter.CustomSettings.SelectedCountryNL)
                    validCountries.UnionWith(library.Indexer.Countries[(byte)Meta.Country.NL]);

                if (CustomSettingsPresenter.CustomSettings.SelectedCountryDE)
                    validCountries.UnionWith(library.Indexer.Countries[(byte)Meta.Country.DE]);

                if (CustomSettingsPresenter.CustomSettings.SelectedCountryUK)
                    validCountries.UnionWith(library.Indexer.Countries[(byte)Meta.Country.UK]);

                if (CustomSettingsPresenter.CustomSettings.SelectedCountryOther)
                {
                    // Other means every plan index that is in none of the NL, DE or UK buckets.
                    HashSet<ushort> validAbroad = new HashSet<ushort>(Enumerable.Range(0, library.Floorplans.Length)
                        .Select((t) => (ushort) t));

                    validAbroad.ExceptWith(library.Indexer.Countries[(byte)Meta.Country.NL]);
                    validAbroad.ExceptWith(library.Indexer.Countries[(byte)Meta.Country.DE]);
                    validAbroad.ExceptWith(library.Indexer.Countries[(byte)Meta.Country.UK]);
                    validCountries.UnionWith(validAbroad);
                }

                validRange.IntersectWith(validCountries);
            }

            // validDimXRange holds plans whose X size fits the X domain and whose Y size fits the
            // Y domain. validDimYRange holds plans that fit with the axes swapped, which the
            // odd-orientation codes (2, 3, 6, 7) use below.
            HashSet<ushort> validDimXRange = GetDimensionMatches(Input.Filter.SpatialFilter.XSizeDomain,
                Input.Filter.SpatialFilter.YSizeDomain);
            HashSet<ushort> validDimYRange = GetDimensionMatches(Input.Filter.SpatialFilter.YSizeDomain, Input.Filter.SpatialFilter.XSizeDomain);

            Dictionary<ushort, bool[]> valid = new Dictionary<ushort, bool[]>();
            foreach(ushort planIndex in validRange)
            {
                // valid[plan][0] is set when the plan fits unswapped and valid[plan][1] when it
                // fits swapped. A plan in validRange that fits neither way keeps both false and
                // gets no codes.
                valid.Add(planIndex, new bool[2]);
                if (validDimXRange.Contains(planIndex))
                    valid[planIndex][0] = true;

                if (validDimYRange.Contains(planIndex))
                    valid[planIndex][1] = true;
            }

            if (Input.GetAlignedGeometry().GetFacades().Any())
            {
                // With facades, the input's facade pattern and its one-flip neighbours select
                // entries from FacadeOrientationTypes, each packing plan index * 8 + code.
                // Example: 43 gives plan 5 and code 3. Code 3 has orientation 1, so side (3 / 2) %
                // 2 = 1 needs the swapped-axis dimension match.
                ushort targetPattern = new FacadeOrientation(Input.GetAlignedGeometry().GetBoundary(), Input.GetAlignedGeometry().GetFacades()).FacadePattern;
                HashSet<ushort> closestPatterns = GetNeighbourPatterns(targetPattern);

                HashSet<ushort> validOrientations = new HashSet<ushort>();
                foreach (ushort patternCode in closestPatterns)
                {
                    validOrientations.UnionWith(library.Indexer.FacadeOrientationTypes[patternCode]);
                }

                foreach (ushort valOri in validOrientations)
                {
                    ushort planIndex = (ushort)(valOri / 8);
                    ushort patternIndex = (ushort)(valOri % 8);
                    int side = (patternIndex / 2) % 2;

                    if (valid.ContainsKey(planIndex))
                    {
                        if (valid[planIndex][side])
                        {
                            indexes[planIndex].SafeAdd(patternIndex);
                        }
                    }
                }
            }
            else
            {
                // Without facades, codes with orientation 0 or 2 (0, 1, 4, 5) need the unswapped
                // dimension match, and codes with orientation 1 or 3 (2, 3, 6, 7) need the swapped
                // one. Mirroring does not change which axes apply.
                HashSet<ushort> sameAxisCodes = new HashSet<ushort>() { 0, 1, 4, 5 };
                HashSet<ushort> swappedAxisCodes = new HashSet<ushort>() { 2, 3, 6, 7 };
                foreach (ushort i in valid.Keys)
                {
                    if (valid[i][0])
                    {
                        indexes[i].SafeAdd(sameAxisCodes);
                    }

                    if (valid[i][1])
                    {
                        indexes[i].SafeAdd(swappedAxisCodes);
                    }
                }
            }
            
            return indexes;
        }

        /// <summary>
        /// Returns the pattern plus every pattern made by flipping one position whose value differs
        /// from its Prev or Next neighbour. Positions inside a run of equal values are not flipped.
        /// A uniform pattern has no such position and is returned alone.
        /// </summary>
        private HashSet<ushort> GetNeighbourPatterns(ushort pattern)
        {
            HashSet<ushort> patterns = new HashSet<ushort>
            {
                pattern,
            };

            bool[] facades = pattern.ToBoolArray();
            if (facades.AllSame())
            {
                return patterns;
            }

            for (int i = 0; i < facades.Length; i++)
            {
                bool prev = facades.Prev(i);
                bool next = facades.Next(i);
                bool curr = facades[i];

                if (curr != prev || curr != next)
                {
                    bool[] copy = facades.DeepCopyArray();
                    copy[i] = !copy[i];
                    patterns.Add(copy.ToUShort());
                }
            }

            return patterns;
        }

        /// <summary>
        /// Intersects the X-dimension and Y-dimension bucket matches, so a plan must fit both
        /// domains. The caller swaps the domains to test the swapped-axis fit.
        /// </summary>
        private HashSet<ushort> GetDimensionMatches(Domain xDomain, Domain yDomain)
        {
            HashSet<ushort> matches = GetIndexesInDomain(xDomain, true);
            HashSet<ushort> yMatches = GetIndexesInDomain(yDomain, false);

            matches.IntersectWith(yMatches);

            return matches;
        }

        /// <summary>
        /// Uses the same bucket walk as the area filter but with step 1000, over XDims or YDims.
        /// Example: bounds that give 8000 and 10000 look up keys 8000, 9000 and 10000.
        /// </summary>
        private HashSet<ushort> GetIndexesInDomain(Domain domain, bool useXDims)
        {
            HashSet<ushort> usableIndexes = new HashSet<ushort>();

            long lowerRange = domain.Va.NearestValue(1000);
            long upperRange = domain.Vb.NearestValue(1000);
            for (long i = lowerRange; i <= upperRange; i += 1000)
            {
                uint bucketKey = (uint)i;
                if (useXDims)
                {
                    if (!library.Indexer.XDims.ContainsKey(bucketKey))
                        continue;

                    usableIndexes.UnionWith(library.Indexer.XDims[bucketKey]);
                }
                else
                {
                    if (!library.Indexer.YDims.ContainsKey(bucketKey))
                        continue;

                    usableIndexes.UnionWith(library.Indexer.YDims[bucketKey]);
                }
            }

            return usableIndexes;
        }

        #region Ranking Calculations

        /// <summary>
        /// Computes the stretch per axis that would make the candidate's bounding box as wide and
        /// as tall as the input layout's, passed through CapValue with the minimal and maximal
        /// scaling settings. The cast makes the division floating point. Example: a layout width of
        /// 12000 over a plan width of 10000 gives 1.2 before capping.
        /// </summary>
        private Tuple<double, double> ScaleLimits(PFBoundingBox bb)
        {
            double maxX = CapScale((double) Input.GetLayout().GetBoundingBox().DiffX() / bb.DiffX());
            double maxY = CapScale((double) Input.GetLayout().GetBoundingBox().DiffY() / bb.DiffY());

            return Tuple.Create(maxX, maxY);
        }

        private double CapScale(double optValue)
        {
            return optValue.CapValue(CustomSettingsPresenter.CustomSettings.MinimalScalingFit,
                CustomSettingsPresenter.CustomSettings.MaximalScalingFit);
        }

        /// <summary>
        /// Subtracts an entrance penalty of 0.05 * d^1.7 from Geo.JI of the input boundary and the
        /// candidate polygon, where d is EntranceDistance. Example: d = 1.001 costs about 0.05, and
        /// d = 3.005 about 0.32.
        /// </summary>
        private double AreaScore(FloorplanGeometry input)
        {
            double area = Geo.JI(Input.GetAlignedGeometry().GetBoundary(), input.GetPolygon());
            double entranceDistance = EntranceDistance(input);

            double score = area - 0.05 * Math.Pow(entranceDistance, 1.7);
            return score;
        }

        /// <summary>
        /// Past 3000, the distance adds only 0.001 per unit, so the penalty keeps rising but
        /// slowly. Example: 1000 gives (1000 + 1) / 1000 = 1.001, and 5000 gives (3000 + 5) / 1000
        /// = 3.005.
        /// </summary>
        private double EntranceDistance(FloorplanGeometry input)
        {
            // The smallest distance over all given entrance points and lines; 0 when none is given.
            double min = Common.MinIfAny(Input.GetAlignedGeometry().GetEntrancePoints().Select(p => p.Distance(input.GetPoint()))
                .Concat(Input.GetExtendedLines().Select(p => p.Distance(input.GetPoint()))), d => d);

            return (Math.Min(min, 3000.0) + min * 0.001) / 1000;
        }

        /// <summary>
        /// Adds X * 1e-19 + Y * 1e-20 of the candidate's entrance point, so equal combined scores
        /// can be ordered by position, with X weighing ten times more than Y.
        /// </summary>
        private double TieBreakScore(FloorplanGeometry input)
        {
            double score = CombinedScore(input);
            double tieBreak = input.GetPoint().X * 1e-19 + input.GetPoint().Y * 1e-20;
            return score + tieBreak;
        }

        /// <summary>
        /// Without input facades, the area score stands alone. Otherwise it is averaged with the
        /// facade score of the candidate's polygon and polylines. Example: 0.8 and 0.6 give 0.7.
        /// </summary>
        private double CombinedScore(FloorplanGeometry input)
        {
            double areaScore = AreaScore(input);
            if (!Input.GetAlignedGeometry().GetFacades().Any())
                return areaScore;

            FacadeOrientation target = new FacadeOrientation(input.GetPolygon(), input.GetPolylines());
            double facadeScore = FacadeScore(target);
            
            return (areaScore + facadeScore) / 2;
        }

        /// <summary>
        /// Returns the mean of the four side scores; each is divided by 4 before summing.
        /// </summary>
        private double FacadeScore(FacadeOrientation target)
        {
            double average = 0.0;
            for (int i = 0; i < 4; i++)
            {
                double currIntersect = FacadeSideScore(target, i);
                currIntersect /= 4.0;
                average += currIntersect;
            }

            return average;
        }

        /// <summary>
        /// Measures how much the open and closed facade domains of the input layout and the
        /// candidate overlap on one side. The result is a fraction of the layout bounding box width
        /// for sides 0 and 2, or of its height for sides 1 and 3. Example: width 10000 with 4000 of
        /// open overlap and 5000 of closed overlap gives 0.9.
        /// </summary>
        private double FacadeSideScore(FacadeOrientation target, int side)
        {
            long axisLength = side % 2 == 0
                ? Input.GetLayout().GetBoundingBox().DiffX()
                : Input.GetLayout().GetBoundingBox().DiffY();

            IEnumerable<Domain> facadeOpenIntersection =
                MultiDomain.IntersectDomains(Input.GetLayout().GetOrientation().OpenDomains[side], target.OpenDomains[side]);
            IEnumerable<Domain> facadeCloseIntersection =
                MultiDomain.IntersectDomains(Input.GetLayout().GetOrientation().ClosedDomains[side], target.ClosedDomains[side]);

            double totalIntersect = (double)(facadeOpenIntersection.Sum(p => p.Range()) +
                                     facadeCloseIntersection.Sum(p => p.Range())) / axisLength;

            return totalIntersect;
        }

        /// <summary>
        /// Sets the final order, using the fitted geometry.
        /// </summary>
        private double CandidateRankScore(PlanCandidate pa)
        {
            return TieBreakScore(pa.GetGeometry());
        }

        /// <summary>
        /// Sets the first ranking, using the unscaled source geometry, before FitCandidates changes
        /// the candidate's geometry.
        /// </summary>
        private double CandidateFitScore(PlanCandidate pa)
        {
            return CombinedScore(pa.sourceGeometry);
        }

        #endregion
    }
}
