// Stand-in for the NFS-e integrator, which can't be had here: the plug-in interface it loads, its log
// and its reply for operations a plug-in does not offer.
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using nfsetipos;

namespace nfsecomum
{
    /// <summary>
    /// Operacoes que o integrador chama em cada plug-in de prefeitura.
    /// </summary>
    public interface IPluginSolucao
    {
        void RetornaURLs(ref string producao, ref string homologacao);
        void Versao(ref string versao);
        void BeltaroEnviarLoteRps(BeltaroEnviarLoteRpsEnvio envio, String url, X509Certificate2 certificado, ref String resposta);
        void BeltaroConsultarLoteRps(BeltaroConsultarLoteRpsEnvio envio, String url, X509Certificate2 certificado, ref String resposta);
        void BeltaroConsultarNfseRps(BeltaroConsultarNfseRpsEnvio envio, String url, X509Certificate2 certificado, ref String resposta);
        void BeltaroConsultarNfse(BeltaroConsultarNfseEnvio envio, String url, X509Certificate2 certificado, ref String resposta);
        void BeltaroCancelarNfse(BeltaroCancelarNfseEnvio envio, String url, X509Certificate2 certificado, ref String resposta);
        void BeltaroEnviarLoteRpsSincrono(BeltaroEnviarLoteRpsEnvio envio, String url, X509Certificate2 certificado, int tentativas, int intervalo, ref String resposta);
    }

    public static class Log
    {
        public const string ARQUIVO = "integrador.log";

        /// <summary>
        /// Acrescenta a linha, com data e hora, ao log da pasta de trabalho.
        /// </summary>
        public static void WriteLine(string linha)
        {
            File.AppendAllText(ARQUIVO, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + linha + Environment.NewLine);
        }
    }

    public static class Rotinas
    {
        /// <summary>
        /// Resposta ao integrador de que o plug-in nao oferece a operacao.
        /// </summary>
        public static string OperacaoNaoImplementada(string operacao)
        {
            return "<" + operacao + @"Resposta><ListaMensagemRetorno><MensagemRetorno><Codigo>E99</Codigo><Mensagem>Operacao " + operacao + @" nao implementada para este municipio</Mensagem><Correcao>Operacao nao oferecida pela prefeitura</Correcao></MensagemRetorno></ListaMensagemRetorno></" + operacao + @"Resposta>";
        }
    }
}
