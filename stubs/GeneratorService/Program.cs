// Runs the stand-in for the remote plan generator: dotnet run --project stubs/GeneratorService -- [port]
namespace GeneratorService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 5077;
            using (var server = GeneratorServer.Start(port))
            {
                Console.WriteLine($"Plan generator stand-in listening on {server.Address}");
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (_, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                stop.Wait();
            }
        }
    }
}
