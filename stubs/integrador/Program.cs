// Stand-in for the NFS-e integrator's host part, which can't be had here: it loads the plug-in as the
// integrator does (plugin_pelmetec_rtc through IPluginSolucao), reads a request XML file into the
// matching nfsetipos type, calls the operation with the city's URL and prints the reply.
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using nfsecomum;
using nfsetipos;

namespace integrador
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1 && args.Length != 3)
            {
                Console.Error.WriteLine("uso: integrador.exe Versao | RetornaURLs | <operacao> <url> <pedido.xml>");
                Console.Error.WriteLine("operacoes: EnviarLoteRps ConsultarLoteRps ConsultarNfseRps ConsultarNfse CancelarNfse EnviarLoteRpsSincrono");
                return 2;
            }
            Assembly assembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugin_pelmetec_rtc.dll"));
            IPluginSolucao plugin = (IPluginSolucao)Activator.CreateInstance(assembly.GetType("plugins.plugin_pelmetec_rtc"));
            string resposta = null, homologacao = null;
            string url = args.Length == 3 ? args[1] : null;
            switch (args[0])
            {
                case "Versao":
                    plugin.Versao(ref resposta);
                    break;
                case "RetornaURLs":
                    plugin.RetornaURLs(ref resposta, ref homologacao);
                    resposta = "producao: " + resposta + Environment.NewLine + "homologacao: " + homologacao;
                    break;
                case "EnviarLoteRps":
                    plugin.BeltaroEnviarLoteRps(Le<BeltaroEnviarLoteRpsEnvio>(args[2]), url, null, ref resposta);
                    break;
                case "ConsultarLoteRps":
                    plugin.BeltaroConsultarLoteRps(Le<BeltaroConsultarLoteRpsEnvio>(args[2]), url, null, ref resposta);
                    break;
                case "ConsultarNfseRps":
                    plugin.BeltaroConsultarNfseRps(Le<BeltaroConsultarNfseRpsEnvio>(args[2]), url, null, ref resposta);
                    break;
                case "ConsultarNfse":
                    plugin.BeltaroConsultarNfse(Le<BeltaroConsultarNfseEnvio>(args[2]), url, null, ref resposta);
                    break;
                case "CancelarNfse":
                    plugin.BeltaroCancelarNfse(Le<BeltaroCancelarNfseEnvio>(args[2]), url, null, ref resposta);
                    break;
                case "EnviarLoteRpsSincrono":
                    plugin.BeltaroEnviarLoteRpsSincrono(Le<BeltaroEnviarLoteRpsEnvio>(args[2]), url, null, 3, 1000, ref resposta);
                    break;
                default:
                    Console.Error.WriteLine("operacao desconhecida: " + args[0]);
                    return 2;
            }
            Console.WriteLine(resposta);
            return 0;
        }

        /// <summary>
        /// Le o pedido do integrador de um arquivo XML.
        /// </summary>
        public static T Le<T>(string arquivo)
        {
            using (StreamReader leitor = new StreamReader(arquivo))
                return (T)new XmlSerializer(typeof(T)).Deserialize(leitor);
        }
    }
}
