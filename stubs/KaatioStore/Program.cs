// Stand-in for the national plan data store: starts it on 127.0.0.1.
// Usage: mono KaatioStore.exe port [data folder]
using System;
using System.IO;
using System.Threading;

namespace KaatioStore
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string data = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "kaatiostore");
            var server = new Server(int.Parse(args[0]), data, Console.Out);
            server.Start();
            Console.WriteLine("Plan data store stand-in at http://127.0.0.1:" + args[0] + "/v1/store");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
