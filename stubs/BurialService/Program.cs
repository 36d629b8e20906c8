// Stand-in for the burial register web service: starts it on 127.0.0.1.
// Usage: mono BurialService.exe port [register.xml]
using System;
using System.IO;
using System.Threading;

namespace BurialService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string register = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "burialregister.xml");
            var server = new Server(int.Parse(args[0]), register, Console.Out);
            server.Start();
            Console.WriteLine("Burial register stand-in at http://127.0.0.1:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
