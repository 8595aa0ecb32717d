// Stand-in for the remote plan generator that Planning.Generate.Generate posts its requests to,
// which can't be had. It answers on 127.0.0.1 with rooms computed from each request's outline and
// program (see RoomLayout); Planning.Generate.Settings.GeneratorAddress points at it.
using System.Net;
using System.Text;

namespace GeneratorService
{
    /// <summary>
    /// HTTP service on 127.0.0.1 that answers every posted request with the Output JSON of
    /// RoomLayout.Answer. Dispose stops it.
    /// </summary>
    public sealed class GeneratorServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public string Address { get; }

        private GeneratorServer(int port)
        {
            Address = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(Address);
        }

        /// <summary>
        /// Starts listening on the port and returns at once; requests are served in the background.
        /// </summary>
        public static GeneratorServer Start(int port)
        {
            var server = new GeneratorServer(port);
            server.listener.Start();
            _ = server.ListenAsync();
            return server;
        }

        private async Task ListenAsync()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                _ = Task.Run(() => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            try
            {
                string request;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    request = reader.ReadToEnd();
                }
                var answer = RoomLayout.Answer(request);
                var bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.StatusCode = 200;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            finally
            {
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
