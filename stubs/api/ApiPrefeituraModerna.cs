// Stand-in for the municipal NFS-e web API that the plug-in calls: a small working replacement
// on 127.0.0.1 that issues, queries and cancels invoices, kept in memory while it runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class ApiPrefeituraModerna : IDisposable
{
    private class Nota
    {
        public long Numero;
        public long? Rps;
        public long? InscricaoMunicipal;
        public JObject DadosNfse;
    }

    private readonly HttpListener _ouvinte = new HttpListener();
    private readonly List<Nota> _notas = new List<Nota>();

    public ApiPrefeituraModerna(int porta)
    {
        _ouvinte.Prefixes.Add("http://127.0.0.1:" + porta + "/ws/services/");
    }

    public void Iniciar()
    {
        _ouvinte.Start();
        Task.Run(Atender);
    }

    public void Dispose()
    {
        _ouvinte.Close();
    }

    private async Task Atender()
    {
        while (_ouvinte.IsListening)
        {
            HttpListenerContext contexto;
            try { contexto = await _ouvinte.GetContextAsync(); }
            catch (Exception) { return; }
            Responder(contexto);
        }
    }

    private void Responder(HttpListenerContext contexto)
    {
        HttpListenerRequest requisicao = contexto.Request;
        string servico = requisicao.Url.AbsolutePath.TrimEnd('/');
        servico = servico.Substring(servico.LastIndexOf('/'));
        (int, JObject) resposta;
        lock (_notas)
        {
            try
            {
                string corpo = new StreamReader(requisicao.InputStream, Encoding.UTF8).ReadToEnd();
                if (string.IsNullOrWhiteSpace(requisicao.Headers["Authorization"]))
                    resposta = Erro(401, "Token de acesso nao informado");
                else if (requisicao.HttpMethod == "POST" && servico == "/gerar")
                    resposta = Gerar(JObject.Parse(corpo)["DadosNota"]);
                else if (requisicao.HttpMethod == "GET" && servico == "/consultar")
                    resposta = Consultar(requisicao.QueryString["NumeroNfse"], requisicao.QueryString["NumeroRps"]);
                else if (requisicao.HttpMethod == "POST" && servico == "/cancelar")
                    resposta = Cancelar(JObject.Parse(corpo)["DadosNota"]);
                else
                    resposta = Erro(404, "Servico " + requisicao.HttpMethod + " " + servico + " inexistente");
            }
            catch (Exception ex)
            {
                resposta = Erro(400, "Requisicao invalida: " + ex.Message);
            }
        }
        byte[] BYTES = Encoding.UTF8.GetBytes(resposta.Item2.ToString(Formatting.None));
        contexto.Response.StatusCode = resposta.Item1;
        contexto.Response.ContentType = "application/json; charset=utf-8";
        contexto.Response.ContentLength64 = BYTES.Length;
        contexto.Response.OutputStream.Write(BYTES, 0, BYTES.Length);
        contexto.Response.Close();
    }

    private (int, JObject) Gerar(JToken dadosNota)
    {
        List<string> PROBLEMAS = new List<string>();
        if (!(dadosNota["Servicos"] is JArray SERVICOS) || SERVICOS.Count == 0)
            PROBLEMAS.Add("Informe ao menos um servico");
        if (string.IsNullOrWhiteSpace((string)dadosNota["Tomador"]?["NrDocumento"]))
            PROBLEMAS.Add("Informe o documento do tomador");
        long? RPS = (long?)dadosNota["Rps"]?["Numero"];
        long? INSCRICAO = (long?)dadosNota["Prestador"]?["InscricaoMunicipal"];
        if (RPS == null)
            PROBLEMAS.Add("Informe o numero do RPS");
        else if (_notas.Exists(n => n.Rps == RPS && n.InscricaoMunicipal == INSCRICAO))
            PROBLEMAS.Add("RPS " + RPS + " ja convertido em NFS-e para este prestador");
        if (PROBLEMAS.Count > 0)
            return Erro(400, PROBLEMAS.ToArray());

        DateTime AGORA = DateTime.Now;
        Nota NOTA = new Nota { Numero = _notas.Count + 1, Rps = RPS, InscricaoMunicipal = INSCRICAO };
        JObject DADOS = (JObject)dadosNota.DeepClone();
        DADOS.Remove("NaturezaOperacao");
        DADOS.Remove("Atividade");
        foreach (JValue NULO in DADOS.Descendants().OfType<JValue>().Where(v => v.Type == JTokenType.Null).ToList())
            (NULO.Parent as JProperty)?.Remove();
        if (DADOS["Rps"]?["Serie"] != null)
            DADOS["Rps"]["Serie"] = int.TryParse((string)DADOS["Rps"]["Serie"], out int SERIE) ? SERIE : 0;
        DADOS["NumeroNfse"] = NOTA.Numero;
        DADOS["CodigoValidacao"] = Guid.NewGuid().ToString("N").Substring(0, 9).ToUpper();
        DADOS["DataEmissao"] = AGORA.ToString("yyyy-MM-dd HH:mm:ss");
        DADOS["Competencia"] = int.Parse(AGORA.ToString("yyyyMM"));
        DADOS["SituacaoNfse"] = 1;
        NOTA.DadosNfse = DADOS;
        _notas.Add(NOTA);

        return (200, new JObject { ["DadosNfse"] = Resumo(NOTA, "NFS-e " + NOTA.Numero + " gerada a partir do RPS " + RPS) });
    }

    private (int, JObject) Consultar(string numeroNfse, string numeroRps)
    {
        Nota NOTA = _notas.FindLast(n => numeroNfse != null ? n.Numero.ToString() == numeroNfse : n.Rps.ToString() == numeroRps);
        if (NOTA == null)
            return Erro(404, "NFS-e nao encontrada");
        return (200, new JObject { ["DadosNfse"] = NOTA.DadosNfse });
    }

    private (int, JObject) Cancelar(JToken dadosNota)
    {
        long NUMERO = (long)dadosNota["Numero"];
        Nota NOTA = _notas.Find(n => n.Numero == NUMERO);
        if (NOTA == null)
            return Erro(404, "NFS-e " + NUMERO + " nao encontrada");
        if (NOTA.DadosNfse["Cancelamento"] != null)
            return Erro(400, "NFS-e " + NUMERO + " ja esta cancelada");

        string DATACANCELAMENTO = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        NOTA.DadosNfse["SituacaoNfse"] = 2;
        NOTA.DadosNfse["Cancelamento"] = new JObject
        {
            ["Motivo"] = (string)dadosNota["Cancelamento"]?["Motivo"],
            ["DataCancelamento"] = DATACANCELAMENTO
        };
        JObject RESUMO = Resumo(NOTA, "NFS-e " + NUMERO + " cancelada");
        RESUMO["DataCancelamento"] = DATACANCELAMENTO;
        return (200, new JObject { ["DadosNfse"] = RESUMO });
    }

    private static JObject Resumo(Nota nota, string mensagem)
    {
        return new JObject
        {
            ["Numero"] = nota.Numero,
            ["Competencia"] = nota.DadosNfse["Competencia"],
            ["DataEmissao"] = nota.DadosNfse["DataEmissao"],
            ["Mensagem"] = mensagem
        };
    }

    private static (int, JObject) Erro(int status, params string[] detalhes)
    {
        return (status, new JObject { ["Message"] = new JObject { ["DetailError"] = new JArray(detalhes) } });
    }
}
