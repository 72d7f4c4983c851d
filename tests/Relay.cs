using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace KNmTabpgBD.Tests
{
    /// <summary>
    /// Relays connections of localhost to the stand-in server. After LoseReplies, the connections
    /// open at that time lose every reply of the server, as when a reply is lost on its way; the
    /// server has still run the call. Later connections are relayed whole.
    /// </summary>
    public sealed class Relay : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private volatile int generation;

        public Relay(string serverPort)
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client = await listener.AcceptTcpClientAsync();
                    TcpClient server = new TcpClient("localhost", int.Parse(serverPort));
                    int born = generation;
                    // The server's side stays open when a client goes away, since Mono's listener
                    // stalls on a session whose client has vanished.
                    _ = Pump(client.GetStream(), server.GetStream(), () => true, null);
                    _ = Pump(server.GetStream(), client.GetStream(), () => born == generation, client);
                }
            });
        }

        public string Port => ((IPEndPoint)listener.LocalEndpoint).Port.ToString();

        public void LoseReplies() => generation++;

        private static async Task Pump(Stream from, Stream to, Func<bool> pass, TcpClient end)
        {
            byte[] buffer = new byte[65536];
            try
            {
                for (int read; (read = await from.ReadAsync(buffer)) > 0;)
                    if (pass()) await to.WriteAsync(buffer.AsMemory(0, read));
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            end?.Close();
        }

        public void Dispose() => listener.Stop();
    }
}
