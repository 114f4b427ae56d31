using System;
using System.IO;
using System.Xml.Serialization;
using nfsecomum;
using plugins;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test runs in a working folder of its own, as the integrator runs the plug-in (lotes/, log).
/// </summary>
public abstract class TesteNaPasta : IDisposable
{
    protected const string ABRASF = "http://www.abrasf.org.br/nfse.xsd";
    // Nothing listens here: an operation that called the city would throw.
    protected const string SEM_PREFEITURA = "http://127.0.0.1:1/";
    protected const string CNPJ = "11222333000181";

    protected readonly plugin_pelmetec_rtc plugin = new plugin_pelmetec_rtc();
    readonly string pastaOriginal = Directory.GetCurrentDirectory();
    readonly string pasta = Path.Combine(Path.GetTempPath(), "plugin_pelmetec_rtc_" + Guid.NewGuid().ToString("N"));

    protected TesteNaPasta()
    {
        Directory.CreateDirectory(pasta);
        Directory.SetCurrentDirectory(pasta);
    }

    public virtual void Dispose()
    {
        Directory.SetCurrentDirectory(pastaOriginal);
        Directory.Delete(pasta, true);
    }

    protected IPluginSolucao Integrador { get { return plugin; } }

    /// <summary>A sample request of example/, read as the integrator reads it.</summary>
    protected static T Exemplo<T>(string arquivo)
    {
        return integrador.Program.Le<T>(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "example", arquivo));
    }

    protected static T Le<T>(string xml)
    {
        return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(xml));
    }
}
