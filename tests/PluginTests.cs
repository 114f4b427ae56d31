using nfsecomum;
using plugins;
using Xunit;

public class PluginTests
{
    [Fact]
    public void Versao_e_URLs()
    {
        IPluginSolucao plugin = new plugin_pelmetec_rtc();
        string versao = null, producao = null, homologacao = null;
        plugin.Versao(ref versao);
        plugin.RetornaURLs(ref producao, ref homologacao);
        Assert.Equal("1", versao);
        Assert.Equal("LINK fornecido pela prefeitura municipal", producao);
        Assert.Equal(producao, homologacao);
    }
}
