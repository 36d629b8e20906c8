// Stand-in for the National Land Survey's cadastral WFS: starts it on 127.0.0.1.
// Usage: mono MmlWfs.exe port [ktj.xml]
using System;
using System.IO;
using System.Threading;

namespace MmlWfs
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string data = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ktj.xml");
            var server = new Server(int.Parse(args[0]), data, Console.Out);
            server.Start();
            Console.WriteLine("Cadastral WFS stand-in at http://127.0.0.1:" + args[0] + "/ktjkii/wfs-2015/wfs");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
