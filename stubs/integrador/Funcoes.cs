// Stand-in for the NFS-e integrator, which can't be had here: the helper the plug-in calls.
using System.Xml;
using nfsetipos;

namespace Funcoes
{
    public static class FunGenericas
    {
        /// <summary>
        /// Valor do campo de complemento 'campo' do RPS informado, ou null quando nao ha.
        /// </summary>
        public static string BuscaCampoComplementoRps(BeltaroEnviarLoteRpsEnvio envio, string campo, string numero, string serie, sbyte tipo)
        {
            if (envio.ComplementoServicos == null)
                return null;
            foreach (tcComplementoServico complemento in envio.ComplementoServicos)
            {
                tcIdentificacaoRps rps = complemento.IdentificacaoRps;
                if (rps == null || rps.Numero != numero || rps.Serie != serie || rps.Tipo != tipo || complemento.Campos == null)
                    continue;
                foreach (XmlElement elemento in complemento.Campos)
                    if (elemento.LocalName == campo)
                        return elemento.InnerText;
            }
            return null;
        }
    }
}
