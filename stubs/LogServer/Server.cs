// Stand-in for the BfLogger log server: listens on the release and development base URLs,
// prints one line for each upload (its path and its body) and answers 200.
using BfLogger;
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace LogServer
{
    public static class Server
    {
        static void Main()
        {
            Start(Console.Out);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Serves until the returned listener is closed.
        /// </summary>
        public static HttpListener Start(TextWriter output)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(BfConstParam.BFIRST_SERVER_BASE_URL_FOR_RELEASE);
            listener.Prefixes.Add(BfConstParam.BFIRST_SERVER_BASE_URL_FOR_DEVELOPMENT);
            listener.Start();
            Task.Run(() => Serve(listener, output));
            return listener;
        }

        static async Task Serve(HttpListener listener, TextWriter output)
        {
            while (listener.IsListening)
            {
                var context = await listener.GetContextAsync();
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    output.WriteLine(context.Request.Url.AbsolutePath + " " + await reader.ReadToEndAsync());
                }
                context.Response.StatusCode = 200;
                context.Response.Close();
            }
        }
    }
}
