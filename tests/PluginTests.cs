/*
 * Runs the plug-in against an in-process ApiPrefeituraModerna on a free loopback port, calling it
 * through IPluginSolucao as the integrator would, and checks fields of the XML replies. Other
 * tests call the plug-in's Converte methods directly and inspect the request objects they build.
 * xUnit builds a new instance for each test, so each test gets its own API with no stored invoices
 * and its own settings file, whose path is published through NFSE_CONFIGURADOR. Configurar
 * rewrites that file, so a test can change settings between two calls.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using nfsecomum;
using nfsetipos;
using plugins;
using Xunit;

// The tests share the configurator's settings file through NFSE_CONFIGURADOR.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PluginTests : IDisposable
{
    /// <summary>
    /// Key of the single company entry that Configurar writes to the settings file.
    /// </summary>
    private const string CNPJ = "11222333000181";
    private readonly string _configurador = Path.GetTempFileName();
    private readonly ApiPrefeituraModerna _api;
    private readonly string _url;
    private readonly plugin_prefeituramodernaws _plugin = new plugin_prefeituramodernaws();
    /// <summary>
    /// The same object as _plugin, held as the interface so calls go through the integrator's
    /// contract, while _plugin reaches the Converte methods that the interface lacks.
    /// </summary>
    private readonly IPluginSolucao _integrador;

    public PluginTests()
    {
        _integrador = _plugin;
        // Port 0 lets the OS pick a free port; the listener is stopped at once and only the number
        // is handed to the API.
        var ouvinte = new TcpListener(IPAddress.Loopback, 0);
        ouvinte.Start();
        int porta = ((IPEndPoint)ouvinte.LocalEndpoint).Port;
        ouvinte.Stop();
        _api = new ApiPrefeituraModerna(porta);
        _api.Iniciar();
        _url = "http://127.0.0.1:" + porta + "/ws/services";
        Environment.SetEnvironmentVariable("NFSE_CONFIGURADOR", _configurador);
        Configurar();
    }

    /// <summary>
    /// Closing the API ends its listening loop, and the temporary settings file is removed.
    /// </summary>
    public void Dispose()
    {
        _api.Dispose();
        File.Delete(_configurador);
    }

    /// <summary>
    /// Writes the settings for CNPJ, starting from a token and envioSincrono and envioConsultaLote
    /// set to sim, then applies the arguments as name, value pairs in order. Configurar("Chave",
    /// "") therefore clears the token.
    /// </summary>
    private void Configurar(params string[] ajustes)
    {
        var empresa = new JObject { ["Chave"] = "token", ["envioSincrono"] = "sim", ["envioConsultaLote"] = "sim" };
        for (int i = 0; i < ajustes.Length; i += 2)
            empresa[ajustes[i]] = ajustes[i + 1];
        File.WriteAllText(_configurador, new JObject { [CNPJ] = empresa }.ToString());
    }

    private static T Envelope<T>(string nome)
    {
        // Reads envelopes/<nome>.json relative to the working directory; each call returns a new
        // object, so a test can change it freely.
        return JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine("envelopes", nome + ".json")));
    }

    private static tcInfDeclaracaoPrestacaoServico Rps(BeltaroEnviarLoteRpsEnvio envio)
    {
        return envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico;
    }

    /// <summary>
    /// Text of the first element with that local name anywhere in the reply, ignoring namespaces;
    /// First throws InvalidOperationException when there is none, which fails the test.
    /// </summary>
    private static string Valor(string xml, string elemento)
    {
        return XDocument.Parse(xml).Descendants().First(e => e.Name.LocalName == elemento).Value;
    }

    /// <summary>
    /// Sends the given envelope, or a fresh copy of envelopes/enviar.json, and returns the string
    /// the plug-in filled in.
    /// </summary>
    private string Enviar(BeltaroEnviarLoteRpsEnvio envio = null)
    {
        string resposta = "";
        _integrador.BeltaroEnviarLoteRps(envio ?? Envelope<BeltaroEnviarLoteRpsEnvio>("enviar"), _url, null, ref resposta);
        return resposta;
    }

    [Fact]
    public void UrlsEVersao()
    {
        string producao = "", homologacao = "", versao = "";
        _integrador.RetornaURLs(ref producao, ref homologacao);
        _integrador.Versao(ref versao);
        Assert.EndsWith("/ws/services", producao);
        Assert.Contains("homologacao", homologacao);
        Assert.Equal("8", versao);
    }

    [Fact]
    public void EnviarLoteRps_DevolveComoProtocoloONumeroEmitido()
    {
        // A fresh stub API numbers invoices from 1, so the first protocol is 1. The second send
        // needs another RPS number, because the API refuses an RPS already converted for the same
        // provider.
        Assert.Equal("1", Valor(Enviar(), "Protocolo"));
        var outro = Envelope<BeltaroEnviarLoteRpsEnvio>("enviar");
        Rps(outro).Rps.IdentificacaoRps.Numero = "102";
        Assert.Equal("2", Valor(Enviar(outro), "Protocolo"));

        // With envioSincrono set to nao, the reply is the not-implemented message for
        // BeltaroEnviarLoteRps instead of a protocol.
        Configurar("envioSincrono", "nao");
        Assert.Contains("BeltaroEnviarLoteRps nao implementada", Enviar());
    }

    [Fact]
    public void ConsultarLoteRps_PeloProtocoloDevolveANota()
    {
        Enviar();
        string resposta = "";
        _integrador.BeltaroConsultarLoteRps(Envelope<BeltaroConsultarLoteRpsEnvio>("consultarlote"), _url, null, ref resposta);
        Assert.Equal("4", Valor(resposta, "Situacao"));
        Assert.Equal("1", Valor(resposta, "Numero"));

        // Clearing envioConsultaLote turns the lot query into the not-implemented reply.
        Configurar("envioConsultaLote", "");
        _integrador.BeltaroConsultarLoteRps(Envelope<BeltaroConsultarLoteRpsEnvio>("consultarlote"), _url, null, ref resposta);
        Assert.Contains("BeltaroConsultarLoteRps nao implementada", resposta);
    }

    [Fact]
    public void ConsultarPorRpsEPorNfse_DevolvemAMesmaNota()
    {
        Enviar();
        string porRps = "", porNfse = "";
        _integrador.BeltaroConsultarNfseRps(Envelope<BeltaroConsultarNfseRpsEnvio>("consultarrps"), _url, null, ref porRps);
        _integrador.BeltaroConsultarNfse(Envelope<BeltaroConsultarNfseEnvio>("consultarnfse"), _url, null, ref porNfse);
        Assert.Equal("1", Valor(porRps, "Numero"));
        // Verification codes are random per stored invoice, so equal codes and equal InfNfse text
        // show that both queries reached the same invoice.
        Assert.Equal(Valor(porRps, "CodigoVerificacao"), Valor(porNfse, "CodigoVerificacao"));
        Assert.Equal(Valor(porRps, "InfNfse"), Valor(porNfse, "InfNfse"));
    }

    [Fact]
    public void CancelarNfse_ConfirmaENaoCancelaDuasVezes()
    {
        Enviar();
        string resposta = "";
        _integrador.BeltaroCancelarNfse(Envelope<BeltaroCancelarNfseEnvio>("cancelar"), _url, null, ref resposta);
        Assert.Equal("1", Valor(resposta, "Numero"));
        Assert.Contains("<Confirmacao>", resposta);

        // The stub API refuses a second cancellation of the same number with 400; the test expects
        // its message in Mensagem, ending with a full stop.
        _integrador.BeltaroCancelarNfse(Envelope<BeltaroCancelarNfseEnvio>("cancelar"), _url, null, ref resposta);
        Assert.Equal("NFS-e 1 ja esta cancelada.", Valor(resposta, "Mensagem"));
    }

    /// <summary>
    /// Each row pairs an ExigibilidadeISS value with the NaturezaOperacao that the plug-in must put
    /// in DadosNota; the request is only converted, not sent.
    /// </summary>
    [Theory]
    [InlineData(4, 1)]
    [InlineData(2, 3)]
    [InlineData(5, 4)]
    [InlineData(6, 5)]
    [InlineData(7, 6)]
    public void ExigibilidadeIss_DefineNaturezaOperacao(sbyte exigibilidade, int natureza)
    {
        var envio = Envelope<BeltaroEnviarLoteRpsEnvio>("enviar");
        Rps(envio).Servico.Valores.ExigibilidadeISS = exigibilidade;
        string token = "";
        Assert.Equal(natureza, _plugin.ConverteEnviarLoteRpsEnvio(envio, ref token).DadosNota.NaturezaOperacao);
    }

    [Fact]
    public void CodigoAtividade_SegueAsConfiguracoes()
    {
        // By default Codigo is 107 and CodigoLc116 is null. With enviarCodigoLC116 on and a
        // non-numeric codigoMunicipalAtividade such as x12, Codigo becomes 6201501 and 107 moves
        // to CodigoLc116. A numeric code such as 4321 is used as Codigo. SIM and sim both turn the
        // option on.
        string token = "";
        var atividade = _plugin.ConverteEnviarLoteRpsEnvio(Envelope<BeltaroEnviarLoteRpsEnvio>("enviar"), ref token).DadosNota.Atividade;
        Assert.Equal(107, atividade.Codigo);
        Assert.Null(atividade.CodigoLc116);

        Configurar("enviarCodigoLC116", "SIM", "codigoMunicipalAtividade", "x12");
        atividade = _plugin.ConverteEnviarLoteRpsEnvio(Envelope<BeltaroEnviarLoteRpsEnvio>("enviar"), ref token).DadosNota.Atividade;
        Assert.Equal(6201501, atividade.Codigo);
        Assert.Equal(107, atividade.CodigoLc116);

        Configurar("enviarCodigoLC116", "sim", "codigoMunicipalAtividade", "4321");
        Assert.Equal(4321, _plugin.ConverteEnviarLoteRpsEnvio(Envelope<BeltaroEnviarLoteRpsEnvio>("enviar"), ref token).DadosNota.Atividade.Codigo);
    }

    /// <summary>
    /// A 12-digit document is padded with leading zeros to 14 digits and sent as J. An 11-digit one
    /// is sent unchanged as F.
    /// </summary>
    [Theory]
    [InlineData("44555666000199", "J", "44555666000199")]
    [InlineData("123456789012", "J", "00123456789012")]
    [InlineData("12345678901", "F", "12345678901")]
    public void Tomador_TipoPessoaEDocumento(string documento, string tipo, string enviado)
    {
        var envio = Envelope<BeltaroEnviarLoteRpsEnvio>("enviar");
        Rps(envio).Tomador.IdentificacaoTomador.CpfCnpj.Item = documento;
        string token = "";
        var tomador = _plugin.ConverteEnviarLoteRpsEnvio(envio, ref token).DadosNota.Tomador;
        Assert.Equal(tipo, tomador.TipoPessoa);
        Assert.Equal(enviado, tomador.NrDocumento);
    }

    [Fact]
    public void BaseCalculo_DescontaDeducoesEDescontoIncondicionado()
    {
        // Sets a conditional discount of 20 and deductions of 100. The expected 850, for both base
        // and total, also rests on the envelope's service value and unconditional discount. The
        // token comes back filled from the configurator's Chave.
        var envio = Envelope<BeltaroEnviarLoteRpsEnvio>("enviar");
        Rps(envio).Servico.Valores.DescontoCondicionado = 20m;
        Rps(envio).Servico.Valores.ValorDeducoes = 100m;
        string token = "";
        var valores = _plugin.ConverteEnviarLoteRpsEnvio(envio, ref token).DadosNota.Valores;
        Assert.Equal(850m, valores.BaseCalculo);
        Assert.Equal(850m, valores.ValorTotalNota);
        Assert.Equal("token", token);
    }

    /// <summary>
    /// By default the 12-digit 202500000123 is sent as 123, while the 9-digit 123456789 is kept.
    /// With formataNumero set to nao, the long number is sent whole.
    /// </summary>
    [Theory]
    [InlineData("", "202500000123", 123)]
    [InlineData("", "123456789", 123456789)]
    [InlineData("nao", "202500000123", 202500000123)]
    public void FormataNumero_CortaNumerosLongosSalvoNao(string formataNumero, string numero, long enviado)
    {
        Configurar("formataNumero", formataNumero);
        var envio = Envelope<BeltaroCancelarNfseEnvio>("cancelar");
        envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero = numero;
        string token = "";
        Assert.Equal(enviado, _plugin.ConverteCancelarNfseEnvio(envio, ref token).DadosNota.Numero);
    }

    [Fact]
    public void RecusaDaApi_DevolveAsMensagensNaListaMensagemRetorno()
    {
        // The first Enviar stores RPS 101. Resending it with an empty tomador document makes the
        // stub API report both problems, which the test expects joined with full stops in
        // Correcao.
        Enviar();
        var envio = Envelope<BeltaroEnviarLoteRpsEnvio>("enviar");
        Rps(envio).Tomador.IdentificacaoTomador.CpfCnpj.Item = "";
        Assert.Equal("Informe o documento do tomador. RPS 101 ja convertido em NFS-e para este prestador.", Valor(Enviar(envio), "Correcao"));

        // Without a token, the stub API answers 401 before it looks at the body.
        Configurar("Chave", "");
        Assert.Equal("Token de acesso nao informado.", Valor(Enviar(), "Correcao"));
    }
}
