/*
 * Starts three programs from their build folders under `stubs/` in the solution, running each
 * under mono on a fixed localhost port, and keeps every line they print to stdout. The constructor
 * starts them one at a time and returns only when each port accepts connections.
 * `StandsCollection` makes one instance shared by every test class in the "stands" collection, so
 * the processes live across those tests. Tests take `Mark` before an action and read
 * `Printed(mark)` afterwards to see only the newer lines. `Dispose` kills whatever is still
 * running and deletes `Store`.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace InsuranceBrowser.Tests
{
    /// <summary>
    /// Starts the stand-ins the workbench needs (the companion client, the platform server and the
    /// insurers' systems) from their build folders, keeps what they print, and stops them at the end.
    /// </summary>
    public class Stands : IDisposable
    {
        /// <summary>
        /// Found by walking up from the test binaries; if no folder holds the solution, `dir`
        /// eventually becomes null and `Path.Combine` throws.
        /// </summary>
        public static readonly string Root = findRoot(AppDomain.CurrentDomain.BaseDirectory);

        private readonly List<Process> processes = new List<Process>();
        /// <summary>
        /// Written from the processes' output threads and read from the test thread, so every
        /// access takes a lock on it.
        /// </summary>
        private readonly List<string> output = new List<string>();

        /// <summary>
        /// Where the platform stores the uploads it accepts, a file each.
        /// </summary>
        public readonly string Store = Path.Combine(Path.GetTempPath(), "PlatformStore" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The platform's first argument is an empty quoted string and its second is `Store`.
        /// </summary>
        public Stands()
        {
            start("InsuranceClient", 18730, "");
            start("PlatformServer", 33380, "\"\" " + Store);
            start("InsurerServer", 8091, "");
        }

        private static string findRoot(string dir)
        {
            while (!File.Exists(Path.Combine(dir, "InsuranceBrowser.sln")))
            {
                // The trailing separator is trimmed so that `GetDirectoryName` moves to the parent
                // rather than returning the same folder.
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            return dir;
        }

        private void start(string name, int port, string arguments)
        {
            // A port that already answers means some other process holds it, and tests would talk
            // to that process instead.
            Assert.False(listening(port), "port " + port + " is taken: is a " + name + " running?");
            var info = new ProcessStartInfo("mono", Path.Combine(Root, "stubs", name, "bin", "Debug", "net48", name + ".exe") + " " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            var process = Process.Start(info);
            // At end of stream `e.Data` is null, which adds a line holding only the name prefix.
            process.OutputDataReceived += (s, e) =>
            {
                lock (output)
                {
                    output.Add(name + ": " + e.Data);
                }
            };
            process.BeginOutputReadLine();
            processes.Add(process);
            // The port is polled every 100 ms for up to 20 seconds.
            var until = DateTime.Now.AddSeconds(20);
            while (!listening(port))
            {
                Assert.True(DateTime.Now < until, name + " did not start");
                Thread.Sleep(100);
            }
        }

        private static bool listening(int port)
        {
            try
            {
                // A refused connection throws `SocketException`, which is read as "not listening".
                using (new TcpClient("localhost", port))
                {
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// The lines the stand-ins printed since the mark, e.g. the companion's "SaveInfo ...".
        /// </summary>
        public List<string> Printed(int mark = 0)
        {
            lock (output)
            {
                // For example, a mark of 5 returns every line from the sixth onward.
                return output.Skip(mark).ToList();
            }
        }

        public int Mark
        {
            get
            {
                lock (output)
                {
                    return output.Count;
                }
            }
        }

        public void Dispose()
        {
            // Waiting for each exit frees its port before another fixture could start.
            foreach (var process in processes.Where(p => !p.HasExited))
            {
                process.Kill();
                process.WaitForExit();
            }
            if (Directory.Exists(Store))
            {
                Directory.Delete(Store, true);
            }
        }
    }

    [CollectionDefinition("stands")]
    public class StandsCollection : ICollectionFixture<Stands>
    {
    }
}
