// Stand-in for the regulation-library REST service: starts it on 127.0.0.1 over HTTPS.
// Usage: mono RegulationService.exe port [certificate.pfx [data.json]]; the certificate is the one
// make-certificate makes, unless another is given.
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace RegulationService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string data = args.Length > 2 ? args[2] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "regulationservice.json");
            string certificate = args.Length > 1 ? args[1] : Server.CertificateFile;
            var server = new Server(int.Parse(args[0]), new X509Certificate2(certificate), data, Console.Out);
            server.Start();
            Console.WriteLine("Regulation service stand-in at https://localhost:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
