/*
 * Runs several plan-generation requests at the same time against a remote generator. Each response
 * becomes a Plan that is filtered for failure, similarity to existing plans and the user's minimum
 * room settings, and every outcome is reported into observable collections on the captured
 * synchronization context. RunMultiple makes deep copies of the input, registers the current
 * Plans, and starts one unawaited GeneratePlans per copy. Each task posts its request, then parses
 * under a two-slot semaphore into an Action that is applied on the captured context. A
 * lock-guarded list of plan and completion-source pairs lets concurrent tasks wait for a similar
 * plan still being completed before judging their own as duplicate.
 */
using Geometry;
using Planning.Generate.Input;
using Planning.Generate.Output;
using System.Net;
using System.Runtime.ConstrainedExecution;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using Utils;
using Dorvomex;
using Dorvomex.Entities;
using Dorvomex.PlanLibrary;
using Dorvomex.Settings;

namespace Planning.Generate
{
    public class Generate
    {
        /// <summary>
        /// Limits only the parsing and plan-building stage to two tasks at once; the HTTP posts
        /// themselves are not throttled by it.
        /// </summary>
        private const int MaxConcurrentRequests = 2;

        private readonly Input.Input input;
        private readonly ObservableCollection<Plan> plans;
        /// <summary>
        /// Each finished request ends in an action that appends one value here: true only when its
        /// plan was added to Plans.
        /// </summary>
        private readonly ObservableCollection<bool> results;

        public Input.Input Input => input;
        public ObservableCollection<Plan> Plans => plans;
        /// <summary>
        /// Holds parsed, non-duplicate plans, including those rejected by the settings check; it is
        /// cleared at the start of each RunMultiple.
        /// </summary>
        public List<Plan> GeneratedUniquePlans { get; } = new List<Plan>();
        public ObservableCollection<bool> Results => results;

        private readonly HttpClient httpClient = new HttpClient();
        /// <summary>
        /// Captured at construction, so results are marshalled back to whichever context created
        /// this object, if any.
        /// </summary>
        private readonly SynchronizationContext? syncContext;

        private readonly SemaphoreSlim generationSemaphore = new SemaphoreSlim(MaxConcurrentRequests, MaxConcurrentRequests);
        private readonly object processingSync = new object();
        /// <summary>
        /// Registry of known plans: existing or accepted ones carry a task completed with true,
        /// plans still being completed carry a pending task that ends true on success or false
        /// after removal on failure.
        /// </summary>
        private readonly List<Tuple<Plan, TaskCompletionSource<bool>>> processingPlans = new List<Tuple<Plan, TaskCompletionSource<bool>>>();

        public Generate(Input.Input input, ObservableCollection<Plan> plans, ObservableCollection<bool> results)
        {
            this.input = input;
            this.plans = plans;
            this.results = results;
            this.syncContext = SynchronizationContext.Current;

            // A post that exceeds 30 seconds throws and is counted as a failed result.
            this.httpClient.Timeout = TimeSpan.FromSeconds(30.0);
        }

        public void RunMultiple(int amount)
        {
            Input.Input[] inputs = GetInputs(amount);

            // Clear plans generated before.
            GeneratedUniquePlans.Clear();
            // Must run before any request starts, so every plan already in Plans counts as a
            // finished entry for the duplicate checks.
            PlanningStarting();

            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            // NOTE: this loop does not block the UI thread
            for (int i = 0; i < inputs.Length; ++i)
            {
                // The tasks are not awaited; RunMultiple returns once all requests are started and
                // results arrive later. The same copy serves as both the parse input and the
                // request body.
                _ = GeneratePlans(inputs[i], inputs[i]);
            }
        }

        private async Task GeneratePlans(Input.Input input, Input.Input request)
        {
            Action action;
            try
            {
                // Serializing JSON Document and URI for HTTPClient
                var payload = IO.Serialize(new Total(request), true);
                using (var jsonContent = new StringContent(payload, System.Text.Encoding.UTF8, "application/json"))
                // Response from HTTPClient from API Gateway
                using (var response = await httpClient.PostAsync(Settings.GeneratorAddress, jsonContent).ConfigureAwait(false))
                {
                    // Read response content
                    var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                    // The wait happens only after the response body is read, so slow network calls
                    // do not hold one of the two slots.
                    await generationSemaphore.WaitAsync().ConfigureAwait(false);
                    try
                    {
                        action = await CreateGenerateAction(input, jsonString).ConfigureAwait(false);
                    }
                    finally
                    {
                        _ = generationSemaphore.Release();
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, including timeouts, HTTP errors and a failure rethrown from
                // CompletePlan, becomes a single false result.
                action = CreateFailureAction();
            }
            // Sits outside the try, so an exception raised by the action itself is not turned into
            // a failure result.
            await AddResultToUiAsync(action).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns (true, null) when a similar plan is accepted, (false, null) when none exists and
        /// createNew is false, and (false, tcs) after registering the plan, in which case the
        /// caller must later complete tcs.
        /// </summary>
        private async Task<Tuple<bool, TaskCompletionSource<bool>?>> CheckIfPlanOfEqualityExists(Plan plan, bool createNew)
        {
            while (true)
            {
                Task<bool>? waitTask;
                lock (processingSync)
                {
                    var item = processingPlans.FirstOrDefault(x => Similar(x.Item1, plan));
                    if (item == null)
                    {
                        if (!createNew)
                        {
                            return Tuple.Create(false, (TaskCompletionSource<bool>?)null);
                        }
                        var tcs = CreateCompTcs();
                        processingPlans.Add(Tuple.Create(plan, tcs));
                        return Tuple.Create(false, (TaskCompletionSource<bool>?)tcs);
                    }
                    waitTask = item.Item2.Task;
                }
                // Awaited outside the lock so the owning task can take it in ProcessingCompleted.
                // A false result means that entry was removed, so the loop searches again.
                if (await waitTask.ConfigureAwait(false))
                {
                    return Tuple.Create(true, (TaskCompletionSource<bool>?)null);
                }
            }

        }

        private void PlanningStarting()
        {
            lock (processingSync)
            {
                processingPlans.Clear();
                foreach (var plan in Plans)
                {
                    var tcs = CreateCompTcs();
                    // Completed with true at once, so any similar generated plan is immediately
                    // judged a duplicate.
                    tcs.SetResult(true);
                    processingPlans.Add(Tuple.Create(plan, tcs));
                }
            }
        }

        private void ProcessingCompleted(Plan plan, TaskCompletionSource<bool> back)
        {
            lock (processingSync)
            {
                // Removal happens before signalling false so that looping waiters do not find the
                // same failed entry again.
                _ = processingPlans.RemoveAll(x => x.Item1 == plan && x.Item2 == back);
            }
            back.SetResult(false);
        }

        /// <summary>
        /// Compares room counts, then the sorted per-room values of boundary area plus a function
        /// index, with a tolerance of 0.00001, so room order does not matter.
        /// </summary>
        private static bool Similar(Plan x, Plan y)
        {
            if (x.Rooms.Length != y.Rooms.Length)
            {
                return false;
            }

            // We should probably sort them by function, but it should be good since we care only
            // for weird side cases.
            var areasX = x.Rooms.Select(x => x.Boundary.Area() + Dorvomex.Utils.RoomFunctions.KnownIndexes[x.RoomFunction]).OrderBy(x => x).ToList();
            var areasY = y.Rooms.Select(x => x.Boundary.Area() + Dorvomex.Utils.RoomFunctions.KnownIndexes[x.RoomFunction]).OrderBy(x => x).ToList();
            return Utils.Similarity.Same(areasX, areasY, Utils.Common.EqualDoubles, 0.00001);
        }

        /// <summary>
        /// RunContinuationsAsynchronously keeps waiting tasks from resuming inline on the thread
        /// that calls SetResult.
        /// </summary>
        private static TaskCompletionSource<bool> CreateCompTcs() =>
            new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        private Action CreateFailureAction() =>
            () => Results.Add(false);

        private Task AddResultToUiAsync(Action action)
        {
            // With no captured context, or when already on it, the action runs inline and nothing
            // is posted.
            if (syncContext == null || syncContext == SynchronizationContext.Current)
            {
                action();
                return Task.CompletedTask;
            }

            // This task completes only after the posted action has run, so GeneratePlans truly
            // awaits the UI update and sees any exception it throws.
            var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            syncContext.Post(_ =>
            {
                try
                {
                    action();
                    tcs.SetResult(true);
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                }
            }, state: null);
            return tcs.Task;
        }

        private async Task<Action> CreateGenerateAction(Input.Input input, string jsonString)
        {
            bool deserialized;
            // A null result, a failed deserialization or an unsuccessful response each produce a
            // failure.
            var res = IO.SafeDeserialize<Output.Output>(jsonString, firstTime: true, out deserialized);

            if (res == null || !deserialized || !res.Succeeded)
            {
                return CreateFailureAction();
            }

            var lines = GetRoomLines(input.Geometry.Boundary, res.Rooms);
            // The entrance is snapped onto the boundary before it is converted to an integer point
            // for the parser.
            res.Entrance.SnapTo(input.Geometry.Boundary);

            var parser = new ParseInput(
                input.Geometry.Boundary,
                lines,
                input.Geometry.Facades,
                res.Entrance.ToIntPoint()
            );

            var flattenedRooms = res.GetFlatRooms();
            var orgPlan = parser.MakePlanGeometry(false, flattenedRooms.Item1, flattenedRooms.Item2);
            if (!orgPlan.Meta.ParsedInputToRoomsCorrectly)
            {
                return CreateFailureAction();
            }

            // NOTE: check if user already input this one
            var duplicate = await CheckIfPlanOfEqualityExists(orgPlan, createNew: false).ConfigureAwait(false);
            if (duplicate.Item1)
            {
                return CreateFailureAction();
            }

            if (!ValidatePlanAgainstSettings(orgPlan))
            {
                // A plan that breaks the settings is recorded as generated but not added to Plans,
                // and its result is false.
                return () =>
                {
                    GeneratedUniquePlans.Add(orgPlan);
                    Results.Add(false);
                };
            }

            // Another task may register a similar plan between the two checks; in that case this
            // call waits and can still report a duplicate.
            var registration = await CheckIfPlanOfEqualityExists(orgPlan, createNew: true).ConfigureAwait(false);
            if (registration.Item1)
            {
                return CreateFailureAction();
            }

            try
            {
                ParseInput.CompletePlan(orgPlan, false);

                // Signals true to any waiting task, so their similar plans are rejected as
                // duplicates.
                registration.Item2!.SetResult(true);
            }
            catch
            {
                // Removes the entry and releases waiters with false before rethrowing, which
                // GeneratePlans turns into a false result.
                ProcessingCompleted(orgPlan, registration.Item2!);
                throw;
            }

            return () =>
            {
                GeneratedUniquePlans.Add(orgPlan);
                Plans.Add(orgPlan);
                Results.Add(true);
            };
        }

        private Input.Input[] GetInputs(int amount)
        {
            var inputs = new Input.Input[amount];
            for (var i = 0; i < inputs.Length; ++i)
            {
                // Copies get TryIndex 0 to amount-1; for example, amount 3 gives 0, 1 and 2, and
                // amount 0 starts nothing.
                inputs[i] = Input.DeepCopy();
                // This is really important to make sure that a single generator request never repeats.
                inputs[i].Settings.TryIndex = i;
            }
            return inputs;
        }

        /// <summary>
        /// Checks five room functions in a fixed order and stops at the first one that fails.
        /// </summary>
        public static bool ValidatePlanAgainstSettings(Plan plan)
        {
            var settings = CustomSettingsPresenter.CustomSettings;

            if (!ValidateFunction(plan, "Living", settings.MinimalAreaLivingRoom, settings.MinimalDimensionLivingRoom))
            {
                return false;
            }

            if (!ValidateFunction(plan, "Bed", settings.MinimalAreaBedroom, settings.MinimalDimensionBedroom))
            {
                return false;
            }

            if (!ValidateFunction(plan, "Bath", settings.MinimalAreaBathroom, settings.MinimalDimensionBathroom))
            {
                return false;
            }

            if (!ValidateFunction(plan, "WC", settings.MinimalAreaWC, settings.MinimalDimensionWC))
            {
                return false;
            }

            if (!ValidateFunction(plan, "Storage", settings.MinimalAreaStorage, settings.MinimalDimensionStorage))
            {
                return false;
            }

            return true;
        }

        private static bool ValidateFunction(Plan plan, string function, double desiredArea, double desiredDim)
        {
            // A function is skipped when both thresholds are zero or negative; otherwise every
            // room of that function must pass, and a non-positive threshold is met by any room.
            if (desiredArea > 0 || desiredDim > 0)
            {
                foreach (var room in plan.GetInternalRoomPolygonsByFunction(function))
                {
                    if (!ValidateSingleRoom(room, desiredArea, desiredDim))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private static bool ValidateSingleRoom(PFPolygon room, double minArea, double minDim)
        {
            // Area is divided by 1,000,000 and dimension by 1000. For example, a 3000 by 4000 room
            // gives area 12.0, and a largest empty rectangle with MinSize 3000 gives dimension
            // 3.0.
            var area = room.Area() / 1000_000.0;
            var dim = room.LargestEmptyRectangle(false, new List<PFPolygon>()).MinSize() / 1000.0;
            return area >= minArea && dim >= minDim;
        }

        /// <summary>
        /// Breaks every room polygon into segments, drops zero-length ones, removes duplicates such
        /// as shared walls, and keeps only segments fully contained in the boundary.
        /// </summary>
        private static IEnumerable<PFPolyline> GetRoomLines(PFPolygon boundary, Dictionary<string, PFPolygon[]> roomsById)
        {
            var explodedLines = Common.GetFlattenedValues(roomsById).SelectMany(x => x.ExplodeToLines()).ToList();
            var distinctLines = explodedLines.Where(x => x.Length() > 0.0).ToList();

            var cleanedLines = Geo.RemoveDuplicates(distinctLines);

            var included = boundary.FilterOnFullContainment(cleanedLines);
            return included.Select(x => x.ToPolyline());
        }
    }
}
