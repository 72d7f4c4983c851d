using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace KNmTabpgBD.Tests
{
    /// <summary>
    /// Runs the stand-in application server with mono on a free port of localhost, and keeps the
    /// lines that it prints.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        public readonly string Port = FreePort().ToString();
        private readonly List<string> lines = new List<string>();
        private Process process;

        public StandInServer()
        {
            Start();
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private void Start()
        {
            string configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
            string exe = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/AppServer/bin", configuration, "net48/AppServer.exe"));
            process = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" {Port}") { RedirectStandardOutput = true });
            process.OutputDataReceived += (sender, e) =>
            {
                lock (lines)
                {
                    if (e.Data != null) lines.Add(e.Data);
                    Monitor.PulseAll(lines);
                }
            };
            process.BeginOutputReadLine();
            WaitFor("AppServer listening");
        }

        /// <summary>Waits for a printed line that starts with the given text.</summary>
        public void WaitFor(string start)
        {
            DateTime deadline = DateTime.UtcNow.AddSeconds(60);
            lock (lines)
            {
                while (!lines.Any(line => line.StartsWith(start)))
                {
                    TimeSpan left = deadline - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || !Monitor.Wait(lines, left))
                        throw new TimeoutException($"No line '{start}' from the stand-in server: {string.Join(" | ", lines)}");
                }
            }
        }

        /// <summary>The number of printed lines that start with the given text.</summary>
        public int Count(string start)
        {
            lock (lines) return lines.Count(line => line.StartsWith(start));
        }

        public void Restart()
        {
            Stop();
            lock (lines) lines.Clear();
            Start();
        }

        private void Stop()
        {
            process.Kill();
            process.WaitForExit();
        }

        public void Dispose() => Stop();

        /// <summary>
        /// A proxy located at this server, or at the given port that leads to it, and logged in as
        /// the given user.
        /// </summary>
        public KNmTabpg LoggedIn(string user, string port = null)
        {
            KNmTabpg proxy = new KNmTabpg();
            proxy.Set_Appserver("localhost", port ?? Port);
            proxy.ProgramLogin(new object[] { user }, out _, out _);
            return proxy;
        }
    }
}
