using System.IO;
using Xunit;

// The tests share the log server's port, so they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BfLoggerc.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Writes the log to a temporary file and runs the program's own Main on it, with the
        /// stand-in server listening when upload is given; returns the exit code.
        /// </summary>
        static int Run(string log, StringWriter upload, params string[] options)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, log);
            string[] args = ["-i", "client1", "-a", "app1", "-v", "1.0", "-f", path, .. options];
            try
            {
                // A null resource is allowed in using. Disposing the listener closes it, which
                // frees the port for the next test.
                using (upload == null ? null : LogServer.Server.Start(upload))
                {
                    return RunMain(args);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        static int RunMain(params string[] args)
        {
            // Main's string[] is wrapped in an object array so that Invoke passes it as one
            // argument.
            return (int)typeof(SendLogFile).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }

        [Fact]
        public void UploadsParsedLogToDevelopmentServer()
        {
            var upload = new StringWriter();
            // The expected body drops the SSID line and the line without a separator. The second x
            // is stored as x_2, and a:b=c becomes key a with value b=c.
            int code = Run("SSID=home\nx=1\nx=2\na:b=c\nno separator\n", upload);

            Assert.Equal(0, code);
            Assert.Equal("/development/ {\"clientId\":\"client1\",\"appId\":\"app1\",\"appVersion\":\"1.0\",\"logVersion\":\"1.0.0\"," +
                "\"log\":{\"x\":\"1\",\"x_2\":\"2\",\"a\":\"b=c\"}}", upload.ToString().Trim());
        }

        [Fact]
        public void ReleaseFlagUploadsToReleaseServer()
        {
            var upload = new StringWriter();

            Assert.Equal(0, Run("x=1\n", upload, "-r"));
            Assert.StartsWith("/release/ ", upload.ToString());
        }

        [Fact]
        public void ExtraValuesAddAndOverwriteEntries()
        {
            var upload = new StringWriter();

            Assert.Equal(0, Run("x=1\ny=2\n", upload, "-c", "x=9;z=3"));
            Assert.Contains("\"log\":{\"x\":\"9\",\"y\":\"2\",\"z\":\"3\"}", upload.ToString());
        }

        [Fact]
        public void ErrorsGiveTheirExitCodes()
        {
            Assert.Equal(1, RunMain("-i", "x"));
            Assert.Equal(1, RunMain("-i", "-a", "x", "-v", "1", "-f", "log"));
            Assert.Equal(1, Run("x=1\n", null, "-c", "x"));
            Assert.Equal(2, RunMain("-i", "c", "-a", "a", "-v", "1", "-f", "missing.log"));
            // Here x_2 already exists, so the suffixed key for the second x collides and gives
            // exit code 4. The next run has no server listening and gives 5.
            Assert.Equal(4, Run("x_2=0\nx=1\nx=2\n", null));
            Assert.Equal(5, Run("x=1\n", null));
        }
    }
}
