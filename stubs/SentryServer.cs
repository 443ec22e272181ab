// Stand-in for a Sentry server on this machine: hands on the text of each envelope that the SDK posts.
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Threading.Tasks;

namespace Stubs
{
    public sealed class SentryServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public SentryServer(int port, Action<string> received)
        {
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    using (var body = new StreamReader(new GZipStream(context.Request.InputStream, CompressionMode.Decompress)))
                        received(body.ReadToEnd());
                    context.Response.Close();
                }
            });
        }

        public void Dispose() => listener.Close();
    }
}
