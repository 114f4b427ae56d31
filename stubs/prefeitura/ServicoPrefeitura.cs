// Stand-in for the city's NFS-e SOAP web service, which can't be had here. It serves GerarNfse alone,
// the one operation the plug-in calls, on a loopback URL prefix: it reads the ABRASF GerarNfseEnvio,
// refuses an RPS already issued for the provider and otherwise issues the NFS-e.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace prefeitura
{
    public class ServicoPrefeitura
    {
        static readonly XNamespace SOAP = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace ABRASF = "http://www.abrasf.org.br/nfse.xsd";
        static readonly XNamespace SPED = "http://www.sped.fazenda.gov.br/nfse";
        // Namespace da resposta, como o proxy do plug-in a espera (ResponseNamespace de GerarNfse).
        const string NAMESPACE_RESPOSTA = "https://nfse-sis.cabofrio.rj.gov.br/ver20240921/webservices/NFEServices.jws";

        readonly HttpListener ouvinte = new HttpListener();
        readonly HashSet<string> emitidos = new HashSet<string>();
        int ultimoNumero;

        public ServicoPrefeitura(string prefixo)
        {
            if (!new Uri(prefixo).IsLoopback)
                throw new ArgumentException("O servico da prefeitura atende apenas em loopback: " + prefixo);
            ouvinte.Prefixes.Add(prefixo);
        }

        public void Inicia()
        {
            ouvinte.Start();
            new Thread(Atende) { IsBackground = true }.Start();
        }

        public void Para()
        {
            ouvinte.Close();
        }

        void Atende()
        {
            while (ouvinte.IsListening)
            {
                HttpListenerContext contexto;
                try { contexto = ouvinte.GetContext(); }
                catch (Exception) { return; }
                string corpo;
                using (StreamReader leitor = new StreamReader(contexto.Request.InputStream, Encoding.UTF8))
                    corpo = leitor.ReadToEnd();
                XElement operacao = XDocument.Parse(corpo).Root.Element(SOAP + "Body").Elements().First();
                XElement dados = operacao.Elements().FirstOrDefault(e => e.Name.LocalName == "Nfsedadosmsg");
                string envelope;
                if (operacao.Name.LocalName == "GerarNfse" && dados != null)
                {
                    XElement retorno = new XElement("GerarNfseReturn", new XAttribute(XNamespace.Get("http://www.w3.org/2001/XMLSchema-instance") + "type", "xsd:string"), GerarNfse(dados.Value));
                    envelope = Envelope(new XElement(XNamespace.Get(NAMESPACE_RESPOSTA) + "GerarNfseResponse", retorno));
                    contexto.Response.StatusCode = 200;
                }
                else
                {
                    envelope = Envelope(new XElement(SOAP + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", "Operacao nao oferecida: " + operacao.Name.LocalName)));
                    contexto.Response.StatusCode = 500;
                }
                byte[] bytes = Encoding.UTF8.GetBytes(envelope);
                contexto.Response.ContentType = "text/xml; charset=utf-8";
                contexto.Response.ContentLength64 = bytes.Length;
                contexto.Response.OutputStream.Write(bytes, 0, bytes.Length);
                contexto.Response.Close();
            }
        }

        static string Envelope(XElement conteudo)
        {
            XElement envelope = new XElement(SOAP + "Envelope",
                new XAttribute(XNamespace.Xmlns + "soap", SOAP),
                new XAttribute(XNamespace.Xmlns + "xsi", "http://www.w3.org/2001/XMLSchema-instance"),
                new XAttribute(XNamespace.Xmlns + "xsd", "http://www.w3.org/2001/XMLSchema"),
                new XElement(SOAP + "Body", conteudo));
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + envelope.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Emite a NFS-e do RPS recebido, ou responde o erro no formato da prefeitura.
        /// </summary>
        public string GerarNfse(string dados)
        {
            XElement declaracao, prestador, identificacaoRps, valores;
            try
            {
                declaracao = XDocument.Parse(dados.TrimStart('\uFEFF')).Root.Element(ABRASF + "Rps").Element(ABRASF + "InfDeclaracaoPrestacaoServico");
                prestador = declaracao.Element(ABRASF + "Prestador");
                identificacaoRps = declaracao.Element(ABRASF + "Rps").Element(ABRASF + "IdentificacaoRps");
                valores = declaracao.Element(ABRASF + "Servico").Element(ABRASF + "Valores");
                if (prestador.Element(ABRASF + "CpfCnpj") == null || valores.Element(ABRASF + "ValorServicos") == null)
                    throw new FormatException("Prestador ou ValorServicos ausente");
            }
            catch (Exception e)
            {
                return Erro("E160", "Arquivo em desacordo com o XML Schema: " + e.Message);
            }

            string chave = prestador.Element(ABRASF + "CpfCnpj").Value + "." + (string)identificacaoRps.Element(ABRASF + "Numero") + "." + (string)identificacaoRps.Element(ABRASF + "Serie");
            int numero;
            lock (emitidos)
            {
                if (!emitidos.Add(chave))
                    return Erro("E10", "RPS ja informado: " + chave);
                numero = ++ultimoNumero;
            }

            Func<string, decimal> valor = nome => (decimal?)valores.Element(ABRASF + nome) ?? 0M;
            decimal baseCalculo = valor("ValorServicos") - valor("ValorDeducoes") - valor("DescontoIncondicionado");
            XElement aliquota = valores.Element(ABRASF + "Aliquota");
            decimal valorIss = aliquota == null ? 0M : Math.Round(baseCalculo * (decimal)aliquota / 100M, 2);
            decimal retencoes = valor("ValorPis") + valor("ValorCofins") + valor("ValorInss") + valor("ValorIr") + valor("ValorCsll") + valor("OutrasRetencoes");
            bool issRetido = (string)declaracao.Element(ABRASF + "Servico").Element(ABRASF + "IssRetido") == "1";
            decimal valorLiquido = valor("ValorServicos") - retencoes - (issRetido ? valorIss : 0M) - valor("DescontoIncondicionado") - valor("DescontoCondicionado");

            string codigoVerificacao;
            using (SHA1 sha = SHA1.Create())
                codigoVerificacao = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(chave + "." + numero))).Replace("-", "").Substring(0, 8);

            XElement identificacaoPrestador = new XElement("IdentificacaoPrestador", prestador.Element(ABRASF + "CpfCnpj"), prestador.Element(ABRASF + "InscricaoMunicipal"));
            prestador.Elements(ABRASF + "Senha").Remove();
            prestador.Elements(ABRASF + "FraseSecreta").Remove();

            XElement resposta = new XElement("GerarNfseResposta",
                new XElement("ListaNfse", new XElement("CompNfse", new XElement("Nfse", new XElement("InfNfse", new XAttribute("Id", "N" + numero),
                    new XElement("Numero", numero),
                    new XElement("CodigoVerificacao", codigoVerificacao),
                    new XElement("DataEmissao", DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss")),
                    new XElement("ValoresNfse",
                        new XElement("BaseCalculo", baseCalculo),
                        aliquota == null ? null : new XElement("Aliquota", (decimal)aliquota),
                        aliquota == null ? null : new XElement("ValorIss", valorIss),
                        new XElement("ValorLiquidoNfse", valorLiquido)),
                    new XElement("PrestadorServico", identificacaoPrestador),
                    new XElement("DeclaracaoPrestacaoServico", declaracao))))));
            foreach (XElement elemento in resposta.DescendantsAndSelf())
            {
                elemento.Name = elemento.Name.LocalName;
                elemento.Attributes().Where(a => a.IsNamespaceDeclaration).Remove();
            }
            return "<?xml version=\"1.0\" encoding=\"iso-8859-1\"?>" + resposta.ToString(SaveOptions.DisableFormatting);
        }

        static string Erro(string codigo, string descricao)
        {
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + new XElement(SPED + "GerarNfseResposta", new XElement(SPED + "erro", new XElement(SPED + "codigo", codigo), new XElement(SPED + "descricao", descricao))).ToString(SaveOptions.DisableFormatting);
        }
    }
}
