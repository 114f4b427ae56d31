using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using nfsecomum;
using nfsetipos;
using plugins;
using prefeitura;
using Xunit;
using abrasf = nfse_pelmetec_rtc;

/// <summary>
/// The operations as the integrator calls them, against the city's stand-in on a free loopback port.
/// </summary>
public class OperacoesTests : TesteNaPasta
{
    readonly ServicoPrefeitura prefeitura;
    readonly string url;

    public OperacoesTests()
    {
        TcpListener livre = new TcpListener(IPAddress.Loopback, 0);
        livre.Start();
        url = "http://127.0.0.1:" + ((IPEndPoint)livre.LocalEndpoint).Port + "/";
        livre.Stop();
        prefeitura = new ServicoPrefeitura(url);
        prefeitura.Inicia();
    }

    public override void Dispose()
    {
        prefeitura.Para();
        base.Dispose();
    }

    string Envia(BeltaroEnviarLoteRpsEnvio envio, string endereco)
    {
        string resposta = null;
        // The third argument is passed as null, and the result comes back only through the ref
        // string.
        Integrador.BeltaroEnviarLoteRps(envio, endereco, null, ref resposta);
        return resposta;
    }

    string EnviaExemplo()
    {
        return Envia(Exemplo<BeltaroEnviarLoteRpsEnvio>("EnviarLoteRps.xml"), url);
    }

    string ConsultaLote(string protocolo)
    {
        BeltaroConsultarLoteRpsEnvio envio = Exemplo<BeltaroConsultarLoteRpsEnvio>("ConsultarLoteRps.xml");
        // The protocol from the example file is replaced by the caller's value, so tests can ask
        // for a protocol that exists, one that does not, or one that climbs out of lotes.
        envio.ConsultarLoteRpsEnvio.Protocolo = protocolo;
        string resposta = null;
        Integrador.BeltaroConsultarLoteRps(envio, SEM_PREFEITURA, null, ref resposta);
        return resposta;
    }

    string ConsultaRps()
    {
        string resposta = null;
        Integrador.BeltaroConsultarNfseRps(Exemplo<BeltaroConsultarNfseRpsEnvio>("ConsultarNfseRps.xml"), SEM_PREFEITURA, null, ref resposta);
        return resposta;
    }

    string ConsultaFaixa()
    {
        string resposta = null;
        Integrador.BeltaroConsultarNfse(Exemplo<BeltaroConsultarNfseEnvio>("ConsultarNfse.xml"), SEM_PREFEITURA, null, ref resposta);
        return resposta;
    }

    [Fact]
    public void Versao_e_URLs()
    {
        string versao = null, producao = null, homologacao = null;
        Integrador.Versao(ref versao);
        Integrador.RetornaURLs(ref producao, ref homologacao);
        // Both URLs are the same fixed text, so production and homologation do not differ.
        Assert.Equal("1", versao);
        Assert.Equal("LINK fornecido pela prefeitura municipal", producao);
        Assert.Equal(producao, homologacao);
    }

    [Fact]
    public void EnviarLoteRps_emite_a_nota_e_guarda_o_retorno()
    {
        XElement resposta = XDocument.Parse(EnviaExemplo()).Root;
        XNamespace ns = ABRASF;
        Assert.Equal("15", resposta.Element(ns + "NumeroLote").Value);
        Assert.Equal("1", resposta.Element(ns + "Protocolo").Value);

        // The city's reply is stored twice with the same content: once named by CNPJ and protocol,
        // and once by CNPJ and a name carrying RPS number 42.
        string guardado = File.ReadAllText("lotes/" + CNPJ + ".1");
        Assert.Equal(guardado, File.ReadAllText("lotes/" + CNPJ + ".42.A"));
        XDocument retorno = XDocument.Parse(guardado);
        // DataRecebimento in the answer is copied from the first DataEmissao in the stored reply.
        Assert.Equal(retorno.Descendants("DataEmissao").First().Value, resposta.Element(ns + "DataRecebimento").Value);

        // What the city received: padded RPS number and CNAE, the RTC fields, no credentials in the log.
        Assert.Equal("00042", retorno.Descendants("IdentificacaoRps").Single().Element("Numero").Value);
        Assert.Equal("dps42", (string)retorno.Descendants("InfDeclaracaoPrestacaoServico").Single().Attribute("Id"));
        XElement servico = retorno.Descendants("Servico").Single();
        // CodigoCnae is sent as seven digits. The number 452000 goes out as 0452000, and the
        // converter test below reads it back as 452000.
        Assert.Equal("0452000", (string)servico.Element("CodigoCnae"));
        Assert.Equal(new[] { "115022000", "000", "000001", "100301" },
            new[] { "cNBS", "CST", "cClassTrib", "cIndOp" }.Select(n => (string)servico.Element(n)));
        string log = File.ReadAllText(Log.ARQUIVO);
        // The password is masked in the log, and neither secret from the example request appears
        // there.
        Assert.Contains("<Senha>***</Senha>", log);
        Assert.DoesNotContain("senha-do-prestador", log);
        Assert.DoesNotContain("frase-secreta", log);
    }

    [Fact]
    public void EnviarLoteRps_repetido_responde_o_erro_da_prefeitura()
    {
        EnviaExemplo();
        XNamespace ns = ABRASF;
        // The second send of the same RPS gets the city's error E10 instead of a protocol.
        XElement mensagem = XDocument.Parse(EnviaExemplo()).Descendants(ns + "MensagemRetorno").Single();
        Assert.Equal("E10", mensagem.Element(ns + "Codigo").Value);
        Assert.StartsWith("RPS ja informado", mensagem.Element(ns + "Mensagem").Value);
        // The rejected send gets no protocol 2, so nothing is saved under that name.
        Assert.False(File.Exists("lotes/" + CNPJ + ".2"));
    }

    [Fact]
    public void EnviarLoteRps_sem_tpRetPisCofins_ou_credenciais_nao_chama_a_prefeitura()
    {
        BeltaroEnviarLoteRpsEnvio envio = Exemplo<BeltaroEnviarLoteRpsEnvio>("EnviarLoteRps.xml");
        envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.tpRetPisCofins = "";
        envio.Credenciais = null;
        // The empty tpRetPisCofins is reported even though the credentials are also missing, so
        // that check runs first and yields the plug-in's fixed error text.
        Assert.Equal(plugin_pelmetec_rtc.RetornoErrotpRetPisCofins(), Envia(envio, SEM_PREFEITURA));

        envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.tpRetPisCofins = "1";
        // After tpRetPisCofins is set, null credentials give E99.
        Assert.Contains("<Codigo>E99</Codigo><Mensagem>Credenciais nao informadas</Mensagem>", Envia(envio, SEM_PREFEITURA));
        envio.Credenciais = new tcCredenciais { Usuario = " ", Senha = "x" };
        // A user name of only a space is treated the same as missing credentials.
        Assert.Contains("Credenciais nao informadas", Envia(envio, SEM_PREFEITURA));
        // No lotes folder exists after these sends, which shows the city was never called.
        Assert.False(Directory.Exists("lotes"));
    }

    [Fact]
    public void ConsultarLoteRps_responde_a_nota_pelo_protocolo()
    {
        EnviaExemplo();
        abrasf.ConsultarLoteRpsResposta resposta = Le<abrasf.ConsultarLoteRpsResposta>(ConsultaLote("1"));
        // Situacao 4 comes back with note number 1 for the protocol that the send returned.
        Assert.Equal(4, resposta.Situacao);
        Assert.Equal("1", ((abrasf.ConsultarLoteRpsRespostaListaNfse)resposta.Item).CompNfse[0].Nfse.InfNfse.Numero);
    }

    [Fact]
    public void ConsultarNfseRps_responde_a_nota_pelo_rps()
    {
        EnviaExemplo();
        abrasf.ConsultarNfseRpsResposta resposta = Le<abrasf.ConsultarNfseRpsResposta>(ConsultaRps());
        abrasf.tcInfNfse nota = ((abrasf.tcCompNfse)resposta.Item).Nfse.InfNfse;
        Assert.Equal("1", nota.Numero);
        // The RPS number comes back as 00042, the padded form sent to the city.
        Assert.Equal("00042", nota.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Numero);
    }

    [Fact]
    public void ConsultarNfse_responde_a_nota_pela_faixa()
    {
        EnviaExemplo();
        abrasf.ConsultarNfseFaixaResposta resposta = Le<abrasf.ConsultarNfseFaixaResposta>(ConsultaFaixa());
        Assert.Equal("1", ((abrasf.ConsultarNfseFaixaRespostaListaNfse)resposta.Item).CompNfse[0].Nfse.InfNfse.Numero);
    }

    [Fact]
    public void Consultas_sem_arquivo_ou_fora_de_lotes_respondem_nao_encontrado()
    {
        // Writes a file outside lotes whose content must never show up in any answer.
        File.WriteAllText("segredo", "<Situacao>9</Situacao>");
        // ConsultaLote("1") runs with nothing sent yet, and the climbing protocol points at
        // segredo. Both are answered as not found, as are the RPS and range queries.
        foreach (string resposta in new[] { ConsultaLote("1"), ConsultaLote("/../../segredo"), ConsultaRps(), ConsultaFaixa() })
        {
            Assert.Contains("<Codigo>99</Codigo><Mensagem>Arquivo " + CNPJ + ".", resposta);
            Assert.Contains("encontrado na pasta lotes!", resposta);
            Assert.DoesNotContain("<Situacao>9", resposta);
            // Even when no file is found, the error sits in a ListaMensagemRetorno element under
            // the root of a well-formed XML answer.
            Assert.Contains(XDocument.Parse(resposta).Root.Elements(), e => e.Name.LocalName == "ListaMensagemRetorno");
        }
    }

    [Fact]
    public void CancelarNfse_e_EnviarLoteRpsSincrono_nao_sao_oferecidos()
    {
        string cancelamento = null, sincrono = null;
        Integrador.BeltaroCancelarNfse(Exemplo<BeltaroCancelarNfseEnvio>("CancelarNfse.xml"), SEM_PREFEITURA, null, ref cancelamento);
        Integrador.BeltaroEnviarLoteRpsSincrono(Exemplo<BeltaroEnviarLoteRpsEnvio>("EnviarLoteRps.xml"), SEM_PREFEITURA, null, 3, 10, ref sincrono);
        // Both operations answer with the common not-implemented text built from the request
        // type's name.
        Assert.Equal(nfsecomum.Rotinas.OperacaoNaoImplementada("BeltaroCancelarNfseEnvio"), cancelamento);
        Assert.Equal(nfsecomum.Rotinas.OperacaoNaoImplementada("BeltaroEnviarLoteRpsSincrono"), sincrono);
    }

    [Fact]
    public void Conversores_de_resposta_leem_o_retorno_da_prefeitura()
    {
        EnviaExemplo();
        nfsetipos.ConsultarLoteRpsResposta lote = plugin.ConverteConsultarLoteRpsResposta(Le<abrasf.ConsultarLoteRpsResposta>(ConsultaLote("1")));
        nfsetipos.tcInfNfse nota = ((ConsultarLoteRpsRespostaListaNfse)lote.Item).CompNfse[0].Nfse.InfNfse;
        Assert.Equal(4, lote.Situacao);
        Assert.Equal("N1", nota.Id);
        // The converter carries the Id, the net value of 953.50 and the taker's CNPJ over into the
        // integrator's types.
        Assert.Equal(953.50M, nota.ValoresNfse.ValorLiquidoNfse);
        nfsetipos.tcInfDeclaracaoPrestacaoServico declaracao = nota.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico;
        Assert.Equal(452000, declaracao.Servico.CodigoCnae);
        Assert.Equal("44555666000199", declaracao.Tomador.IdentificacaoTomador.CpfCnpj.Item);

        // A provider address with no Complemento and a Tomador address with no Cep.
        string semComplemento = ConsultaLote("1").Replace("</PrestadorServico>", "<Endereco><Endereco>Rua A</Endereco></Endereco></PrestadorServico>").Replace("<Cep>28900000</Cep>", "");
        nota = ((ConsultarLoteRpsRespostaListaNfse)plugin.ConverteConsultarLoteRpsResposta(Le<abrasf.ConsultarLoteRpsResposta>(semComplemento)).Item).CompNfse[0].Nfse.InfNfse;
        Assert.Equal("Rua A", nota.EnderecoPrestadorServico.Endereco);
        // Elements that are absent in the reply come through as null in the converted note, rather
        // than as empty strings.
        Assert.Null(nota.EnderecoPrestadorServico.Complemento);
        Assert.Null(nota.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico.Tomador.Endereco.Cep);

        nfsetipos.tcCompNfse porRps = (nfsetipos.tcCompNfse)plugin.ConverteConsultarNfseRpsResposta(Le<abrasf.ConsultarNfseRpsResposta>(ConsultaRps())).Item;
        // The note converted from the RPS query carries version 2.00.
        Assert.Equal("2.00", porRps.Nfse.versao);
        Assert.Equal("00042", porRps.Nfse.InfNfse.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Numero);
        nfsetipos.ConsultarNfseFaixaResposta faixa = plugin.ConverteConsultarNfseResposta(Le<abrasf.ConsultarNfseFaixaResposta>(ConsultaFaixa()));
        Assert.Equal("1", ((ConsultarNfseFaixaRespostaListaNfse)faixa.Item).CompNfse[0].Nfse.InfNfse.Numero);

        // The cancel reply is a fixed text rather than a live call, because the plug-in does not
        // offer cancelling.
        RetCancelamento cancelamento = (RetCancelamento)plugin.ConverteCancelarNfseResposta(Le<abrasf.CancelarNfseResposta>(ConversaoTests.CANCELAMENTO)).Item;
        Assert.Equal("2.00", cancelamento.NfseCancelamento[0].versao);
        // The note number keeps its leading zero, as 0123, because it stays a string through the
        // conversion.
        Assert.Equal("0123", cancelamento.NfseCancelamento[0].Confirmacao.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero);
    }
}
