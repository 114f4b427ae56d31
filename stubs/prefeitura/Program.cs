// Stand-in for the city's NFS-e SOAP web service, which can't be had here: starts it on the loopback
// URL prefix given on the command line and serves until stopped.
using System;
using System.Threading;

namespace prefeitura
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("uso: prefeitura.exe http://127.0.0.1:8090/");
                return 2;
            }
            new ServicoPrefeitura(args[0]).Inicia();
            Console.WriteLine("Servico da prefeitura (GerarNfse) em " + args[0] + " - Ctrl+C para parar");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
