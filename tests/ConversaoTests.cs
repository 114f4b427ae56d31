/*
 * Checks the plug-in's request and reply converters against the sample requests of example/. Each
 * test runs in its own working folder, set up by TesteNaPasta, and starts from a fresh copy of the
 * sample EnviarLoteRps request. Tests change that request through Declaracao or envio and then
 * call Converte again, so each assert sees every change made before it in the same test. The
 * MontaCompNfse cases first copy or write integrador_nfse.xml into the working folder, and their
 * asserts show that the output depends on that file.
 */
using System.IO;
using nfsetipos;
using plugins;
using Xunit;
using abrasf = nfse_pelmetec_rtc;

/// <summary>
/// The converters and the rules that the send rests on.
/// </summary>
public class ConversaoTests : TesteNaPasta
{
    /// <summary>
    /// A successful cancellation reply with no ListaMensagemRetorno. NotaCancelada reads it as
    /// cancelled, and reads the same text with an empty ListaMensagemRetorno added as not
    /// cancelled.
    /// </summary>
    internal const string CANCELAMENTO = "<CancelarNfseResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><RetCancelamento><NfseCancelamento versao=\"2.00\"><Confirmacao><Pedido>" +
        "<InfPedidoCancelamento Id=\"c1\"><IdentificacaoNfse><Numero>T0123</Numero><CpfCnpj><Cnpj>11222333000181</Cnpj></CpfCnpj><InscricaoMunicipal>12345</InscricaoMunicipal>" +
        "<CodigoMunicipio>3300704</CodigoMunicipio></IdentificacaoNfse><CodigoCancelamento>1</CodigoCancelamento></InfPedidoCancelamento></Pedido>" +
        "<DataHora>2026-12-14T10:00:00</DataHora></Confirmacao></NfseCancelamento></RetCancelamento></CancelarNfseResposta>";

    /// <summary>
    /// A city reply whose Numero has 15 digits and whose DataEmissao has no time. With the example
    /// configuration, MontaCompNfse turns these into Numero 7 and DataEmissao 2026-12-14T00:00:00.
    /// </summary>
    const string RETORNO = "<GerarNfseResposta><ListaNfse><CompNfse><Nfse><InfNfse><Numero>202600000000007</Numero><CodigoVerificacao>AB12</CodigoVerificacao>" +
        "<DataEmissao>2026-12-14</DataEmissao><DeclaracaoPrestacaoServico><InfDeclaracaoPrestacaoServico><Rps><IdentificacaoRps><Numero>42</Numero><Serie>A</Serie>" +
        "<Tipo>1</Tipo></IdentificacaoRps></Rps><OptanteSimplesNacional>2</OptanteSimplesNacional></InfDeclaracaoPrestacaoServico></DeclaracaoPrestacaoServico>" +
        "</InfNfse></Nfse></CompNfse></ListaNfse></GerarNfseResposta>";

    /// <summary>
    /// xUnit builds the class anew for each test, so every test starts from the unchanged sample
    /// and may change it freely.
    /// </summary>
    readonly BeltaroEnviarLoteRpsEnvio envio = Exemplo<BeltaroEnviarLoteRpsEnvio>("EnviarLoteRps.xml");

    /// <summary>
    /// The first RPS of the lot, returned by reference: setting its members changes envio itself,
    /// and so changes what the next Converte call sees.
    /// </summary>
    tcInfDeclaracaoPrestacaoServico Declaracao
    {
        get { return envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico; }
    }

    /// <summary>
    /// Converts the whole envio again on every call, so the result reflects the latest changes.
    /// </summary>
    abrasf.tcInfDeclaracaoPrestacaoServico Converte()
    {
        return plugin.ConverteEnviarLoteRpsEnvio(envio).Rps.InfDeclaracaoPrestacaoServico;
    }

    [Fact]
    public void Conversores_de_pedido()
    {
        abrasf.ConsultarLoteRpsEnvio lote = plugin.ConverteConsultarLoteRpsEnvio(Exemplo<BeltaroConsultarLoteRpsEnvio>("ConsultarLoteRps.xml"));
        Assert.Equal("1", lote.Protocolo);
        Assert.Equal(abrasf.ItemChoiceType.Cnpj, lote.Prestador.CpfCnpj.ItemElementName);
        Assert.Equal("frase-secreta", lote.Prestador.FraseSecreta);
        Assert.Equal("senha-do-prestador", lote.Prestador.Senha);

        abrasf.ConsultarNfseRpsEnvio rps = plugin.ConverteConsultarNfseRpsEnvio(Exemplo<BeltaroConsultarNfseRpsEnvio>("ConsultarNfseRps.xml"));
        Assert.Equal("00042", rps.IdentificacaoRps.Numero);
        Assert.Equal(CNPJ, rps.Prestador.CpfCnpj.Item);

        abrasf.ConsultarNfseFaixaEnvio faixa = plugin.ConverteConsultarNfseEnvio(Exemplo<BeltaroConsultarNfseEnvio>("ConsultarNfse.xml"));
        Assert.Equal(new[] { "1", "1", "1" }, new[] { faixa.Faixa.NumeroNfseInicial, faixa.Faixa.NumeroNfseFinal, faixa.Pagina });

        BeltaroCancelarNfseEnvio cancelar = Exemplo<BeltaroCancelarNfseEnvio>("CancelarNfse.xml");
        // A 14-character number, 20260000000001, reaches the converted cancel request as 0000001.
        cancelar.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero = "20260000000001";
        abrasf.tcInfPedidoCancelamento pedido = plugin.ConverteCancelarNfseEnvio(cancelar).Pedido.InfPedidoCancelamento;
        Assert.Equal("0000001", pedido.IdentificacaoNfse.Numero);
        Assert.Equal(3300704, pedido.IdentificacaoNfse.CodigoMunicipio);
        Assert.True(pedido.CodigoCancelamentoSpecified);
    }

    [Fact]
    public void Pis_Cofins_e_Csll_pelo_tpRetPisCofins_e_pelo_tomador()
    {
        // By default PIS is sent and COFINS is 30.00. Setting tpRetPisCofins to 2 then leaves out
        // PIS, COFINS and CSLL together.
        Assert.True(Converte().Servico.Valores.ValorPisSpecified);
        Assert.Equal(30.00M, Converte().Servico.Valores.ValorCofins);

        Declaracao.Servico.tpRetPisCofins = "2";
        abrasf.tcValoresDeclaracaoServico valores = Converte().Servico.Valores;
        Assert.False(valores.ValorPisSpecified || valores.ValorCofinsSpecified || valores.ValorCsllSpecified);

        // With tpRetPisCofins back at 1, setting the tomador's CpfCnpj to 12345678909 still leaves
        // all three out, so the tomador alone can drop them.
        Declaracao.Servico.tpRetPisCofins = "1";
        Declaracao.Tomador.IdentificacaoTomador.CpfCnpj.Item = "12345678909";
        valores = Converte().Servico.Valores;
        Assert.False(valores.ValorPisSpecified || valores.ValorCofinsSpecified || valores.ValorCsllSpecified);
    }

    [Fact]
    public void Aliquota_e_Iss_pela_regra_de_Simples_retencao_e_municipio()
    {
        // Same incidence municipality (from the complement), not Simples: left out.
        abrasf.tcDadosServico servico = Converte().Servico;
        Assert.Equal(3300704, servico.MunicipioIncidencia);
        Assert.False(servico.Valores.AliquotaSpecified || servico.Valores.ValorIssSpecified);

        // A different incidence municipality sends both Aliquota and ValorIss, and here ValorIss
        // is 20.00.
        Declaracao.Servico.MunicipioIncidencia = 3304557;
        servico = Converte().Servico;
        Assert.Equal(3304557, servico.MunicipioIncidencia);
        Assert.True(servico.Valores.AliquotaSpecified && servico.Valores.ValorIssSpecified);
        Assert.Equal(20.00M, servico.Valores.ValorIss);

        // With the municipality cleared to 0, Simples chosen and ISS retained, the converted
        // Aliquota is 2.00.
        Declaracao.Servico.MunicipioIncidencia = 0;
        Declaracao.OptanteSimplesNacional = 1;
        Declaracao.Servico.IssRetido = 1;
        Assert.Equal(2.00M, Converte().Servico.Valores.Aliquota);
    }

    [Fact]
    public void Numero_Cnae_Nbs_e_Producao()
    {
        abrasf.tcInfDeclaracaoPrestacaoServico convertido = Converte();
        // The RPS number is padded to five digits in the converted request, while the source
        // request still holds 42.
        Assert.Equal("00042", convertido.Rps.IdentificacaoRps.Numero);
        Assert.Equal("42", Declaracao.Rps.IdentificacaoRps.Numero);
        Assert.Equal("0452000", convertido.Servico.CodigoCnae);
        Assert.Equal("115022000", convertido.Servico.cNBS);
        Assert.Equal(2, convertido.Producao);

        // A CodigoNbs in the request replaces the 115022000 given otherwise. Ambiente p turns
        // Producao from 2 to 1.
        Declaracao.Servico.CodigoNbs = "101011100";
        envio.Ambiente = "p";
        convertido = Converte();
        Assert.Equal("101011100", convertido.Servico.cNBS);
        Assert.Equal(1, convertido.Producao);
    }

    [Fact]
    public void Mensagens_L19_viram_E10_e_so_codigo_vira_E99()
    {
        // Two messages: one with code L19, and one whose Codigo holds L001 followed by text while
        // its Mensagem is empty.
        abrasf.CancelarNfseResposta resposta = Le<abrasf.CancelarNfseResposta>("<CancelarNfseResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><ListaMensagemRetorno>" +
            "<MensagemRetorno><Codigo>L19</Codigo><Mensagem>Nota ja cancelada</Mensagem></MensagemRetorno>" +
            "<MensagemRetorno><Codigo>L001 Falha no servidor</Codigo><Mensagem></Mensagem></MensagemRetorno></ListaMensagemRetorno></CancelarNfseResposta>");
        tcMensagemRetorno[] mensagens = ((ListaMensagemRetorno)plugin.ConverteCancelarNfseResposta(resposta).Item).MensagemRetorno;
        Assert.Equal("E10", mensagens[0].Codigo);
        Assert.Equal("Nota ja cancelada", mensagens[0].Mensagem);
        // The second message becomes E99, and the text after L001, leading space included, becomes
        // its message.
        Assert.Equal("E99", mensagens[1].Codigo);
        Assert.Equal(" Falha no servidor", mensagens[1].Mensagem);
    }

    [Fact]
    public void MontaCompNfse_com_integrador_nfse()
    {
        // Copies the example configuration into the working folder, where MontaCompNfse's output
        // depends on the integrador_nfse.xml it finds. The next test shows this by writing another
        // version of the file.
        File.Copy(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "example", "integrador_nfse.xml"), "integrador_nfse.xml");
        string comp = plugin_pelmetec_rtc.MontaCompNfse(RETORNO, CNPJ);
        Assert.StartsWith("<CompNfse><Nfse><InfNfse><Numero>7</Numero><CodigoVerificacao>AB12</CodigoVerificacao><DataEmissao>2026-12-14T00:00:00</DataEmissao>", comp);
        Assert.Contains("<IdentificacaoRps><Numero>42</Numero><Serie>A</Serie><Tipo>1</Tipo></IdentificacaoRps>", comp);
        // IncentivoFiscal 2 appears right after OptanteSimplesNacional, even though RETORNO has no
        // IncentivoFiscal.
        Assert.Contains("<OptanteSimplesNacional>2</OptanteSimplesNacional><IncentivoFiscal>2</IncentivoFiscal>", comp);
    }

    [Fact]
    public void Numero_da_nota_normalizado_ou_da_prefeitura()
    {
        // 123400000056 gives 56, and X57 gives 57.
        Assert.Equal("56", plugin_pelmetec_rtc.retornaNumeroNfse("123400000056"));
        Assert.Equal("57", plugin_pelmetec_rtc.retornaNumeroNfse("X57"));
        // A configuration with numeroNotaPrefeitura s for the same CNPJ keeps the city's 15-digit
        // number unchanged in the composed NFS-e.
        File.WriteAllText("integrador_nfse.xml", "<?xml version=\"1.0\"?><integrador><empresa><cnpj>" + CNPJ + "</cnpj><numeroNotaPrefeitura>s</numeroNotaPrefeitura></empresa></integrador>");
        Assert.Contains("<Numero>202600000000007</Numero>", plugin_pelmetec_rtc.MontaCompNfse(RETORNO, CNPJ));
    }

    [Fact]
    public void NotaCancelada()
    {
        string resposta = null;
        // On a successful reply, NotaCancelada returns true and writes into resposta a reply in
        // the ABRASF namespace that keeps the NFS-e number.
        Assert.True(plugin.NotaCancelada(CANCELAMENTO, ref resposta));
        Assert.Contains("<CancelarNfseResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\">", resposta);
        Assert.Contains("<Numero>T0123</Numero>", resposta);
        string erro = CANCELAMENTO.Replace("<RetCancelamento>", "<ListaMensagemRetorno/><RetCancelamento>");
        Assert.False(plugin.NotaCancelada(erro, ref resposta));
    }
}
