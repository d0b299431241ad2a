// Small stand-in replacement of the pwned-passwords range service (api.pwnedpasswords.com/range/) for local runs and tests.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace PwnedPasswords
{
    /// <summary>
    /// Answers GET /range/{5 hex digits} on 127.0.0.1 with one SUFFIX:COUNT line per listed password
    /// whose SHA-1 starts with those digits; anything else gets 404.
    /// </summary>
    public class RangeServer : IDisposable
    {
        // The passwords it knows and their counts (made-up counts of a plausible size).
        static readonly (string Password, int Count)[] Passwords =
        {
            ("password", 10434004), ("123456", 209972844), ("qwerty", 24386549), ("hallo123", 189233), ("letmein", 870302),
        };

        readonly string[] hashes = Passwords.Select(p => Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(p.Password))) + ":" + p.Count).ToArray();
        readonly TcpListener listener;

        public int Port { get; }
        public string BaseUrl => "http://127.0.0.1:" + Port;

        /// <summary>Starts listening on 127.0.0.1:port; port 0 picks a free one (see Port/BaseUrl).</summary>
        public RangeServer(int port = 0)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(Accept);
        }

        async Task Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; } // Stopped.
                _ = Task.Run(() => Serve(client));
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                var match = Regex.Match(reader.ReadLine() ?? "", "^GET /range/([0-9A-Fa-f]{5}) HTTP/");
                while (!string.IsNullOrEmpty(reader.ReadLine())) { } // Skip the headers.
                var lines = hashes.Where(h => match.Success && h.StartsWith(match.Groups[1].Value.ToUpperInvariant())).Select(h => h.Substring(5)).ToList();
                // The real service has entries for every prefix and CheckHIBP takes an empty body as a failed
                // connection, so an unmatched prefix gets one count-0 padding line, like the real Add-Padding ones.
                if (lines.Count == 0) lines.Add(new string('0', 35) + ":0");
                byte[] body = Encoding.ASCII.GetBytes(match.Success ? string.Join("\r\n", lines) : "Not Found");
                stream.Write(Encoding.ASCII.GetBytes((match.Success ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found")
                    + "\r\nContent-Type: text/plain\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n"));
                stream.Write(body);
            }
        }

        public void Dispose() => listener.Stop();
    }
}
