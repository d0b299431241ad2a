// Small stand-in replacement of the pwned-passwords range service for local runs and tests.
// Usage: dotnet run --project stubs/PwnedPasswords -- [port]   (port 0 or none picks a free one)
using System;
using System.Threading;

namespace PwnedPasswords
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (var server = new RangeServer(args.Length > 0 ? int.Parse(args[0]) : 0))
            {
                Console.WriteLine(server.BaseUrl);
                if (Console.ReadLine() == null) Thread.Sleep(Timeout.Infinite); // No console input: run until killed.
            }
        }
    }
}
