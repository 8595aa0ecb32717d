/*
 * Runs Planning.Generate.Generate against a GeneratorServer started on a free loopback port and
 * checks what RunMultiple reports. Each run adds one bool per try to the results collection, and
 * the test spins until enough have arrived. Kept plans go into the plans collection, while
 * duplicates and outlines the generator refuses add false and no plan. SerialContext is the
 * current synchronization context only while Generate is constructed; the thread's previous
 * context is put back afterwards.
 */
using System.Collections.ObjectModel;
using System.Net;
using System.Net.Sockets;
using ClipperLib;
using Geometry;
using GeneratorService;
using GenInput = Planning.Generate.Input;

namespace Tests
{
    public class GenerateTests
    {
        /// <summary>
        /// Runs posted results one at a time on the thread pool, as a UI context would.
        /// </summary>
        private sealed class SerialContext : SynchronizationContext
        {
            /// <summary>
            /// Each callback is queued on the pool separately; taking this lock makes them run one
            /// at a time, though not necessarily in the order they were posted.
            /// </summary>
            private readonly object gate = new object();

            public override void Post(SendOrPostCallback d, object state) =>
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    lock (gate)
                    {
                        d(state);
                    }
                });
        }

        /// <summary>
        /// A request with a facade along x = 0 from 0 to 8000 and the entrance point 300 below the
        /// bottom edge; the program and settings values are passed as they stand.
        /// </summary>
        private static GenInput.Input MakeInput(params IntPoint[] outline)
        {
            var geometry = new GenInput.Geometry(
                new PFPolygon(outline),
                new List<PFPolyline> { new PFPolyline(new[] { new IntPoint(0, 0), new IntPoint(0, 8000) }) },
                new PFPoint(6000, -300),
                new List<GenInput.Override>());
            var preferences = new GenInput.Preferences(new GenInput.Program(2, 1, 1, 1, 0, 0, 0, 0), "NL");
            return new GenInput.Input(geometry, preferences, new GenInput.Settings(true, 0), "test@example.com");
        }

        private static Planning.Generate.Generate MakeGenerate(GenInput.Input input, ObservableCollection<Dorvomex.Entities.Plan> plans, ObservableCollection<bool> results)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new SerialContext());
            try
            {
                return new Planning.Generate.Generate(input, plans, results);
            }
            finally
            {
                // Restored in finally, so a throwing constructor does not leave the serial context
                // installed on the test thread.
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        /// <summary>
        /// Spins for up to 90 seconds; on timeout the message says how many results did arrive.
        /// </summary>
        private static void WaitForResults(ObservableCollection<bool> results, int count) =>
            Assert.True(SpinWait.SpinUntil(() => results.Count >= count, TimeSpan.FromSeconds(90)),
                $"{results.Count} of {count} results arrived in time.");

        private static int FreePort()
        {
            // Binding port 0 lets the system choose a free port, which is read back and released
            // for the server.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public void RunMultipleKeepsGeneratedPlansAndCountsDuplicatesAndRefusalsAsFailures()
        {
            Dorvomex.Settings.HP.modelDirectory = Path.Combine(AppContext.BaseDirectory, "models") + Path.DirectorySeparatorChar;
            var port = FreePort();
            using (GeneratorServer.Start(port))
            {
                // Points Generate at the local server, through a static setting.
                Planning.Generate.Settings.GeneratorAddress = $"http://127.0.0.1:{port}/";
                var plans = new ObservableCollection<Dorvomex.Entities.Plan>();
                var results = new ObservableCollection<bool>();
                var generate = MakeGenerate(MakeInput(new IntPoint(0, 0), new IntPoint(12000, 0), new IntPoint(12000, 8000), new IntPoint(0, 8000)), plans, results);

                // Two tries of one request give two different plans, both kept.
                generate.RunMultiple(2);
                WaitForResults(results, 2);
                Assert.Equal(new[] { true, true }, results);
                Assert.Equal(2, plans.Count);
                Assert.Equal(2, generate.GeneratedUniquePlans.Count);
                foreach (var plan in plans)
                {
                    Assert.Equal(new[] { "Bath", "Bed", "Bed", "Circulation", "Living", "Storage", "WC" }, plan.Rooms.Select(r => r.RoomFunction).OrderBy(f => f, StringComparer.Ordinal));
                    // The rooms of each plan must cover the whole 12000 x 8000 outline,
                    // 96,000,000, within 1.
                    Assert.Equal(96_000_000.0, plan.Rooms.Sum(r => r.Boundary.Area()), 1.0);
                }
                // Different largest room areas show that the two plans are not the same plan.
                Assert.NotEqual(plans[0].Rooms.Select(r => r.Boundary.Area()).Max(), plans[1].Rooms.Select(r => r.Boundary.Area()).Max());

                // The same request again gives the same plans, which are duplicates of the kept ones.
                generate.RunMultiple(2);
                WaitForResults(results, 4);
                // Results are appended, so the second run's two values sit after the first two.
                Assert.Equal(new[] { false, false }, results.Skip(2));
                Assert.Equal(2, plans.Count);
                // After the second run GeneratedUniquePlans is empty while plans still holds 2, so
                // it holds only the new plans of the latest run.
                Assert.Empty(generate.GeneratedUniquePlans);

                // An outline with no area is refused by the generator.
                var refusedResults = new ObservableCollection<bool>();
                var refusedPlans = new ObservableCollection<Dorvomex.Entities.Plan>();
                // Three collinear points on y = 0 enclose no area.
                var refused = MakeGenerate(MakeInput(new IntPoint(0, 0), new IntPoint(6000, 0), new IntPoint(12000, 0)), refusedPlans, refusedResults);
                refused.RunMultiple(1);
                WaitForResults(refusedResults, 1);
                Assert.Equal(new[] { false }, refusedResults);
                Assert.Empty(refusedPlans);
            }
        }
    }
}
