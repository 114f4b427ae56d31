/*
 * Turns a Beltaro send request into an ABRASF-style GerarNfse request for a SOAP service and keeps
 * the reply as text files in a lotes folder. A send whose reply has a Numero stores one copy keyed
 * by the provider's CpfCnpj and that Numero, and another keyed by CpfCnpj, RPS number and series.
 * The three query operations never call the service: they read those files and rewrap the text in
 * each query's response element, so a query finds data only after such a send. Cancelling and
 * synchronous sending return a not-implemented answer.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using nfsetipos;
using nfsecomum;
using Funcoes;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Globalization;

namespace plugins
{
    using nfse_pelmetec_rtc;

    /// <summary>
    /// Classe básica de implementação das operações para emissors de NFE
    /// </summary>
    public class plugin_pelmetec_rtc : IPluginSolucao
    {
        #region RetornaURLs
        /// <summary>
        /// Both outputs receive the same fixed text for production and homologation. The address
        /// that BeltaroEnviarLoteRps actually calls arrives through its url parameter, not from
        /// here.
        /// </summary>
        public void RetornaURLs(ref string producao, ref string homologacao)
        {
            producao = "LINK fornecido pela prefeitura municipal";
            homologacao = "LINK fornecido pela prefeitura municipal";
        }
        #endregion

        #region Versao
        /// <summary>
        /// VERSAONOVA is the value handed back by Versao, while VERSAO only goes into the log line
        /// at the start of each operation, so changing one does not change the other.
        /// </summary>
        const string VERSAONOVA = "1";
        const string VERSAO = "v1 26/05/2026";
        public void Versao(ref string versao)
        {
            versao = VERSAONOVA;
        }
        #endregion

        #region NAMESPACE
        const string NAMESPACE = "http://www.abrasf.org.br/nfse.xsd";
        /// <summary>
        /// Passed as the first argument of GerarNfse, next to the request XML. It declares the
        /// sped.fazenda namespace with version 3.02, which differs from the ABRASF namespace of the
        /// response wrappers built in this class; RetornaCodDescricao searches that same sped
        /// namespace when the reply carries an error.
        /// </summary>
        const string CABECALHO = @"<cabecalho xmlns=""http://www.sped.fazenda.gov.br/nfse"" versao=""3.02""><versaoDados>3.02</versaoDados></cabecalho>";
        #endregion

        #region BeltaroEnviarLoteRps
        /// <summary>
        /// Runs in a fixed order: the tpRetPisCofins check and the credential check can end the
        /// call before anything is converted or sent; then the first RPS of the lot is converted,
        /// serialized, patched and sent, and the reply becomes an EnviarLoteRpsResposta. Only
        /// exceptions raised after the reply is parsed are caught; a failure in conversion,
        /// serialization, the SOAP call or LoadXml leaves the method as an exception, and resposta
        /// keeps whatever it held.
        /// </summary>
        public void BeltaroEnviarLoteRps(BeltaroEnviarLoteRpsEnvio envio, String url, X509Certificate2 certificado, ref String resposta)
        {            
            Log.WriteLine("plugin_pelmetec_rtc BeltaroEnviarLoteRps " + VERSAO);

            // Verifica se TIPO TRIBUTACAO RPS não foi informado
            if (!ValidaCampotpRetPisCofins(envio, ref resposta))
            {
                // Caso a tag tpRetPisCofins não foi informada ou veio vazio então a variável 'resposta' já foi montada neste método e não será executado daqui pra frente
                // Xml de resposta para o BeltaroDms que não houve informação da tag tpRetPisCofins ou que seu conteúdo está vazio
                return;
            }
            
            // VerificaCredenciais gives null when usuario and senha are both present, otherwise a
            // finished error document named after the operation, so a non-null value is the final
            // answer. The check has to happen here because ConverteEnviarLoteRpsEnvio copies the
            // credentials into the request without looking at them.
            resposta = VerificaCredenciais("EnviarLoteRps", envio.Credenciais);
            if (resposta != null)
                return;

            // converte as tags do XML de BeltaroEnviarLoteRpsEnvio para GerarNFse (padrao ABRASF)
            GerarNfseEnvio gerarNfseEnvio = ConverteEnviarLoteRpsEnvio(envio);

            // salva XML convertido para análise posterior
            System.IO.Stream stream = new System.IO.MemoryStream(512000);
            // The object is written into a memory stream and read back as bytes; the 512000 passed
            // above is only the starting capacity, and the stream grows if the XML is larger.
            XmlSerializer serial = new XmlSerializer(typeof(nfse_pelmetec_rtc.GerarNfseEnvio));
            serial.Serialize(stream, gerarNfseEnvio);
            // Serialize leaves the position at the end of the stream, so without rewinding, the
            // Read below would return no data.
            stream.Seek(0, System.IO.SeekOrigin.Begin);
            Byte[] bytes = new Byte[stream.Length];
            // Length is cast to int, which bounds the request at int.MaxValue bytes; a
            // MemoryStream hands back all requested bytes in a single Read.
            stream.Read(bytes, 0, (int)stream.Length);
            String xmlEnvio = System.Text.Encoding.UTF8.GetString(bytes);
            // The converted request holds the credentials in Senha and FraseSecreta inside
            // Prestador (set at the end of ConverteEnviarLoteRpsEnvio), so the logged copy goes
            // through OcultaCredenciais while the string sent to the service keeps the real
            // values.
            Log.WriteLine("ENVIO convertido\r\n" + OcultaCredenciais(xmlEnvio));
            // The serializer writes the declaration's Id attribute when the request carries one.
            // Without it the bare "<InfDeclaracaoPrestacaoServico>" tag gets an empty Id by this
            // text replace.
            xmlEnvio = xmlEnvio.Replace("<InfDeclaracaoPrestacaoServico>", @"<InfDeclaracaoPrestacaoServico Id=""" + gerarNfseEnvio.Rps.InfDeclaracaoPrestacaoServico.Id + @""">");
            // Logged a second time so the log shows the text after the Id replace, which is the
            // exact string passed to GerarNfse apart from the masked credentials.
            Log.WriteLine("ENVIO alterado3\r\n" + OcultaCredenciais(xmlEnvio));

            // A new proxy is built on every call and pointed at the url argument.
            proxy_pelmetec_rtc.NFEServicesService Servico = new proxy_pelmetec_rtc.NFEServicesService();
            Servico.Url = url;
            // The client certificate is attached only for addresses starting with https in lower
            // case, since StartsWith here is case-sensitive; over plain http the request goes out
            // without one.
            if (url.StartsWith(@"https"))
            {
                Servico.ClientCertificates.Add(certificado);
            }


            Log.WriteLine("GerarNfse");
            // The reply comes back as object and is used through ToString below. This call sits
            // outside the try block, so a transport or SOAP fault is not turned into an E98
            // response but escapes to the caller.
            object result = Servico.GerarNfse(CABECALHO, xmlEnvio);
            Log.WriteLine("GerarNfse OK");

            Log.WriteLine("RESPOSTA: \r\n" + result);

            // verifica se pasta controle existe se não, cria
            if (!Directory.Exists("controle"))
                Directory.CreateDirectory("controle");

            // GravaRetornoConsultarLote opens its file with StreamWriter, which does not create
            // folders, so lotes has to exist before the reply is stored; both folders are relative
            // to the current working directory.
            if (!Directory.Exists("lotes"))
                Directory.CreateDirectory("lotes");

            XmlDocument xdoc = new System.Xml.XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities named in the
            // reply. LoadXml is still outside the try, so a reply that is not well-formed XML
            // throws out of the method.
            xdoc.XmlResolver = null;
            xdoc.LoadXml(result.ToString());

            XmlNodeList listNumero = null;
            XmlNodeList listDataEmissao = null;
            try
            {
                // pega informações para enviar a resposta
                string protocolo = "";
                // GetElementsByTagName with one argument matches the qualified name, so an element
                // written with a prefix such as ns:Numero is not found. The first Numero in
                // document order is taken as the protocol, and a Numero anywhere in the reply
                // counts as success.
                listNumero = xdoc.GetElementsByTagName("Numero");
                listDataEmissao = xdoc.GetElementsByTagName("DataEmissao");
                // Example: a reply whose first Numero is 57 yields Protocolo 57, and the text of
                // its first DataEmissao becomes DataRecebimento.
                if (listNumero != null && listNumero.Count > 0)
                {
                    // esses dados são recebidos na criação
                    protocolo = listNumero[0].InnerText;
                    // Only this success document starts with an XML declaration; the error
                    // documents below do not. NumeroLote is echoed from the request, not from the
                    // reply. If the reply has a Numero but no DataEmissao, listDataEmissao[0] is
                    // null, the InnerText access throws, and the catch answers E98.
                    resposta = @"<?xml version=""1.0"" encoding=""UTF-8""?>" +
                            @"<EnviarLoteRpsResposta " +
                            @"xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" " +
                            @"xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" " +
                            @"xmlns=""http://www.abrasf.org.br/nfse.xsd"">" +
                            @"<NumeroLote>" + envio.EnviarLoteRpsEnvio.LoteRps.NumeroLote + @"</NumeroLote>" +
                            @"<DataRecebimento>" + listDataEmissao[0].InnerText + @"</DataRecebimento>" +
                            @"<Protocolo>" + protocolo + @"</Protocolo>" +
                            @"</EnviarLoteRpsResposta>";

                    // grava o retorno da prefeitura para as consultas posteriores
                    string chave = envio.EnviarLoteRpsEnvio.LoteRps.CpfCnpj.Item + "." + listNumero[0].InnerText;
                    // Two copies of the same reply are written. This one is keyed by CpfCnpj and
                    // the protocol, which BeltaroConsultarLoteRps (by Protocolo) and
                    // BeltaroConsultarNfse (by NumeroNfseInicial) read back. Example: CpfCnpj 111
                    // and Numero 57 give the file lotes/111.57. An existing file with the same key
                    // is overwritten.
                    this.GravaRetornoConsultarLote(result.ToString(), chave);
                    // The second key uses the RPS number and series from the incoming request,
                    // before the zero padding done in conversion. Example: RPS 42, series A and
                    // CpfCnpj 111 give lotes/111.42.A. A write failure here lands in the catch and
                    // returns E98 even though the service already accepted the request.
                    chave = envio.EnviarLoteRpsEnvio.LoteRps.CpfCnpj.Item + "." + envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Numero + "." + envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Serie;
                    this.GravaRetornoConsultarLote(result.ToString(), chave);
                }
                else
                {
                    // se não gerou XML de resposta, monta arquivo com campo Erro para enviar a mensagem na resposta
                    String cod = "E99", desc = "Erro no retorno da operação de envio do xml para a Prefeitura.";
                    // tira identificacao XML 
                    String resp = result.ToString().Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", "");
                    // RetornaCodDescricao replaces the default E99 code and text with the
                    // erro/codigo and erro/descricao found in the sped namespace. When the reply
                    // lacks either element it throws, and the catch then sends E98 instead of E99.
                    RetornaCodDescricao(resp, ref cod, ref desc);
                    // The Correcao text is fixed and points the user at the integrator log, which
                    // holds the raw reply written above.
                    resposta = @"<EnviarLoteRpsResposta " +
                            @"xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" " +
                            @"xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" " +
                            @"xmlns=""http://www.abrasf.org.br/nfse.xsd""><ListaMensagemRetorno><MensagemRetorno><Codigo>" + cod + @"</Codigo><Mensagem>" + desc + @"</Mensagem><Correcao>Entre em contato com o suporte para avaliação do log</Correcao></MensagemRetorno></ListaMensagemRetorno></EnviarLoteRpsResposta>";

                    // vai enviar resposta de erro, ou seja, não vai ter consulta de lote, então não vai guardar xml retornado pela prefeitura.
                }
            }
            catch (Exception e)
            {
                // Only the parsing and file writing after LoadXml reach this handler; the
                // exception message is logged and the caller gets the fixed E98 document.
                Log.WriteLine("ERRO: " + e.Message);
                resposta = @"<EnviarLoteRpsResposta " +
                    @"xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" " +
                    @"xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" " +
                    @"xmlns=""http://www.abrasf.org.br/nfse.xsd""><ListaMensagemRetorno><MensagemRetorno><Codigo>E98</Codigo><Mensagem>Erro na operação de envio do xml para a Prefeitura.</Mensagem><Correcao>Entre em contato com o suporte para avaliação do log</Correcao></MensagemRetorno></ListaMensagemRetorno></EnviarLoteRpsResposta>";
            }
        }

        /// <summary>
        /// The backreference \1 makes the closing tag match the opening one, and [^&lt;]* stops at
        /// the next tag. Example: &lt;Senha&gt;abc&lt;/Senha&gt; becomes
        /// &lt;Senha&gt;***&lt;/Senha&gt;. Elements with attributes, a namespace prefix or markup
        /// inside are not matched.
        /// </summary>
        private static string OcultaCredenciais(string xml)
        {
            return Regex.Replace(xml, @"<(Senha|FraseSecreta)>[^<]*</\1>", "<$1>***</$1>");
        }
        #endregion

        #region CONSULTAR LOTE
        /// <summary>
        /// Answers from the file stored by BeltaroEnviarLoteRps under CpfCnpj and Protocolo; no
        /// call is made to the service.
        /// </summary>
        public void BeltaroConsultarLoteRps(BeltaroConsultarLoteRpsEnvio envio, String url, X509Certificate2 certificado, ref String resposta)
        {
            Log.WriteLine("plugin_pelmetec_rtc BeltaroConsultarLoteRpsEnvio " + VERSAO);

            string xmlCompleto = this.LeArquivoConsultarloteRpsResposta(envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item, envio.ConsultarLoteRpsEnvio.Protocolo);
            // The missing-file message from LeArquivoConsultarloteRpsResposta contains Situacao 3
            // and is returned as it is. A stored reply whose text contains Situacao anywhere is
            // also returned raw, without the ConsultarLoteRpsResposta wrapper.
            if (xmlCompleto.Contains("Situacao"))
            {
                resposta = xmlCompleto;
            }
            else
            {
                // The three Replace calls match literal text only: a GerarNfseResposta tag
                // carrying attributes, or a declaration with another encoding, stays in place and
                // ends up inside the wrapper built below. The stored text has no line breaks,
                // because the reader joins lines without them.
                xmlCompleto = xmlCompleto.Replace("<GerarNfseResposta>", "").Replace("</GerarNfseResposta>", "").Replace(@"<?xml version=""1.0"" encoding=""iso-8859-1""?>", "");
                // 4 - Lote processado com sucesso
                resposta = @"<?xml version=""1.0""?><ConsultarLoteRpsResposta xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns=""http://www.abrasf.org.br/nfse.xsd""><Situacao>4</Situacao>" + xmlCompleto + "</ConsultarLoteRpsResposta>";
            }
        }
        #endregion

        #region CONSULTA NFSE RPS
        /// <summary>
        /// Reads the file stored under CpfCnpj, RPS number and series instead of calling the
        /// service, and rewraps it as ConsultarNfseRpsResposta.
        /// </summary>
        public void BeltaroConsultarNfseRps(BeltaroConsultarNfseRpsEnvio envio, String url, X509Certificate2 certificado, ref String resposta)
        {
            Log.WriteLine("plugin_pelmetec_rtc BeltaroConsultarNfseRpsEnvio " + VERSAO);


            // The key uses the number and series exactly as the query sends them. BeltaroEnviarLoteRps
            // stores the file under the RPS number before it is zero-padded, so both sides must use the
            // same form.
            string numeroRps = envio.ConsultarNfseRpsEnvio.IdentificacaoRps.Numero + "." + envio.ConsultarNfseRpsEnvio.IdentificacaoRps.Serie;
            string xmlCompleto = this.LeArquivoConsultarloteRpsResposta(envio.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.Item, numeroRps);
            // A missing-file message contains "Situacao" and is returned by the first branch, renamed
            // to ConsultarNfseRpsResposta and without its Situacao 3.
            xmlCompleto = xmlCompleto.Replace("ConsultarLoteRpsResposta", "ConsultarNfseRpsResposta");
            if (xmlCompleto.Contains("Situacao"))
            {
                // retorna erro ou nota cancelada
                xmlCompleto = xmlCompleto.Replace("<Situacao>3</Situacao>", "");
                resposta = xmlCompleto;
            }
            else
            {
                xmlCompleto = xmlCompleto.Replace("<GerarNfseResposta>", "").Replace("</GerarNfseResposta>", "").Replace(@"<?xml version=""1.0"" encoding=""iso-8859-1""?>", "");
                // ListaNfse is also removed here, unlike in the lot query, so CompNfse sits
                // directly under ConsultarNfseRpsResposta. No Situacao element is added on this
                // path.
                xmlCompleto = xmlCompleto.Replace("<ListaNfse>", "").Replace("</ListaNfse>", "");
                resposta = @"<?xml version=""1.0""?><ConsultarNfseRpsResposta xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns=""http://www.abrasf.org.br/nfse.xsd"">" + xmlCompleto + "</ConsultarNfseRpsResposta>";
            }
        }
        #endregion



        #region CONSULTA NFSE
        /// <summary>
        /// Maps the environment code to a letter: h gives T, and any other value, including H in
        /// capitals or null, gives P. ConverteResposta uses the letter to rewrite Numero values
        /// that start with it followed by 0.
        /// </summary>
        private string LetraAmbiente(string psAmbiente)
        {
            if (psAmbiente == "h")
                return "T";
            else
                return "P";

        }

        /// <summary>
        /// Looks only at NumeroNfseInicial and uses it as the file key, so the range end and Pagina
        /// have no effect. Example: a range 57 to 60 with CpfCnpj 111 reads lotes/111.57, which
        /// exists only when 57 was the first Numero of a send reply.
        /// </summary>
        public void BeltaroConsultarNfse(BeltaroConsultarNfseEnvio envio, String url, X509Certificate2 certificado, ref String resposta)
        {
            Log.WriteLine("plugin_pelmetec_rtc BeltaroConsultarNfseEnvio " + VERSAO);

            string xmlCompleto = this.LeArquivoConsultarloteRpsResposta(envio.ConsultarNfseFaixaEnvio.Prestador.CpfCnpj.Item, envio.ConsultarNfseFaixaEnvio.Faixa.NumeroNfseInicial);
            if (xmlCompleto.Contains("Situacao"))
            {
                // For the missing-file message the root is renamed to ConsultarNfseFaixaResposta
                // and Situacao 3 is removed; other stored text containing Situacao passes through
                // with only those two rewrites.
                xmlCompleto = xmlCompleto.Replace("ConsultarLoteRpsResposta", "ConsultarNfseFaixaResposta").Replace("<Situacao>3</Situacao>", "");
                resposta = xmlCompleto;
            }
            else
            {
                // Besides removing the wrapper and the declaration, any Situacao 4 in the stored
                // text is dropped, since the range response built below carries no Situacao.
                xmlCompleto = xmlCompleto.Replace("<GerarNfseResposta>", "").Replace("</GerarNfseResposta>", "").Replace(@"<?xml version=""1.0"" encoding=""iso-8859-1""?>", "").Replace("<Situacao>4</Situacao>", "");
                resposta = @"<?xml version=""1.0""?><ConsultarNfseFaixaResposta xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns=""http://www.abrasf.org.br/nfse.xsd"">" + xmlCompleto + "</ConsultarNfseFaixaResposta>";
            }
        }
        #endregion

        #region CANCELAR NFSE
        /// <summary>
        /// Cancellation is not carried out; the answer is whatever Rotinas.OperacaoNaoImplementada
        /// builds for this operation name.
        /// </summary>
        public void BeltaroCancelarNfse(BeltaroCancelarNfseEnvio envio, String url, X509Certificate2 certificado, ref String resposta)
        {
            Log.WriteLine("plugin_nacional_rtc BeltaroCancelarNfseEnvio " + VERSAO);
            resposta = Rotinas.OperacaoNaoImplementada("BeltaroCancelarNfseEnvio");
        }
        #endregion

        #region ENVIO SINCRONO
        /// <summary>
        /// Synchronous sending is not carried out either; tentativas and intervalo are not read,
        /// and resposta gets the not-implemented answer for this operation name.
        /// </summary>
        public void BeltaroEnviarLoteRpsSincrono(BeltaroEnviarLoteRpsEnvio envio, String url, X509Certificate2 certificado, int tentativas, int intervalo, ref String resposta)
        {
            Log.WriteLine("plugin_nacional_rtc BeltaroEnviarLoteRpsSincrono " + VERSAO);
            resposta = Rotinas.OperacaoNaoImplementada("BeltaroEnviarLoteRpsSincrono");
        }
        #endregion

        #region METODOS CONVERSAO
        #region Conversao de BeltaroEnviarLoteRpsEnvio para GerarNfseEnvio
        /// <summary>
        /// Returns null when usuario and senha are both present and not only whitespace. Otherwise
        /// it returns an E99 document named after the operation, so EnviarLoteRps gives an
        /// EnviarLoteRpsResposta root, without namespace or XML declaration. A null credenciais
        /// object counts as missing and is checked before its fields.
        /// </summary>
        private string VerificaCredenciais(string operacao, nfsetipos.tcCredenciais credenciais)
        {
            if ((credenciais == null)
                || (credenciais.Usuario == null)
                || (credenciais.Usuario.Trim().Length == 0)
                || (credenciais.Senha == null)
                || (credenciais.Senha.Trim().Length == 0))
            {
                return "<" + operacao + @"Resposta><ListaMensagemRetorno><MensagemRetorno><Codigo>E99</Codigo><Mensagem>Credenciais nao informadas</Mensagem><Correcao>Informe credenciais: usuario/senha</Correcao></MensagemRetorno></ListaMensagemRetorno></" + operacao + @"Resposta>";
            }

            return null;
        }

        /// <summary>
        /// Builds a GerarNfseEnvio holding one RPS taken from ListaRps[0]; any further RPS in the
        /// lot is not converted. The request must carry Credenciais, Ambiente, Servico.Valores and
        /// the full IBSCBS.valores.trib.gIBSCBS chain, and ComplementoServicos[0] is needed when
        /// MunicipioIncidencia is not positive or the tomador has an address; a missing piece ends
        /// in a NullReferenceException.
        /// </summary>
        public GerarNfseEnvio ConverteEnviarLoteRpsEnvio(BeltaroEnviarLoteRpsEnvio orig)
        {
            GerarNfseEnvio gerarNfseEnvio = new GerarNfseEnvio();
            tcDeclaracaoPrestacaoServico rps = new tcDeclaracaoPrestacaoServico();

            tcInfDeclaracaoPrestacaoServico destInfDPServico = new tcInfDeclaracaoPrestacaoServico();
            destInfDPServico.Servico = new tcDadosServico();
            tcDadosServico destServico = destInfDPServico.Servico;
            nfsetipos.tcInfDeclaracaoPrestacaoServico origInfDeclaracaoPrestacaoServico = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico;
            nfsetipos.tcInfRps origInfRps = origInfDeclaracaoPrestacaoServico.Rps;
            nfsetipos.tcDadosServico origDadosServico = origInfDeclaracaoPrestacaoServico.Servico;

            #region INFORPS
            destInfDPServico.Rps = new tcInfRps();
            nfse_pelmetec_rtc.tcInfRps destInfRps = destInfDPServico.Rps;
            destInfRps.IdentificacaoRps = new tcIdentificacaoRps();
            destInfRps.IdentificacaoRps.Numero = origInfRps.IdentificacaoRps.Numero;
            destInfRps.Id = origInfRps.Id;
            destInfDPServico.Id = origInfDeclaracaoPrestacaoServico.Id;
            // Pads the RPS number with leading zeros to five characters: 42 becomes 00042, while
            // 123456 stays as it is. ConverteConsultarNfseRpsEnvio pads the same way with PadLeft.
            // A null number throws here.
            while (destInfRps.IdentificacaoRps.Numero.Length < 5)
            {
                destInfRps.IdentificacaoRps.Numero = "0" + destInfRps.IdentificacaoRps.Numero;
            }
            destInfRps.IdentificacaoRps.Serie = origInfRps.IdentificacaoRps.Serie;
            destInfRps.IdentificacaoRps.Tipo = origInfRps.IdentificacaoRps.Tipo;
            destInfRps.DataEmissao = origInfRps.DataEmissao;
            destInfRps.Status = origInfRps.Status;
            destInfDPServico.Competencia = origInfDeclaracaoPrestacaoServico.Competencia;
            // Each Specified flag is copied with its value so the serializer writes the optional
            // element only when the source had it; the same pattern repeats through the method.
            destInfDPServico.RegimeEspecialTributacaoSpecified = origInfDeclaracaoPrestacaoServico.RegimeEspecialTributacaoSpecified;
            destInfDPServico.RegimeEspecialTributacao = origInfDeclaracaoPrestacaoServico.RegimeEspecialTributacao;
            destInfDPServico.OptanteSimplesNacional = origInfDeclaracaoPrestacaoServico.OptanteSimplesNacional;
            destInfDPServico.IncentivoFiscal = origInfDeclaracaoPrestacaoServico.IncentivoFiscal;
            #endregion

            #region INFSERVICOS
            // gerar verificacao pis-cofins segundo regra BRXH-13526 (//InfDeclaracaoPrestacaoServico/Prestador/CpfCnpj/Cnpj <> //InfDeclaracaoPrestacaoServico/Tomador/IdentificacaoTomador/CpfCnpj/Cnpj)
            tcValoresDeclaracaoServico destValores = new tcValoresDeclaracaoServico();
            nfsetipos.tcValoresDeclaracaoServico origValores = origDadosServico.Valores;

            // The values are copied first with their flags; the PIS/COFINS/CSLL and ISS blocks
            // below may then zero and hide some of them.
            destValores.ValorServicos = origValores.ValorServicos;
            destValores.ValorDeducoes = origValores.ValorDeducoes;
            destValores.ValorDeducoesSpecified = origValores.ValorDeducoesSpecified;
            destValores.ValorPis = origValores.ValorPis;
            destValores.ValorPisSpecified = origValores.ValorPisSpecified;
            destValores.ValorCofins = origValores.ValorCofins;
            destValores.ValorCofinsSpecified = origValores.ValorCofinsSpecified;
            destValores.ValorInss = origValores.ValorInss;
            destValores.ValorInssSpecified = origValores.ValorInssSpecified;
            destValores.ValorIr = origValores.ValorIr;
            destValores.ValorIrSpecified = origValores.ValorIrSpecified;
            destValores.ValorCsll = origValores.ValorCsll;
            destValores.ValorCsllSpecified = origValores.ValorCsllSpecified;
            destValores.OutrasRetencoes = origValores.OutrasRetencoes;
            destValores.OutrasRetencoesSpecified = origValores.OutrasRetencoesSpecified;
            destValores.ValorIss = origValores.ValorIss;
            destValores.ValorIssSpecified = origValores.ValorIssSpecified;
            destValores.Aliquota = origValores.Aliquota;
            destValores.AliquotaSpecified = origValores.AliquotaSpecified;
            destValores.DescontoIncondicionado = origValores.DescontoIncondicionado;
            destValores.DescontoIncondicionadoSpecified = origValores.DescontoIncondicionadoSpecified;
            destValores.DescontoCondicionado = origValores.DescontoCondicionado;
            destValores.DescontoCondicionadoSpecified = origValores.DescontoCondicionadoSpecified;

            // When no retention applies, PIS, COFINS and CSLL are set to zero and their flags to
            // false, so the serializer omits all three elements. Example: tpRetPisCofins 1 with an
            // 11-digit tomador CPF gives false, and none of the three is sent.
            bool reterPisCofins = DeveReterPisCofins(origInfDeclaracaoPrestacaoServico);

            if (!reterPisCofins)
            {
                destValores.ValorPis = 0.00M;
                destValores.ValorPisSpecified = false;
                destValores.ValorCofins = 0.00M;
                destValores.ValorCofinsSpecified = false;
                destValores.ValorCsll = 0.00M;
                destValores.ValorCsllSpecified = false;
            }

            // The NBS code is chosen in two steps: the codigoNBS field of the RPS complement is
            // taken first, and a non-empty Servico.CodigoNbs then overrides it. If both are empty,
            // cNBS keeps its default.
            string codigoNBS = FunGenericas.BuscaCampoComplementoRps(orig, "codigoNBS",
                origInfRps.IdentificacaoRps.Numero, origInfRps.IdentificacaoRps.Serie, origInfRps.IdentificacaoRps.Tipo);
            if (!String.IsNullOrEmpty(codigoNBS))
                destServico.cNBS = codigoNBS;
            if (!String.IsNullOrEmpty(origInfDeclaracaoPrestacaoServico.Servico.CodigoNbs))
                destServico.cNBS = origInfDeclaracaoPrestacaoServico.Servico.CodigoNbs;
            // CST, cClassTrib and cIndOp come from the IBSCBS group of the declaration; a null
            // link anywhere in that chain throws.
            destServico.CST = origInfDeclaracaoPrestacaoServico.IBSCBS.valores.trib.gIBSCBS.CST;
            destServico.cClassTrib = origInfDeclaracaoPrestacaoServico.IBSCBS.valores.trib.gIBSCBS.cClassTrib;
            destServico.cIndOp = origInfDeclaracaoPrestacaoServico.IBSCBS.cIndOp;
            // nBM is cleared so the serializer leaves it out.
            destServico.nBM = null;

            destServico.IssRetido = origDadosServico.IssRetido;
            destServico.ResponsavelRetencao = origDadosServico.ResponsavelRetencao;
            destServico.ItemListaServico = origDadosServico.ItemListaServico;
            destServico.CodigoCnaeSpecified = origDadosServico.CodigoCnaeSpecified;
            // The CNAE is numeric in the source and text in the destination, padded to seven
            // digits: 620100 becomes 0620100. ConverteNfse turns it back into a number with
            // Convert.ToInt32.
            destServico.CodigoCnae = origDadosServico.CodigoCnae.ToString();
            while (destServico.CodigoCnae.Length < 7)
            {
                destServico.CodigoCnae = '0' + destServico.CodigoCnae;
            }
            destServico.CodigoTributacaoMunicipio = origDadosServico.CodigoTributacaoMunicipio;
            destServico.Discriminacao = origDadosServico.Discriminacao;
            destServico.CodigoMunicipio = origDadosServico.CodigoMunicipio;
            destServico.CodigoPais = origDadosServico.CodigoPais;
            destServico.ExigibilidadeISS = origDadosServico.ExigibilidadeISS;
            destServico.MunicipioIncidenciaSpecified = origDadosServico.MunicipioIncidenciaSpecified;
            destServico.NumeroProcesso = origDadosServico.NumeroProcesso;
            
            // MunicipioIncidencia comes from the service when it is positive, else from the first
            // complement when that is positive; otherwise it keeps its default together with the
            // flag copied above. ComplementoServicos[0] is only read in the second case.
            if (origDadosServico.MunicipioIncidencia > 0)
            {
                destServico.MunicipioIncidencia = origDadosServico.MunicipioIncidencia;
                destServico.MunicipioIncidenciaSpecified = true;
            }
            else if (orig.ComplementoServicos[0].Servico.MunicipioIncidencia > 0)
            {
                destServico.MunicipioIncidencia = orig.ComplementoServicos[0].Servico.MunicipioIncidencia;
                destServico.MunicipioIncidenciaSpecified = true;
            }


            // ISS goes out when the provider is a Simples Nacional optant with ISS retained, or
            // when the incidence municipality differs from the service municipality. Example:
            // optant 1, IssRetido 2, incidence 100 and service municipality 100 give false, so
            // Aliquota and ValorIss are zeroed and hidden. If neither source gave an incidence,
            // its default differs from a non-zero municipality code and ISS is sent.
            bool isOptanteSimples = origInfDeclaracaoPrestacaoServico.OptanteSimplesNacional == 1;
            bool isIssRetido = origDadosServico.IssRetido == 1;
            bool isMunicipioDiferente = !(destServico.MunicipioIncidencia == origDadosServico.CodigoMunicipio);
            bool enviarIss = (isOptanteSimples && isIssRetido) || isMunicipioDiferente;
            if (enviarIss)
            {
                destValores.Aliquota = origValores.Aliquota;
                // Math.Round on a decimal uses banker's rounding: 10.125 becomes 10.12 and 10.135
                // becomes 10.14. The Specified flags keep the values copied from the source.
                destValores.ValorIss = Math.Round(origValores.ValorIss, 2);
            }
            else
            {
                destValores.Aliquota = 0.00M;
                destValores.AliquotaSpecified = false;
                destValores.ValorIss = 0.00M;
                destValores.ValorIssSpecified = false;
            }

            destServico.ItemListaServico = origDadosServico.ItemListaServico;
            destServico.CodigoCnaeSpecified = origDadosServico.CodigoCnaeSpecified;
            destServico.CodigoTributacaoMunicipio = origDadosServico.CodigoTributacaoMunicipio;
            #endregion

            #region INFPRESTADOR
            destInfDPServico.Prestador = new tcIdentificacaoPrestador();
            destInfDPServico.Prestador.CpfCnpj = new tcCpfCnpj();
            // conversao para interface ABRASF
            destInfDPServico.Prestador.CpfCnpj.ItemElementName = origInfDeclaracaoPrestacaoServico.Prestador.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cnpj ? nfse_pelmetec_rtc.ItemChoiceType.Cnpj : nfse_pelmetec_rtc.ItemChoiceType.Cpf;
            destInfDPServico.Prestador.CpfCnpj.Item = origInfDeclaracaoPrestacaoServico.Prestador.CpfCnpj.Item;
            destInfDPServico.Prestador.InscricaoMunicipal = origInfDeclaracaoPrestacaoServico.Prestador.InscricaoMunicipal;
            #endregion

            #region INFTOMADOR
            // The tomador is optional; its identification, address and contact are each copied
            // only when present in the source.
            if (origInfDeclaracaoPrestacaoServico.Tomador != null)
            {
                destInfDPServico.Tomador = new tcDadosTomador();
                tcDadosTomador destTomador = destInfDPServico.Tomador;
                nfsetipos.tcDadosTomador origTomador = origInfDeclaracaoPrestacaoServico.Tomador;
                if (origTomador.IdentificacaoTomador != null)
                {
                    destTomador.IdentificacaoTomador = new tcIdentificacaoTomador();
                    if (origTomador.IdentificacaoTomador.CpfCnpj != null)
                    {
                        destTomador.IdentificacaoTomador.CpfCnpj = new tcCpfCnpj();
                        // conversao para interface ABRASF
                        destTomador.IdentificacaoTomador.CpfCnpj.ItemElementName = origTomador.IdentificacaoTomador.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cnpj ? nfse_pelmetec_rtc.ItemChoiceType.Cnpj : nfse_pelmetec_rtc.ItemChoiceType.Cpf;
                        destTomador.IdentificacaoTomador.CpfCnpj.Item = origTomador.IdentificacaoTomador.CpfCnpj.Item;
                    }
                    destTomador.IdentificacaoTomador.InscricaoMunicipal = origTomador.IdentificacaoTomador.InscricaoMunicipal;
                }
                destTomador.RazaoSocial = origTomador.RazaoSocial;
                if (origTomador.Endereco != null)
                {
                    destTomador.Endereco = new tcEndereco();
                    destTomador.Endereco.Endereco = origTomador.Endereco.Endereco;
                    destTomador.Endereco.Numero = origTomador.Endereco.Numero;
                    destTomador.Endereco.Complemento = origTomador.Endereco.Complemento;
                    destTomador.Endereco.Bairro = origTomador.Endereco.Bairro;
                    destTomador.Endereco.CodigoMunicipioSpecified = origTomador.Endereco.CodigoMunicipioSpecified;
                    destTomador.Endereco.CodigoMunicipio = origTomador.Endereco.CodigoMunicipio;
                    destTomador.Endereco.Uf = origTomador.Endereco.Uf;
                    // Within an address, the country element is written in every case, with either
                    // the complement's code or the default.
                    destTomador.Endereco.CodigoPaisSpecified = true;
                    // 1058 is used when the complement has no country code or a non-numeric one.
                    int codigo_pais = 1058;
                    // Reading the country touches ComplementoServicos[0], so a tomador address
                    // needs a first complement entry. Example: CodigoPais 1600 in the complement
                    // gives 1600, while abc or null keeps 1058.
                    if (orig.ComplementoServicos[0].Servico.CodigoPais != null)
                    {
                        // Caso existe complemento a tag CodPais no complemento então vamos validar o mesmo
                        int codigo_complemento;
                        if (Int32.TryParse(orig.ComplementoServicos[0].Servico.CodigoPais, out codigo_complemento))
                        {
                            codigo_pais = codigo_complemento;
                        }
                    }

                    destTomador.Endereco.CodigoPais = codigo_pais;
                    destTomador.Endereco.Cep = origTomador.Endereco.Cep;
                }
                if (origTomador.Contato != null)
                {
                    destTomador.Contato = new tcContato();
                    destTomador.Contato.Telefone = origTomador.Contato.Telefone;
                    destTomador.Contato.Email = origTomador.Contato.Email;
                }
            }
            #endregion
            // Intermediario is cleared so it is left out of the request.
            destInfDPServico.Intermediario = null;

            destInfDPServico.Rps = destInfRps;
            // The credentials travel inside Prestador: Usuario goes into FraseSecreta and Senha
            // into Senha. That is why BeltaroEnviarLoteRps masks these two elements before
            // logging.
            destInfDPServico.Prestador.FraseSecreta = orig.Credenciais.Usuario;
            destInfDPServico.Prestador.Senha = orig.Credenciais.Senha;
            // Production is 1 only for ambiente exactly p, since Equals is case-sensitive; any
            // other value, P in capitals included, gives 2. A null Ambiente throws.
            destInfDPServico.Producao = orig.Ambiente.Equals("p") ? (sbyte)1 : (sbyte)2;
            destInfDPServico.Servico.Valores = destValores;

            rps.InfDeclaracaoPrestacaoServico = destInfDPServico;
            gerarNfseEnvio.Rps = rps;

            return gerarNfseEnvio;
        }
        #endregion

        #region Conversao de EnviarLoteRpsSincronoResposta para ConsultarLoteRpsResposta
        /// <summary>
        /// Picks the branch by the runtime type of Item: either message list gives Situacao 3 with
        /// the messages converted, and an NFS-e list gives Situacao 4 with one CompNfse. A null
        /// Item throws at GetType, and any other type returns dest with Item unset.
        /// </summary>
        private nfsetipos.ConsultarLoteRpsResposta ConverteEnviarLoteRpsSincronoResposta(EnviarLoteRpsSincronoResposta orig)
        {
            nfsetipos.ConsultarLoteRpsResposta dest = new nfsetipos.ConsultarLoteRpsResposta();

            if (orig.Item.GetType() == typeof(nfse_pelmetec_rtc.ListaMensagemRetorno))
            {
                dest.Situacao = 3;
                dest.Item = new nfsetipos.ListaMensagemRetorno();
                ConverteListaMensagemRetorno((nfse_pelmetec_rtc.ListaMensagemRetorno)orig.Item, (nfsetipos.ListaMensagemRetorno)dest.Item);
            }
            else if (orig.Item.GetType() == typeof(nfse_pelmetec_rtc.ListaMensagemRetornoLote))
            {
                dest.Situacao = 3;
                dest.Item = new nfsetipos.ListaMensagemRetorno();
                ConverteListaMensagemRetornoLote((nfse_pelmetec_rtc.ListaMensagemRetornoLote)orig.Item, (nfsetipos.ListaMensagemRetorno)dest.Item);
            }
            else if (orig.Item.GetType() == typeof(nfse_pelmetec_rtc.EnviarLoteRpsSincronoRespostaListaNfse))
            {
                dest.Situacao = 4;
                dest.Item = new nfsetipos.ConsultarLoteRpsRespostaListaNfse();
                nfsetipos.tcCompNfse[] compNfse = new nfsetipos.tcCompNfse[1];
                compNfse[0] = new nfsetipos.tcCompNfse();
                nfse_pelmetec_rtc.EnviarLoteRpsSincronoRespostaListaNfse origItem = (nfse_pelmetec_rtc.EnviarLoteRpsSincronoRespostaListaNfse)orig.Item;
                compNfse[0].Nfse = new nfsetipos.tcNfse();
                // The version is fixed at 2.00 regardless of the reply.
                compNfse[0].Nfse.versao = "2.00";
                compNfse[0].Nfse.InfNfse = new nfsetipos.tcInfNfse();
                /// apenas a tag Nfse é utilizada na interface (ver interface ConsultarLoteRpsResposta)
                nfse_pelmetec_rtc.tcInfNfse nfseOrig = origItem.CompNfse.Nfse.InfNfse;
                nfsetipos.tcInfNfse nfseDest = compNfse[0].Nfse.InfNfse;
                ConverteNfse(nfseOrig, nfseDest);
                ((nfsetipos.ConsultarLoteRpsRespostaListaNfse)dest.Item).CompNfse = compNfse;
            }

            return dest;
        }
        #endregion

        #region Conversao de BeltaroConsultarLoteRpsEnvio para ConsultarLoteRpsEnvio
        /// <summary>
        /// Copies provider identity, protocol and credentials into the ABRASF lot query, with
        /// Usuario again going into FraseSecreta.
        /// </summary>
        public ConsultarLoteRpsEnvio ConverteConsultarLoteRpsEnvio(BeltaroConsultarLoteRpsEnvio orig)
        {
            ConsultarLoteRpsEnvio envio = new ConsultarLoteRpsEnvio();

            envio.Prestador = new tcIdentificacaoPrestador();
            envio.Prestador.CpfCnpj = new tcCpfCnpj();
            // conversao para interface ABRASF
            envio.Prestador.CpfCnpj.ItemElementName = orig.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cnpj ? nfse_pelmetec_rtc.ItemChoiceType.Cnpj : nfse_pelmetec_rtc.ItemChoiceType.Cpf;
            envio.Prestador.CpfCnpj.Item = orig.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item;
            envio.Prestador.InscricaoMunicipal = orig.ConsultarLoteRpsEnvio.Prestador.InscricaoMunicipal;
            envio.Protocolo = orig.ConsultarLoteRpsEnvio.Protocolo;
            envio.Prestador.FraseSecreta = orig.Credenciais.Usuario;
            envio.Prestador.Senha = orig.Credenciais.Senha;

            return envio;
        }
        #endregion

        #region Conversao de ConsultarLoteRpsResposta para tcNfse
        /// <summary>
        /// Situacao is copied as given. The type checks are two separate if statements, so a
        /// ListaMensagemRetorno item runs the first branch and then fails both later tests. For an
        /// NFS-e list only CompNfse[0] is converted, so a reply with three notes yields one.
        /// </summary>
        public nfsetipos.ConsultarLoteRpsResposta ConverteConsultarLoteRpsResposta(nfse_pelmetec_rtc.ConsultarLoteRpsResposta orig)
        {
            nfsetipos.ConsultarLoteRpsResposta dest = new nfsetipos.ConsultarLoteRpsResposta();
            dest.Situacao = orig.Situacao;
            nfsecomum.Log.WriteLine(orig.Item.GetType().Name);
            if (orig.Item.GetType() == typeof(nfse_pelmetec_rtc.ListaMensagemRetorno))
            {
                dest.Item = new nfsetipos.ListaMensagemRetorno();
                ConverteListaMensagemRetorno((nfse_pelmetec_rtc.ListaMensagemRetorno)orig.Item, (nfsetipos.ListaMensagemRetorno)dest.Item);
            }
            if (orig.Item.GetType() == typeof(nfse_pelmetec_rtc.ListaMensagemRetornoLote))
            {
                dest.Item = new nfsetipos.ListaMensagemRetorno();
                ConverteListaMensagemRetornoLote((nfse_pelmetec_rtc.ListaMensagemRetornoLote)orig.Item, (nfsetipos.ListaMensagemRetorno)dest.Item);
            }
            else if (orig.Item.GetType() == typeof(nfse_pelmetec_rtc.ConsultarLoteRpsRespostaListaNfse))
            {
                dest.Item = new nfsetipos.ConsultarLoteRpsRespostaListaNfse();
                nfsetipos.tcCompNfse[] compNfse = new nfsetipos.tcCompNfse[1];
                compNfse[0] = new nfsetipos.tcCompNfse();
                nfse_pelmetec_rtc.ConsultarLoteRpsRespostaListaNfse origItem = (nfse_pelmetec_rtc.ConsultarLoteRpsRespostaListaNfse)orig.Item;
                compNfse[0].Nfse = new nfsetipos.tcNfse();
                compNfse[0].Nfse.versao = "2.00";
                compNfse[0].Nfse.InfNfse = new nfsetipos.tcInfNfse();
                /// apenas a tag Nfse é utilizada na interface (ver interface ConsultarLoteRpsResposta)
                nfse_pelmetec_rtc.tcInfNfse nfseOrig = origItem.CompNfse[0].Nfse.InfNfse;
                nfsetipos.tcInfNfse nfseDest = compNfse[0].Nfse.InfNfse;
                ConverteNfse(nfseOrig, nfseDest);
                ((nfsetipos.ConsultarLoteRpsRespostaListaNfse)dest.Item).CompNfse = compNfse;
            }
            return dest;
        }
        #endregion

        #region Conversao de BeltaroConsultarNfseRpsEnvio para ConsultarNfseRpsEnvio
        /// <summary>
        /// PadLeft(5, '0') yields the same five-character number as the loop in
        /// ConverteEnviarLoteRpsEnvio: 42 becomes 00042.
        /// </summary>
        public nfse_pelmetec_rtc.ConsultarNfseRpsEnvio ConverteConsultarNfseRpsEnvio(BeltaroConsultarNfseRpsEnvio orig)
        {
            nfse_pelmetec_rtc.ConsultarNfseRpsEnvio envio = new nfse_pelmetec_rtc.ConsultarNfseRpsEnvio();

            envio.Prestador = new tcIdentificacaoPrestador();
            envio.Prestador.CpfCnpj = new tcCpfCnpj();
            // conversao para interface ABRASF
            envio.Prestador.CpfCnpj.ItemElementName = orig.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cnpj ? nfse_pelmetec_rtc.ItemChoiceType.Cnpj : nfse_pelmetec_rtc.ItemChoiceType.Cpf;
            envio.Prestador.CpfCnpj.Item = orig.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.Item;
            envio.Prestador.InscricaoMunicipal = orig.ConsultarNfseRpsEnvio.Prestador.InscricaoMunicipal;
            envio.IdentificacaoRps = new tcIdentificacaoRps();
            envio.IdentificacaoRps.Numero = orig.ConsultarNfseRpsEnvio.IdentificacaoRps.Numero.PadLeft(5, '0');
            envio.IdentificacaoRps.Serie = orig.ConsultarNfseRpsEnvio.IdentificacaoRps.Serie;
            envio.IdentificacaoRps.Tipo = orig.ConsultarNfseRpsEnvio.IdentificacaoRps.Tipo;
            envio.Prestador.FraseSecreta = orig.Credenciais.Usuario;
            envio.Prestador.Senha = orig.Credenciais.Senha;

            return envio;
        }
        #endregion

        #region Conversao de ConsultarNfseRpsResposta para tcNfse
        /// <summary>
        /// Fills Item from either a message list or a single CompNfse; the two checks are
        /// independent ifs, and an Item of any other type leaves dest.Item null.
        /// </summary>
        public nfsetipos.ConsultarNfseRpsResposta ConverteConsultarNfseRpsResposta(
                                            nfse_pelmetec_rtc.ConsultarNfseRpsResposta orig)
        {
            // montar resposta no tipo esperado pelo pacote de interface do fornecedor
            nfsetipos.ConsultarNfseRpsResposta dest = new nfsetipos.ConsultarNfseRpsResposta();
            Log.WriteLine("Ana " + orig.Item.GetType().ToString());
            // Verifica se o tipo da resposta do plugin é de lista de mensagens
            if (orig.Item.GetType() == typeof(nfse_pelmetec_rtc.ListaMensagemRetorno))
            {
                dest.Item = new nfsetipos.ListaMensagemRetorno();
                ConverteListaMensagemRetorno((nfse_pelmetec_rtc.ListaMensagemRetorno)orig.Item,
                                            (nfsetipos.ListaMensagemRetorno)dest.Item);
            }
            // Verifica se o tipo da resposta do plugin é tcCompNFSe
            if (orig.Item.GetType() == typeof(nfse_pelmetec_rtc.tcCompNfse))
            {
                nfsetipos.tcCompNfse compNfse = new nfsetipos.tcCompNfse();

                compNfse.Nfse = new nfsetipos.tcNfse();
                compNfse.Nfse.InfNfse = new nfsetipos.tcInfNfse();
                nfse_pelmetec_rtc.tcInfNfse nfseOrig = ((nfse_pelmetec_rtc.tcCompNfse)orig.Item).Nfse.InfNfse;
                nfsetipos.tcInfNfse nfseDest = compNfse.Nfse.InfNfse;
                
                // Processa o XML do retorno e converte para o layout de entrada do integrador (nf-servicecs.xsd)
                ConverteNfse(nfseOrig, nfseDest);
                compNfse.Nfse.versao = "2.00"; // conforme schema de entrada do nf-service

                dest.Item = compNfse;
            }

            return dest;
        }
        #endregion

        #region Conversao de ConsultarNfseFaixaResposta
        /// <summary>
        /// Same shape as the lot conversion: either the messages or the first CompNfse of the list,
        /// with further notes dropped and Item null for any other type.
        /// </summary>
        public nfsetipos.ConsultarNfseFaixaResposta ConverteConsultarNfseResposta(nfse_pelmetec_rtc.ConsultarNfseFaixaResposta orig)
        {
            nfsetipos.ConsultarNfseFaixaResposta dest = new nfsetipos.ConsultarNfseFaixaResposta();
            if (orig.Item.GetType() == typeof(nfse_pelmetec_rtc.ListaMensagemRetorno))
            {
                dest.Item = new nfsetipos.ListaMensagemRetorno();
                ConverteListaMensagemRetorno((nfse_pelmetec_rtc.ListaMensagemRetorno)orig.Item, (nfsetipos.ListaMensagemRetorno)dest.Item);
            }
            if (orig.Item.GetType() == typeof(nfse_pelmetec_rtc.ConsultarNfseFaixaRespostaListaNfse))
            {
                dest.Item = new nfsetipos.ConsultarNfseFaixaRespostaListaNfse();
                nfsetipos.tcCompNfse[] compNfse = new nfsetipos.tcCompNfse[1];
                compNfse[0] = new nfsetipos.tcCompNfse();
                nfse_pelmetec_rtc.ConsultarNfseFaixaRespostaListaNfse origItem = (nfse_pelmetec_rtc.ConsultarNfseFaixaRespostaListaNfse)orig.Item;
                compNfse[0].Nfse = new nfsetipos.tcNfse();
                compNfse[0].Nfse.versao = "2.00";
                compNfse[0].Nfse.InfNfse = new nfsetipos.tcInfNfse();
                nfse_pelmetec_rtc.tcInfNfse nfseOrig = origItem.CompNfse[0].Nfse.InfNfse;
                nfsetipos.tcInfNfse nfseDest = compNfse[0].Nfse.InfNfse;
                ConverteNfse(nfseOrig, nfseDest);
                ((nfsetipos.ConsultarNfseFaixaRespostaListaNfse)dest.Item).CompNfse = compNfse;
            }
            return dest;
        }
        #endregion

        #region Conversao de BeltaroCancelarNfseEnvio para CancelarNfseEnvio
        /// <summary>
        /// Builds the cancellation request. The NFS-e number loses its first seven characters:
        /// ABCDEFG123 becomes 123, exactly seven characters give an empty string, and fewer throw
        /// ArgumentOutOfRangeException. CodigoCancelamentoSpecified is set true, so the code is
        /// written even when it is zero.
        /// </summary>
        public nfse_pelmetec_rtc.CancelarNfseEnvio ConverteCancelarNfseEnvio(BeltaroCancelarNfseEnvio orig)
        {
            nfse_pelmetec_rtc.CancelarNfseEnvio envio = new nfse_pelmetec_rtc.CancelarNfseEnvio();
            nfsetipos.tcInfPedidoCancelamento origPedido = orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento;

            envio.Pedido = new nfse_pelmetec_rtc.tcPedidoCancelamento();
            envio.Pedido.InfPedidoCancelamento = new nfse_pelmetec_rtc.tcInfPedidoCancelamento();
            nfse_pelmetec_rtc.tcInfPedidoCancelamento destPedido = envio.Pedido.InfPedidoCancelamento;
            destPedido.Id = origPedido.Id;
            destPedido.IdentificacaoNfse = new nfse_pelmetec_rtc.tcIdentificacaoNfse();
            destPedido.IdentificacaoNfse.CpfCnpj = new nfse_pelmetec_rtc.tcCpfCnpj();
            // conversao para interface ABRASF
            destPedido.IdentificacaoNfse.CpfCnpj.ItemElementName = origPedido.IdentificacaoNfse.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cnpj ? nfse_pelmetec_rtc.ItemChoiceType.Cnpj : nfse_pelmetec_rtc.ItemChoiceType.Cpf;
            destPedido.IdentificacaoNfse.CpfCnpj.Item = origPedido.IdentificacaoNfse.CpfCnpj.Item;
            destPedido.IdentificacaoNfse.InscricaoMunicipal = origPedido.IdentificacaoNfse.InscricaoMunicipal;
            destPedido.IdentificacaoNfse.Numero = origPedido.IdentificacaoNfse.Numero.Substring(7);
            destPedido.IdentificacaoNfse.CodigoMunicipio = origPedido.IdentificacaoNfse.CodigoMunicipio;
            destPedido.CodigoCancelamento = origPedido.CodigoCancelamento;
            destPedido.CodigoCancelamentoSpecified = true;

            return envio;
        }
        #endregion

        #region Conversao de CancelarNfseResposta
        /// <summary>
        /// Converts a cancellation reply into either converted messages or a RetCancelamento built
        /// from NfseCancelamento[0]. The document kind is tagged Cnpj whatever the reply said, and
        /// every T is removed from the number: T123 becomes 123.
        /// </summary>
        public nfsetipos.CancelarNfseResposta ConverteCancelarNfseResposta(nfse_pelmetec_rtc.CancelarNfseResposta orig)
        {
            nfsetipos.CancelarNfseResposta dest = new nfsetipos.CancelarNfseResposta();
            if (orig.Item.GetType() == typeof(nfse_pelmetec_rtc.ListaMensagemRetorno))
            {
                dest.Item = new nfsetipos.ListaMensagemRetorno();
                ConverteListaMensagemRetorno((nfse_pelmetec_rtc.ListaMensagemRetorno)orig.Item, (nfsetipos.ListaMensagemRetorno)dest.Item);
            }
            if (orig.Item.GetType() == typeof(nfse_pelmetec_rtc.tcRetCancelamento))
            {
                nfse_pelmetec_rtc.tcRetCancelamento retOrig = (nfse_pelmetec_rtc.tcRetCancelamento)orig.Item;
                nfsetipos.RetCancelamento retDest = new nfsetipos.RetCancelamento();
                retDest.NfseCancelamento = new nfsetipos.tcCancelamentoNfse[1];
                retDest.NfseCancelamento[0] = new nfsetipos.tcCancelamentoNfse();
                retDest.NfseCancelamento[0].versao = retOrig.NfseCancelamento[0].versao;

                nfsetipos.tcConfirmacaoCancelamento confirmacaoDest = new nfsetipos.tcConfirmacaoCancelamento();
                nfse_pelmetec_rtc.tcCancelamentoNfse cancelamentoOrig = retOrig.NfseCancelamento[0];
                nfse_pelmetec_rtc.tcConfirmacaoCancelamento confirmacaoOrig = cancelamentoOrig.Confirmacao;
                confirmacaoDest.Pedido = new nfsetipos.tcPedidoCancelamento();
                confirmacaoDest.Pedido.InfPedidoCancelamento = new nfsetipos.tcInfPedidoCancelamento();
                confirmacaoDest.Pedido.InfPedidoCancelamento.Id = confirmacaoOrig.Pedido.InfPedidoCancelamento.Id;
                confirmacaoDest.Pedido.InfPedidoCancelamento.CodigoCancelamento = confirmacaoOrig.Pedido.InfPedidoCancelamento.CodigoCancelamento;
                confirmacaoDest.Pedido.InfPedidoCancelamento.CodigoCancelamentoSpecified = true;
                confirmacaoDest.Pedido.InfPedidoCancelamento.IdentificacaoNfse = new nfsetipos.tcIdentificacaoNfse();
                confirmacaoDest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj = new nfsetipos.tcCpfCnpj();
                confirmacaoDest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.ItemElementName = nfsetipos.ItemChoiceType.Cnpj;
                confirmacaoDest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item = confirmacaoOrig.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item;
                confirmacaoDest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal = confirmacaoOrig.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal;
                confirmacaoDest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio = confirmacaoOrig.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio;
                confirmacaoDest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero = confirmacaoOrig.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero.Replace("T", "");
                confirmacaoDest.DataHora = confirmacaoOrig.DataHora;
                retDest.NfseCancelamento[0].Confirmacao = confirmacaoDest;
                dest.Item = retDest;
            }
            return dest;
        }
        #endregion

        #region Conversao de mensagens e Nfse
        /// <summary>
        /// A null or empty message array becomes a single E98 entry pointing at the integrator log,
        /// so the caller gets at least one message.
        /// </summary>
        private void ConverteListaMensagemRetorno(nfse_pelmetec_rtc.ListaMensagemRetorno orig, nfsetipos.ListaMensagemRetorno dest)
        {
            if (orig.MensagemRetorno == null || orig.MensagemRetorno.Length == 0)
            {
                dest.MensagemRetorno = new nfsetipos.tcMensagemRetorno[1];
                dest.MensagemRetorno[0] = new nfsetipos.tcMensagemRetorno();
                dest.MensagemRetorno[0].Codigo = "E98";
                dest.MensagemRetorno[0].Mensagem = "Verificar log do integrador: erro no retorno da prefeitura";
            }
            else
            {
                dest.MensagemRetorno = new nfsetipos.tcMensagemRetorno[orig.MensagemRetorno.Length];
                for (int cont = 0; cont < orig.MensagemRetorno.Length; cont++)
                {
                    dest.MensagemRetorno[cont] = new nfsetipos.tcMensagemRetorno();
                    // L19 from the service is reported as E10; other codes pass through unchanged.
                    if (orig.MensagemRetorno[cont].Codigo == "L19")
                        dest.MensagemRetorno[cont].Codigo = "E10";
                    else
                        dest.MensagemRetorno[cont].Codigo = orig.MensagemRetorno[cont].Codigo;

                    // A code with an empty (not null) message is reported as E99, with the code
                    // from its fifth character on as the text: E12 texto gives the message texto.
                    // This test reads the original code, so L19 with an empty message also lands
                    // here, and any code shorter than four characters makes Substring throw.
                    if (orig.MensagemRetorno[cont].Codigo != "" && orig.MensagemRetorno[cont].Mensagem == "")
                    {
                        dest.MensagemRetorno[cont].Codigo = "E99";
                        dest.MensagemRetorno[cont].Mensagem = orig.MensagemRetorno[cont].Codigo.Substring(4);
                    }
                    else
                    {
                        dest.MensagemRetorno[cont].Mensagem = orig.MensagemRetorno[cont].Mensagem;
                    }
                    dest.MensagemRetorno[cont].Correcao = orig.MensagemRetorno[cont].Correcao;
                }
            }
        }

        /// <summary>
        /// Unlike ConverteListaMensagemRetorno, an empty list returns without adding an E98 entry
        /// and leaves dest.MensagemRetorno unset; codes are not mapped and Correcao is not copied.
        /// </summary>
        private void ConverteListaMensagemRetornoLote(nfse_pelmetec_rtc.ListaMensagemRetornoLote orig, nfsetipos.ListaMensagemRetorno dest)
        {
            if (orig.MensagemRetorno == null || orig.MensagemRetorno.Length == 0)
                return;

            dest.MensagemRetorno = new nfsetipos.tcMensagemRetorno[orig.MensagemRetorno.Length];
            for (int cont = 0; cont < orig.MensagemRetorno.Length; cont++)
            {
                dest.MensagemRetorno[cont] = new nfsetipos.tcMensagemRetorno();
                dest.MensagemRetorno[cont].Codigo = orig.MensagemRetorno[cont].Codigo;
                dest.MensagemRetorno[cont].Mensagem = orig.MensagemRetorno[cont].Mensagem;
            }
        }

        /// <summary>
        /// Copies one NFS-e from the service types into the interface types. Every T and P anywhere
        /// in Id and Numero becomes 0: T000123 becomes 0000123. A null Id, Numero or
        /// PrestadorServico throws. The declaration part is optional; without it the method stops
        /// after header, values, provider address and generating body.
        /// </summary>
        private void ConverteNfse(nfse_pelmetec_rtc.tcInfNfse nfseOrig, nfsetipos.tcInfNfse nfseDest)
        {
            nfseDest.Id = nfseOrig.Id.Replace("T", "0");
            nfseDest.Id = nfseDest.Id.Replace("P", "0");
            nfseDest.Numero = nfseOrig.Numero.Replace("T", "0");
            nfseDest.Numero = nfseDest.Numero.Replace("P", "0");
            nfseDest.CodigoVerificacao = nfseOrig.CodigoVerificacao;
            nfseDest.DataEmissao = nfseOrig.DataEmissao;
            // NfseSubstituida and OutrasInformacoes are cleared so they are not passed on.
            nfseDest.NfseSubstituida = null;
            nfseDest.OutrasInformacoes = null;
            if (nfseOrig.ValoresNfse != null)
            {
                nfseDest.ValoresNfse = new nfsetipos.tcValoresNfse();
                nfseDest.ValoresNfse.BaseCalculo = nfseOrig.ValoresNfse.BaseCalculo;
                nfseDest.ValoresNfse.BaseCalculoSpecified = nfseOrig.ValoresNfse.BaseCalculoSpecified;
                nfseDest.ValoresNfse.Aliquota = nfseOrig.ValoresNfse.Aliquota;
                nfseDest.ValoresNfse.AliquotaSpecified = nfseOrig.ValoresNfse.AliquotaSpecified;
                nfseDest.ValoresNfse.ValorIss = nfseOrig.ValoresNfse.ValorIss;
                nfseDest.ValoresNfse.ValorIssSpecified = nfseOrig.ValoresNfse.ValorIssSpecified;
                nfseDest.ValoresNfse.ValorLiquidoNfse = nfseOrig.ValoresNfse.ValorLiquidoNfse;
            }
            nfseDest.ValorCredito = nfseOrig.ValorCredito;
            nfseDest.ValorCreditoSpecified = nfseOrig.ValorCreditoSpecified;

            // PrestadorServico must not be null. A missing or empty Complemento is left out.
            if (nfseOrig.PrestadorServico.Endereco != null)
            {
                nfseDest.EnderecoPrestadorServico = new nfsetipos.tcEndereco();
                nfseDest.EnderecoPrestadorServico.Endereco = nfseOrig.PrestadorServico.Endereco.Endereco;
                nfseDest.EnderecoPrestadorServico.Numero = nfseOrig.PrestadorServico.Endereco.Numero;
                if (!String.IsNullOrEmpty(nfseOrig.PrestadorServico.Endereco.Complemento))
                {
                    nfseDest.EnderecoPrestadorServico.Complemento = nfseOrig.PrestadorServico.Endereco.Complemento;
                }
                nfseDest.EnderecoPrestadorServico.Bairro = nfseOrig.PrestadorServico.Endereco.Bairro;
                nfseDest.EnderecoPrestadorServico.CodigoMunicipioSpecified = nfseOrig.PrestadorServico.Endereco.CodigoMunicipioSpecified;
                nfseDest.EnderecoPrestadorServico.CodigoMunicipio = nfseOrig.PrestadorServico.Endereco.CodigoMunicipio;
                nfseDest.EnderecoPrestadorServico.Uf = nfseOrig.PrestadorServico.Endereco.Uf;
                nfseDest.EnderecoPrestadorServico.CodigoPais = nfseOrig.PrestadorServico.Endereco.CodigoPais;
                nfseDest.EnderecoPrestadorServico.CodigoPaisSpecified = nfseOrig.PrestadorServico.Endereco.CodigoPaisSpecified;
                nfseDest.EnderecoPrestadorServico.Cep = nfseOrig.PrestadorServico.Endereco.Cep;
            }

            if (nfseOrig.OrgaoGerador != null)
            {
                nfseDest.OrgaoGerador = new nfsetipos.tcIdentificacaoOrgaoGerador();
                nfseDest.OrgaoGerador.CodigoMunicipio = nfseOrig.OrgaoGerador.CodigoMunicipio;
                nfseDest.OrgaoGerador.Uf = nfseOrig.OrgaoGerador.Uf;
            }

            if (nfseOrig.DeclaracaoPrestacaoServico == null)
                return;

            nfseDest.DeclaracaoPrestacaoServico = new nfsetipos.tcDeclaracaoPrestacaoServico();
            nfseDest.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico = new nfsetipos.tcInfDeclaracaoPrestacaoServico();
            nfsetipos.tcInfDeclaracaoPrestacaoServico declaracaoDest = nfseDest.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico;
            nfse_pelmetec_rtc.tcInfDeclaracaoPrestacaoServico declaracaoOrig = nfseOrig.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico;

            declaracaoDest.Rps = new nfsetipos.tcInfRps();
            declaracaoDest.Rps.IdentificacaoRps = new nfsetipos.tcIdentificacaoRps();
            declaracaoDest.Rps.IdentificacaoRps.Numero = declaracaoOrig.Rps.IdentificacaoRps.Numero;
            declaracaoDest.Rps.IdentificacaoRps.Serie = declaracaoOrig.Rps.IdentificacaoRps.Serie;
            declaracaoDest.Rps.IdentificacaoRps.Tipo = declaracaoOrig.Rps.IdentificacaoRps.Tipo;
            declaracaoDest.Rps.DataEmissao = declaracaoOrig.Rps.DataEmissao;
            // Status is set to 1 and RpsSubstituido cleared regardless of the source RPS.
            declaracaoDest.Rps.Status = 1;
            declaracaoDest.Rps.RpsSubstituido = null;
            declaracaoDest.Competencia = declaracaoOrig.Competencia;

            if (declaracaoOrig.Servico != null)
            {
                declaracaoDest.Servico = new nfsetipos.tcDadosServico();
                nfse_pelmetec_rtc.tcDadosServico servicoOrig = declaracaoOrig.Servico;
                nfsetipos.tcDadosServico servicoDest = declaracaoDest.Servico;
                if (servicoOrig.Valores != null)
                {
                    declaracaoDest.Servico.Valores = new nfsetipos.tcValoresDeclaracaoServico();
                    nfse_pelmetec_rtc.tcValoresDeclaracaoServico valoresOrig = servicoOrig.Valores;
                    nfsetipos.tcValoresDeclaracaoServico valoresDest = servicoDest.Valores;
                    valoresDest.ValorServicos = valoresOrig.ValorServicos;
                    valoresDest.ValorDeducoesSpecified = valoresOrig.ValorDeducoesSpecified;
                    valoresDest.ValorDeducoes = valoresOrig.ValorDeducoes;
                    valoresDest.ValorPisSpecified = valoresOrig.ValorPisSpecified;
                    valoresDest.ValorPis = valoresOrig.ValorPis;
                    valoresDest.ValorCofinsSpecified = valoresOrig.ValorCofinsSpecified;
                    valoresDest.ValorCofins = valoresOrig.ValorCofins;
                    valoresDest.ValorInssSpecified = valoresOrig.ValorInssSpecified;
                    valoresDest.ValorInss = valoresOrig.ValorInss;
                    valoresDest.ValorIrSpecified = valoresOrig.ValorIrSpecified;
                    valoresDest.ValorIr = valoresOrig.ValorIr;
                    valoresDest.ValorCsllSpecified = valoresOrig.ValorCsllSpecified;
                    valoresDest.ValorCsll = valoresOrig.ValorCsll;
                    valoresDest.OutrasRetencoesSpecified = valoresOrig.OutrasRetencoesSpecified;
                    valoresDest.OutrasRetencoes = valoresOrig.OutrasRetencoes;
                    valoresDest.ValorIssSpecified = valoresOrig.ValorIssSpecified;
                    valoresDest.ValorIss = valoresOrig.ValorIss;
                    valoresDest.AliquotaSpecified = valoresOrig.AliquotaSpecified;
                    valoresDest.Aliquota = valoresOrig.Aliquota;
                    valoresDest.DescontoIncondicionadoSpecified = valoresOrig.DescontoIncondicionadoSpecified;
                    valoresDest.DescontoIncondicionado = valoresOrig.DescontoIncondicionado;
                    valoresDest.DescontoCondicionadoSpecified = valoresOrig.DescontoCondicionadoSpecified;
                    valoresDest.DescontoCondicionado = valoresOrig.DescontoCondicionado;
                }
                servicoDest.IssRetido = servicoOrig.IssRetido;
                servicoDest.ItemListaServico = servicoOrig.ItemListaServico;
                servicoDest.CodigoCnaeSpecified = servicoOrig.CodigoCnaeSpecified;
                // Convert.ToInt32 turns a null CNAE into 0 and 0620100 into 620100; non-numeric
                // text throws FormatException.
                servicoDest.CodigoCnae = Convert.ToInt32(servicoOrig.CodigoCnae);
                servicoDest.CodigoTributacaoMunicipio = servicoOrig.CodigoTributacaoMunicipio;
                servicoDest.Discriminacao = servicoOrig.Discriminacao;
                servicoDest.CodigoMunicipio = servicoOrig.CodigoMunicipio;
                servicoDest.CodigoPais = servicoOrig.CodigoPais;
                servicoDest.ExigibilidadeISS = servicoOrig.ExigibilidadeISS;
                servicoDest.MunicipioIncidenciaSpecified = servicoOrig.MunicipioIncidenciaSpecified;
                servicoDest.MunicipioIncidencia = servicoOrig.MunicipioIncidencia;
                servicoDest.NumeroProcesso = servicoOrig.NumeroProcesso;
            }

            if (declaracaoOrig.Prestador != null)
            {
                declaracaoDest.Prestador = new nfsetipos.tcIdentificacaoPrestador();
                declaracaoDest.Prestador.CpfCnpj = new nfsetipos.tcCpfCnpj();
                // The provider document is tagged Cnpj without looking at the source kind, while
                // the tomador below keeps its kind.
                declaracaoDest.Prestador.CpfCnpj.ItemElementName = nfsetipos.ItemChoiceType.Cnpj;
                declaracaoDest.Prestador.CpfCnpj.Item = declaracaoOrig.Prestador.CpfCnpj.Item;
                declaracaoDest.Prestador.InscricaoMunicipal = declaracaoOrig.Prestador.InscricaoMunicipal;
            }

            if (declaracaoOrig.Tomador != null)
            {
                declaracaoDest.Tomador = new nfsetipos.tcDadosTomador();
                // A tomador in the source must have IdentificacaoTomador and CpfCnpj; either being
                // null throws on the next lines.
                declaracaoDest.Tomador.IdentificacaoTomador = new nfsetipos.tcIdentificacaoTomador();
                declaracaoDest.Tomador.IdentificacaoTomador.CpfCnpj = new nfsetipos.tcCpfCnpj();
                declaracaoDest.Tomador.IdentificacaoTomador.CpfCnpj.ItemElementName = declaracaoOrig.Tomador.IdentificacaoTomador.CpfCnpj.ItemElementName == nfse_pelmetec_rtc.ItemChoiceType.Cnpj ? nfsetipos.ItemChoiceType.Cnpj : nfsetipos.ItemChoiceType.Cpf;
                declaracaoDest.Tomador.IdentificacaoTomador.CpfCnpj.Item = declaracaoOrig.Tomador.IdentificacaoTomador.CpfCnpj.Item;
                declaracaoDest.Tomador.IdentificacaoTomador.InscricaoMunicipal = declaracaoOrig.Tomador.IdentificacaoTomador.InscricaoMunicipal;
                declaracaoDest.Tomador.RazaoSocial = declaracaoOrig.Tomador.RazaoSocial;
                if (declaracaoOrig.Tomador.Endereco != null)
                {
                    declaracaoDest.Tomador.Endereco = new nfsetipos.tcEndereco();
                    declaracaoDest.Tomador.Endereco.Endereco = declaracaoOrig.Tomador.Endereco.Endereco;
                    declaracaoDest.Tomador.Endereco.Numero = declaracaoOrig.Tomador.Endereco.Numero;
                    declaracaoDest.Tomador.Endereco.Complemento = declaracaoOrig.Tomador.Endereco.Complemento;
                    declaracaoDest.Tomador.Endereco.Bairro = declaracaoOrig.Tomador.Endereco.Bairro;
                    declaracaoDest.Tomador.Endereco.CodigoMunicipioSpecified = declaracaoOrig.Tomador.Endereco.CodigoMunicipioSpecified;
                    declaracaoDest.Tomador.Endereco.CodigoMunicipio = declaracaoOrig.Tomador.Endereco.CodigoMunicipio;
                    declaracaoDest.Tomador.Endereco.Uf = declaracaoOrig.Tomador.Endereco.Uf;
                    declaracaoDest.Tomador.Endereco.CodigoPaisSpecified = declaracaoOrig.Tomador.Endereco.CodigoPaisSpecified;
                    declaracaoDest.Tomador.Endereco.CodigoPais = declaracaoOrig.Tomador.Endereco.CodigoPais;
                    // A missing Cep stays null.
                    declaracaoDest.Tomador.Endereco.Cep = Convert.ToString(declaracaoOrig.Tomador.Endereco.Cep);
                }
                if (declaracaoOrig.Tomador.Contato != null)
                {
                    declaracaoDest.Tomador.Contato = new nfsetipos.tcContato();
                    declaracaoDest.Tomador.Contato.Email = declaracaoOrig.Tomador.Contato.Email;
                    declaracaoDest.Tomador.Contato.Telefone = declaracaoOrig.Tomador.Contato.Telefone;
                }
            }

            // Intermediario and ConstrucaoCivil are cleared before the regime and Simples flags
            // are copied.
            declaracaoDest.Intermediario = null;
            declaracaoDest.ConstrucaoCivil = null;
            declaracaoDest.RegimeEspecialTributacaoSpecified = declaracaoOrig.RegimeEspecialTributacaoSpecified;
            declaracaoDest.RegimeEspecialTributacao = declaracaoOrig.RegimeEspecialTributacao;
            declaracaoDest.OptanteSimplesNacional = declaracaoOrig.OptanteSimplesNacional;
            declaracaoDest.IncentivoFiscal = declaracaoOrig.IncentivoFiscal;
        }
        #endregion

        #region Conversao BeltaroConsultarNfseEnvio
        /// <summary>
        /// Builds the ABRASF range query from provider identity, range and page. Unlike the other
        /// request converters here, it sets neither FraseSecreta nor Senha.
        /// </summary>
        public nfse_pelmetec_rtc.ConsultarNfseFaixaEnvio ConverteConsultarNfseEnvio(BeltaroConsultarNfseEnvio orig)
        {
            nfse_pelmetec_rtc.ConsultarNfseFaixaEnvio envio = new nfse_pelmetec_rtc.ConsultarNfseFaixaEnvio();

            envio.Prestador = new tcIdentificacaoPrestador();
            envio.Prestador.CpfCnpj = new tcCpfCnpj();
            // conversao para interface ABRASF
            envio.Prestador.CpfCnpj.ItemElementName = orig.ConsultarNfseFaixaEnvio.Prestador.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cnpj ? nfse_pelmetec_rtc.ItemChoiceType.Cnpj : nfse_pelmetec_rtc.ItemChoiceType.Cpf;
            envio.Prestador.CpfCnpj.Item = orig.ConsultarNfseFaixaEnvio.Prestador.CpfCnpj.Item;
            envio.Prestador.InscricaoMunicipal = orig.ConsultarNfseFaixaEnvio.Prestador.InscricaoMunicipal;
            envio.Faixa = new nfse_pelmetec_rtc.ConsultarNfseFaixaEnvioFaixa();
            envio.Faixa.NumeroNfseInicial = orig.ConsultarNfseFaixaEnvio.Faixa.NumeroNfseInicial;
            envio.Faixa.NumeroNfseFinal = orig.ConsultarNfseFaixaEnvio.Faixa.NumeroNfseFinal;
            envio.Pagina = orig.ConsultarNfseFaixaEnvio.Pagina;

            return envio;
        }
        #endregion
        #endregion

        #region RESPOSTAS LOCAIS
        /// <summary>
        /// Builds a CompNfse fragment, without namespace or declaration, from a service reply.
        /// Numero, CodigoVerificacao, OptanteSimplesNacional and NfseSubstituida are matched by
        /// local name in any namespace, IdentificacaoRps and DataEmissao by qualified name. The
        /// first match of each is used, and a missing IdentificacaoRps, DataEmissao, Numero or
        /// CodigoVerificacao throws NullReferenceException.
        /// </summary>
        public static String MontaCompNfse(string respPrefeitura, string cnpj)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(respPrefeitura);
            XmlNodeList listNumero = doc.GetElementsByTagName("Numero", "*");
            XmlNodeList listCodigoVerificacao = doc.GetElementsByTagName("CodigoVerificacao", "*");
            XmlNodeList listIdentificacaoRps = doc.GetElementsByTagName("IdentificacaoRps");
            XmlNodeList listDataEmissao = doc.GetElementsByTagName("DataEmissao");
            XmlNodeList listOptanteSimplesNacional = doc.GetElementsByTagName("OptanteSimplesNacional", "*");
            XmlNodeList listNfseSubstituida = doc.GetElementsByTagName("NfseSubstituida", "*");
            string numeroRps, serieRps, tipoRps, dataEmissao;
            // Serie and Tipo are taken by position as the second and third children of
            // IdentificacaoRps, after Numero; XmlDocument drops whitespace-only text by default,
            // so indentation does not shift them. Fewer than three children throws.
            numeroRps = listIdentificacaoRps[0].ChildNodes[0].InnerText;
            serieRps = listIdentificacaoRps[0].ChildNodes[1].InnerText;
            tipoRps = listIdentificacaoRps[0].ChildNodes[2].InnerText;
            dataEmissao = listDataEmissao[0].InnerText;
            string numeroNota = "";
            // The raw first Numero is kept only when integrador_nfse.xml sets numeroNotaPrefeitura
            // to s for this CNPJ; otherwise retornaNumeroNfse normalizes it, turning T00123 into
            // 123.
            if (!CarregaParamNumeroNotaPrefeitura(cnpj))
            {
                numeroNota = retornaNumeroNfse(listNumero[0].InnerText);
            }
            else
                numeroNota = listNumero[0].InnerText;

            // IncentivoFiscal is written as 2 in every fragment built here.
            string incentivoFiscal = "2";
            // verifica se dataemissao esta sem T e hora
            if (dataEmissao.Length < 12)
                dataEmissao += "T00:00:00";

            // A DataEmissao shorter than twelve characters, such as a ten-character date alone,
            // got T00:00:00 appended above, and that one value fills both DataEmissao elements and
            // Competencia.
            string xmlRet = "<CompNfse><Nfse><InfNfse><Numero>" + numeroNota + "</Numero><CodigoVerificacao>" + listCodigoVerificacao[0].InnerText + "</CodigoVerificacao><DataEmissao>" + dataEmissao + "</DataEmissao>";
            if (listNfseSubstituida != null && listNfseSubstituida.Count > 0)
            {
                xmlRet += "<NfseSubstituida>" + listNfseSubstituida[0].InnerText + "</NfseSubstituida>";
            }
            xmlRet += "<DeclaracaoPrestacaoServico><InfDeclaracaoPrestacaoServico><Rps><IdentificacaoRps><Numero>" + numeroRps +
                "</Numero><Serie>" + serieRps + "</Serie><Tipo>" + tipoRps + "</Tipo></IdentificacaoRps><DataEmissao>" + dataEmissao + "</DataEmissao> <Status>1</Status></Rps><Competencia>" + dataEmissao + "</Competencia>";

            // OptanteSimplesNacional, like NfseSubstituida above, is written only when the reply
            // contains one.
            if (listOptanteSimplesNacional != null && listOptanteSimplesNacional.Count > 0)
                xmlRet += "<OptanteSimplesNacional>" + listOptanteSimplesNacional[0].InnerText + "</OptanteSimplesNacional>";

            xmlRet += "<IncentivoFiscal>" + incentivoFiscal + "</IncentivoFiscal>";

            xmlRet += "</InfDeclaracaoPrestacaoServico></DeclaracaoPrestacaoServico></InfNfse></Nfse></CompNfse>";
            return xmlRet;
        }
        /// <summary>
        /// Normalizes an NFS-e number. Text longer than eleven characters after trimming loses its
        /// first four characters (counted on the untrimmed text) and its leading zeros through
        /// long.Parse: ABCD00000000123 becomes 123. If int.Parse then fails, the first character is
        /// dropped and parsing retried: T00123 becomes 123. Empty text gives 0, and null throws at
        /// Trim.
        /// </summary>
        public static string retornaNumeroNfse(string numeroNfse)
        {
            int result = 0;
            if (numeroNfse.Trim().Length > 11)
            {
                numeroNfse = long.Parse(numeroNfse.Substring(4)).ToString();
            }
            if (numeroNfse != null && numeroNfse != "")
            {
                try
                {
                    result = int.Parse(numeroNfse);
                }
                catch
                {
                    // The retry also runs on overflow: 3000000000 does not fit an int, so its
                    // first digit is dropped and the result is 0. A second failure is not caught.
                    result = int.Parse(numeroNfse.Substring(1));
                }
            }
            return result.ToString();
        }
        /// <summary>
        /// Loads integrador_nfse.xml from the working directory on every call and expects the root
        /// element right after the first node, as when the file starts with an XML declaration.
        /// Under each child whose first element equals the CNPJ, later siblings named
        /// numeroNotaPrefeitura are read, and the last one found wins. Only the exact value s
        /// returns true; a missing file throws.
        /// </summary>
        public static bool CarregaParamNumeroNotaPrefeitura(string cnpj)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load("integrador_nfse.xml");
            XmlNode raiz = doc.FirstChild.NextSibling;
            string numeroNotaPrefeitura = "";
            foreach (XmlNode nodeCNPJ in raiz)
            {
                XmlNode primeiroFilho = nodeCNPJ.FirstChild;
                if (primeiroFilho.InnerText.Equals(cnpj))
                {
                    primeiroFilho = primeiroFilho.NextSibling;
                    while (primeiroFilho != null)
                    {
                        if (primeiroFilho.LocalName.Equals("numeroNotaPrefeitura")) numeroNotaPrefeitura = primeiroFilho.InnerText;
                        primeiroFilho = primeiroFilho.NextSibling;
                    }
                }
            }
            return numeroNotaPrefeitura.Equals("s");
        }

        /// <summary>
        /// Values 0 and 2 return false at once. For any other value, 1 and 3 included, the tomador
        /// alone decides: no tomador gives false, a CpfCnpj longer than eleven characters gives
        /// true, anything else false. Example: tpRetPisCofins 3 with a 14-digit tomador document
        /// gives true; with an 11-digit CPF it gives false.
        /// </summary>
        private static bool DeveReterPisCofins(nfsetipos.tcInfDeclaracaoPrestacaoServico declaracaoOrig)
        {
            // Setar a condição PIS/COFINS/CSRF
            bool reterPisCofins = false;

            // A null tpRetPisCofins throws here. BeltaroEnviarLoteRps rejects empty values before
            // conversion reaches this point.
            if (declaracaoOrig.Servico.tpRetPisCofins.Equals("0") || declaracaoOrig.Servico.tpRetPisCofins.Equals("2"))
                return false;

            if (declaracaoOrig.Servico.tpRetPisCofins.Equals("1") || declaracaoOrig.Servico.tpRetPisCofins.Equals("3")) // Reter PIS/Cofins: 1 = Sim ou 3 = Sim e CSLL
            {
                nfsecomum.Log.WriteLine("tpRetPisCofins: " + declaracaoOrig.Servico.tpRetPisCofins);
                // This value is replaced by the tomador check below; of this branch only the log
                // line has a lasting effect.
                reterPisCofins = true;
            }

            nfsetipos.tcDadosTomador tomador = declaracaoOrig.Tomador;
            if (tomador == null)
            {
                nfsecomum.Log.WriteLine("Tomador nulo ou seja não enviado");
                return false;
            }

            if (tomador.IdentificacaoTomador != null && tomador.IdentificacaoTomador.CpfCnpj != null && tomador.IdentificacaoTomador.CpfCnpj.Item != null && tomador.IdentificacaoTomador.CpfCnpj.Item.Length > 11)
            {
                nfsecomum.Log.WriteLine("Tomador é Pessoa Jurídica!!!");
                reterPisCofins = true;
            }
            else
            {
                nfsecomum.Log.WriteLine("Tomador é Pessoa Física!!!");
                reterPisCofins = false;
            }

            return reterPisCofins;
        }

        /// <summary>
        /// Método para validar Tipo de Tributação
        /// </summary>
        /// <param name="resposta">Caso não for passado valor válido para campo [ tpRetPisCofins ] então esta variável será montada com XML resposta de Erro para o BeltaroDms</param>
        /// <returns>true - Valor para o campo [ tpRetPisCofins ], false - Valor para o campo [ tpRetPisCofins ] veio nulo ou vazio</returns>
        public static bool ValidaCampotpRetPisCofins(nfsetipos.BeltaroEnviarLoteRpsEnvio envio, ref string resposta)
        {
            // Checks ListaRps[0] only. A null or empty tpRetPisCofins puts the fixed E99 document
            // into resposta; a whitespace value passes and later reaches DeveReterPisCofins as a
            // value other than 0 or 2. A missing lot, RPS or Servico throws instead of returning
            // false.
            nfsetipos.EnviarLoteRpsEnvio enviarLoteRpsEnvio = envio.EnviarLoteRpsEnvio;
            // Acessando o conteúdo dos dados que foram enviados
            nfsetipos.tcInfRps origInfRps = enviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps;
            nfsetipos.tcInfDeclaracaoPrestacaoServico origInfDeclaracaoPrestacaoServico = enviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico;

            // Verifica se o campo veio nulo ou não foi enviado na tag
            if (String.IsNullOrEmpty(origInfDeclaracaoPrestacaoServico.Servico.tpRetPisCofins))
            {
                // monta mensagem de erro para o BeltaroDMs
                // Variável que será retornada para função caller
                resposta = RetornoErrotpRetPisCofins();
                return false;
            }
            else
            {
                return true;
            }
        }
        
        /// <summary>
        /// Returns the fixed E99 error for a missing tpRetPisCofins, with line breaks between
        /// elements and no XML declaration.
        /// </summary>
        public static string RetornoErrotpRetPisCofins()
        {
                return "<EnviarLoteRpsResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\">\n" +
                    "<ListaMensagemRetorno>\n" +
                    "<MensagemRetorno>\n" +
                    "<Codigo>E99</Codigo>\n" +
                    "<Mensagem>O campo obrigatório [ tpRetPisCofins ] não foi informado no XML enviado pelo BeltaroDMS ou está vazio!</Mensagem>\n" +
                    "<Correcao>Verifique os dados de envio, realize acerto ou atualização no BeltaroDMS para que seja enviado o campo obrigatório [ tpRetPisCofins ]</Correcao>\n" +
                    "</MensagemRetorno>\n" +
                    "</ListaMensagemRetorno>\n" +
                    "</EnviarLoteRpsResposta>";
        }

        #endregion

        #region METODOS UTILIZADOS LOCALMENTE
        /// <summary>
        /// Rewrites a raw service reply as text, then parses it to adjust one element. Order
        /// matters: an empty CodigoVerificacao is inserted in front of CodigoControle before
        /// CodigoControle is cut out, and the empty-element removals happen on the text before
        /// LoadXml. If the rewrites leave malformed XML, LoadXml throws.
        /// </summary>
        private string ConverteResposta(string resp, string letraAmbiente, string consulta)
        {
            // When Rps follows DeclaracaoPrestacaoServico directly, the content is wrapped in
            // InfDeclaracaoPrestacaoServico; every opening and closing tag is replaced, not only
            // the first pair.
            if (resp.Contains("<DeclaracaoPrestacaoServico><Rps"))
            {
                resp = resp.Replace("<DeclaracaoPrestacaoServico>", "<DeclaracaoPrestacaoServico><InfDeclaracaoPrestacaoServico>\n");
                resp = resp.Replace("</DeclaracaoPrestacaoServico>", "</InfDeclaracaoPrestacaoServico></DeclaracaoPrestacaoServico>\n");
            }
            // Example: with letraAmbiente T, <Numero>T0123 becomes <Numero>00123; a number whose
            // letter is followed by a digit other than 0 is left alone.
            resp = resp.Replace("<Numero>" + letraAmbiente + "0", "<Numero>00");
            resp = resp.Replace("<CodigoPais></CodigoPais>", "");
            // A ListaMensagemRetorno that does not open directly with MensagemRetorno gets one
            // MensagemRetorno wrapped around its whole content.
            if (resp.IndexOf("<ListaMensagemRetorno>") != -1 && resp.IndexOf("<ListaMensagemRetorno><MensagemRetorno>") == -1)
            {
                resp = resp.Replace("<ListaMensagemRetorno>", "<ListaMensagemRetorno>\n<MensagemRetorno>\n");
                resp = resp.Replace("</ListaMensagemRetorno>", "</MensagemRetorno>\n</ListaMensagemRetorno>\n");
            }
            // Every Nfse tag without attributes gets versao 2.00, and the following lines remove a
            // set of empty elements.
            resp = resp.Replace("<Nfse>", "<Nfse versao=\"2.00\">\n");
            resp = resp.Replace("<Numero></Numero>", "");
            resp = resp.Replace("<Complemento></Complemento>", "");
            resp = resp.Replace("<CodigoMunicipio></CodigoMunicipio>", "");
            // When no CodigoVerificacao exists, an empty one is placed before CodigoControle,
            // which is removed below, so the new element takes its place.
            if (!resp.Contains("<CodigoVerificacao>"))
            {
                resp = resp.Replace("<CodigoControle>", "<CodigoVerificacao></CodigoVerificacao>\n<CodigoControle>");
            }
            resp = resp.Replace("<Servico/>", "<Servico>\n");
            resp = resp.Replace("<CodigoTributacaoMunicipio></CodigoTributacaoMunicipio>", "");
            resp = resp.Replace("<MunicipioIncidencia></MunicipioIncidencia>", "");
            resp = resp.Replace("<NumeroProcesso></NumeroProcesso>", "");
            resp = resp.Replace("<Telefone></Telefone>", "");
            resp = resp.Replace("<Email></Email>", "");
            resp = resp.Replace("<Contato></Contato>", "");
            // ListaNfse tags are kept only for the ConsultarLoteRpsResposta and
            // ConsultarNfseResposta kinds.
            if (!consulta.Equals("ConsultarLoteRpsResposta") && !consulta.Equals("ConsultarNfseResposta"))
            {
                resp = resp.Replace("<ListaNfse>", "");
                resp = resp.Replace("</ListaNfse>", "");
            }

            // remove a tag CodigoControle
            int inicio = resp.IndexOf("<CodigoControle>");
            // Only the first CodigoControle element is cut, from its opening tag through its
            // closing tag; if either tag is missing, nothing is removed.
            int fim = resp.IndexOf("</CodigoControle>");
            if (inicio != -1 && fim != -1)
            {
                resp = resp.Substring(0, inicio) + resp.Substring(fim + "</CodigoControle>".Length);
            }
            // Fixed Senha and FraseSecreta elements are appended to the provider identification in
            // two layouts, one closing IdentificacaoPrestador before RazaoSocial and one closing
            // Prestador before Tomador, and Producao 2 goes before every closing
            // InfDeclaracaoPrestacaoServico.
            resp = resp.Replace("</IdentificacaoPrestador><RazaoSocial>", "<Senha>123456</Senha><FraseSecreta>123456</FraseSecreta></IdentificacaoPrestador><RazaoSocial>");
            resp = resp.Replace("</Prestador><Tomador>", "<Senha>123456</Senha><FraseSecreta>123456</FraseSecreta></Prestador><Tomador>");
            resp = resp.Replace("</InfDeclaracaoPrestacaoServico>", "<Producao>2</Producao></InfDeclaracaoPrestacaoServico>");

            // remove a tag Versao
            inicio = resp.IndexOf("<Versao>");
            // As with CodigoControle, only the first Versao element is removed.
            fim = resp.IndexOf("</Versao>");
            if (inicio != -1 && fim != -1)
            {
                resp = resp.Substring(0, inicio) + resp.Substring(fim + "</Versao>".Length);
            }

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(resp);
            if (doc != null)
            {
                // The third InscricaoMunicipal in document order is emptied; the indexer returns
                // null when there are fewer than three, and then the text from before parsing is
                // returned. The two Replace calls then drop the opening tag after
                // IdentificacaoTomador and the closing tag before RazaoSocial, wherever they
                // occur.
                XmlNodeList listInscricaoMunicipal = doc.GetElementsByTagName("InscricaoMunicipal");
                if (listInscricaoMunicipal[2] != null)
                {
                    listInscricaoMunicipal[2].InnerText = "";
                    resp = doc.OuterXml;
                    resp = resp.Replace("</IdentificacaoTomador><InscricaoMunicipal>", "</IdentificacaoTomador>");
                    resp = resp.Replace("</InscricaoMunicipal><RazaoSocial>", "<RazaoSocial>");
                }
            }
            return resp;
        }

        /// <summary>
        /// Builds the generic E99 error with Situacao 2, named after the operation:
        /// ConsultarLoteRps gives a ConsultarLoteRpsResposta root in the ABRASF namespace.
        /// </summary>
        private string XMLErro(string operacao)
        {
            return "<" + operacao + @"Resposta xmlns=""http://www.abrasf.org.br/nfse.xsd""><Situacao>2</Situacao><ListaMensagemRetorno><MensagemRetorno><Codigo>E99</Codigo><Mensagem>Erro acesso a prefeitura</Mensagem><Correcao>Verificar log do integrador</Correcao></MensagemRetorno></ListaMensagemRetorno></" + operacao + @"Resposta>";
        }

        /// <summary>
        /// Resposta de Cancelamento
        /// </summary>
        /// <param name="resposta"></param>
        /// <param name="RespostaCancelamento"></param>
        /// <returns></returns>
        public bool NotaCancelada(string resposta, ref string RespostaCancelamento)
        {
            // A ListaMensagemRetorno in any namespace means not cancelled. Otherwise the first
            // NfseCancelamento's inner XML is wrapped in a CancelarNfseResposta with versao 2.00
            // and true is returned; with neither element the result is false and
            // RespostaCancelamento keeps its value. Input that is not XML throws.
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(resposta);
            XmlNodeList list = doc.GetElementsByTagName("ListaMensagemRetorno", "*");
            if (list != null && list.Count > 0)
            {
                return false;
            }
            else
            {
                list = doc.GetElementsByTagName("NfseCancelamento", "*");
                if (list != null && list.Count > 0)
                {
                    // Nota já cancelada
                    RespostaCancelamento = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
                        "<CancelarNfseResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\">\n" +
                        " <RetCancelamento>\n" +
                        "  <NfseCancelamento versao=\"2.00\">\n" + list[0].InnerXml +
                        "\n  </NfseCancelamento>\n" +
                        " </RetCancelamento>\n" +
                        "</CancelarNfseResposta>";
                    return true;
                }

                else
                    return false;
            }
        }
        /// <summary>
        /// Builds a RetCancelamento confirmation locally from the request. The number goes through
        /// retornaNumeroNfse (T00123 becomes 123), the document is tagged Cnpj in every case,
        /// CodigoCancelamento is fixed at 2, and DataHora is the local clock without offset.
        /// </summary>
        private string MontaRetCancelamento(BeltaroCancelarNfseEnvio envio)
        {
            string numeroRps = envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero;
            string cnpj = envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item;
            string dataHora = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            string numeroNota = retornaNumeroNfse(numeroRps);
            string xml = "<RetCancelamento>\n" +
                " <NfseCancelamento versao=\"2.00\">\n" +
                "  <Confirmacao>\n" +
                "   <Pedido>\n" +
                "    <InfPedidoCancelamento>\n" +
                "     <IdentificacaoNfse>\n" +
                "      <Numero>" + numeroNota + "</Numero>\n" +
                "      <CpfCnpj>\n" +
                "        <Cnpj>" + cnpj + "</Cnpj>\n" +
                "      </CpfCnpj>\n" +
                "      <InscricaoMunicipal>" + envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal + "</InscricaoMunicipal>\n" +
                "      <CodigoMunicipio>" + envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio + "</CodigoMunicipio>\n" +
                "     </IdentificacaoNfse>\n" +
                "     <CodigoCancelamento>2</CodigoCancelamento>\n" +
                "    </InfPedidoCancelamento>\n" +
                "   </Pedido>\n" +
                "   <DataHora>" + dataHora + "</DataHora>\n" +
                "  </Confirmacao>\n" +
                " </NfseCancelamento>\n" +
                "</RetCancelamento>\n";
            return xml;
        }

        /// <summary>
        /// ParseExact with the invariant culture requires the text to match inputFormat exactly,
        /// else it throws FormatException. The result carries no offset or fractional seconds; with
        /// input format dd/MM/yyyy the time part comes out as T00:00:00.
        /// </summary>
        public static string FormatDateTime(string originalString, string inputFormat)
        {
            DateTime dtConvert = DateTime.ParseExact(originalString, inputFormat, CultureInfo.InvariantCulture);
            return dtConvert.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The XPath takes the first erro/codigo and erro/descricao anywhere in the sped.fazenda
        /// namespace. If either is missing, SelectSingleNode returns null and InnerText throws;
        /// empty values leave cod and desc as the caller set them.
        /// </summary>
        public static void RetornaCodDescricao(string xml, ref string cod, ref string desc)
        {

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("ns", "http://www.sped.fazenda.gov.br/nfse");
            string codigo = doc.SelectSingleNode("//ns:erro/ns:codigo", nsmgr).InnerText;
            String descricao = doc.SelectSingleNode("//ns:erro/ns:descricao", nsmgr).InnerText;

            if (!String.IsNullOrEmpty(codigo))
                cod = codigo;
            if (!String.IsNullOrEmpty(descricao))
                desc = descricao;
        }
        /// <summary>
        /// Writes the protocol into a file named cnpj.numero.serie under Controle, overwriting an
        /// earlier file with that name. Every exception is logged and not thrown, so the caller
        /// cannot tell whether the write succeeded.
        /// </summary>
        private void SalvaArquivoProtocolo(String Protocolo, String cnpj, nfsetipos.tcIdentificacaoRps rps)
        {
            string Caminho = "";
            try
            {
                Caminho = @"Controle\";

                if (!Directory.Exists(Caminho))
                {
                    Directory.CreateDirectory(Caminho);
                }

                StreamWriter sw;

                // CaminhoNaPasta rejects names that resolve outside the folder; that exception is
                // also caught below.
                Caminho = CaminhoNaPasta(Caminho, cnpj + "." + rps.Numero + "." + rps.Serie);
                sw = new StreamWriter(Caminho);
                sw.WriteLine(Protocolo);
                sw.Close();
                Log.WriteLine("Protocolo [ " + Protocolo + " ] salvo com sucesso no arquivo: " + Caminho);
            }
            catch (Exception ex)
            {
                Log.WriteLine("Erro em (SalvaArquivoProtocolo): " + ex.Message);
                Log.WriteLine("Tentou salvar arquivo em: " + Caminho);
            }
        }

        /// <summary>
        /// StreamWriter overwrites an existing file, so a repeated key replaces the stored reply;
        /// the name goes through CaminhoNaPasta, and any failure propagates to the caller.
        /// </summary>
        private void GravaRetornoConsultarLote(string resposta, string chave)
        {
            StreamWriter sw = new StreamWriter(CaminhoNaPasta("lotes", chave));
            sw.WriteLine(resposta);
            sw.Close();
        }

        private static string CaminhoNaPasta(string pasta, string nome)
        {
            // The folder path gets exactly one trailing separator, so a sibling such as lotes2
            // cannot pass the prefix test for lotes. Example: pasta lotes and nome 111.57 resolve
            // to the lotes folder of the current directory plus 111.57.
            string baseCompleta = Path.GetFullPath(pasta).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string caminho = Path.GetFullPath(Path.Combine(baseCompleta, nome));
            // A name containing .. or a rooted path resolves outside the folder and throws
            // UnauthorizedAccessException; the prefix comparison ignores case.
            if (!caminho.StartsWith(baseCompleta, StringComparison.OrdinalIgnoreCase))
                throw new UnauthorizedAccessException("Caminho fora da pasta " + pasta + ": " + nome);
            return caminho;
        }

        /// <summary>
        /// Overload for callers that do not need the situacao value.
        /// </summary>
        private string retornaMesagemRetorno(string resp)
        {
            string situacao = "";
            return retornaMesagemRetorno(resp, ref situacao);
        }
        /// <summary>
        /// Collects every MensagemRetorno in any namespace into a flat string of MensagemRetorno
        /// elements with Codigo, Mensagem and Correcao, left empty where a child is missing. Code
        /// E221 sets situacao to 2, otherwise situacao is left unchanged. No MensagemRetorno at all
        /// gives the fixed 9999 message.
        /// </summary>
        private string retornaMesagemRetorno(string resp, ref string situacao)
        {
            string resposta = "";

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(resp);
            XmlNodeList list = doc.GetElementsByTagName("MensagemRetorno", "*");
            if (list != null && list.Count > 0)
            {
                // An empty MensagemRetorno element has no FirstChild, so this line throws
                // NullReferenceException.
                string strFirstChild = list[0].FirstChild.Value;

                XmlNodeList nodeList = doc.GetElementsByTagName("MensagemRetorno", "*");
                if (nodeList != null && nodeList.Count > 0)
                {
                    for (int cont = 0; cont < nodeList.Count; cont++)
                    {
                        XmlNode xmlNode = nodeList[cont];
                        string codigo = "";
                        string mensagem = "";
                        string correcao = "";
                        foreach (XmlNode node in xmlNode.ChildNodes)
                        {
                            if (node.LocalName.Equals("Codigo")) codigo = node.InnerText;
                            else if (node.LocalName.Equals("Mensagem")) mensagem = node.InnerText;
                            else if (node.LocalName.Equals("Correcao")) correcao = node.InnerText;
                        }
                        resposta += "<MensagemRetorno><Codigo>" + codigo + "</Codigo><Mensagem>" + mensagem + "</Mensagem><Correcao>" + correcao + "</Correcao></MensagemRetorno>";
                        if (codigo.Equals("E221")) situacao = "2";
                    }
                }
                return resposta;
            }
            else
                return "<MensagemRetorno><Codigo>9999</Codigo><Mensagem>Erro XML retorno. N�o foi encontrada lista de erros!</Mensagem><Correcao>Verificar Log de resposta da prefeitura</Correcao></MensagemRetorno>";
        }
        /// <summary>
        /// Lê o arquivo com a resposta da prefeitura gravado na pasta lotes
        /// </summary>
        private string LeArquivoConsultarloteRpsResposta(string cnpj, string protocolo)
        {
            // The key is cnpj.protocolo, the same form GravaRetornoConsultarLote receives: 111 and
            // 57 read lotes/111.57. Lines are joined without separators.
            string chave = cnpj + "." + protocolo;
            string xmlCompleto = "";
            try
            {
                StreamReader sr = new StreamReader(CaminhoNaPasta("lotes", chave));
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    xmlCompleto += line;
                }
                sr.Close();
                return xmlCompleto;
            }
            catch
            {
                // Any failure, such as a missing file or a name rejected by CaminhoNaPasta,
                // becomes a ConsultarLoteRpsResposta with Situacao 3 and code 99; the query
                // methods recognize it by its Situacao text and rename its root.
                return "<ConsultarLoteRpsResposta><Situacao>3</Situacao><ListaMensagemRetorno><MensagemRetorno><Codigo>99</Codigo><Mensagem>Arquivo " + chave + " n�o encontrado na pasta lotes!</Mensagem><Correcao></Correcao></MensagemRetorno></ListaMensagemRetorno></ConsultarLoteRpsResposta>";
            }
        }
        #endregion
    }
}
