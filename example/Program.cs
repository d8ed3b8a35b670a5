// Does the NFS-e integrator's part: creates the plug-in as an IPluginSolucao, calls it with an
// envelope read from a JSON file and prints the reply.
//   dotnet run --project example -- <operation> [<envelope.json> <url>]
using System;
using System.IO;
using Newtonsoft.Json;
using nfsecomum;
using nfsetipos;
using plugins;

// Picks a plug-in call by the first argument, deserializes the JSON file named by the second into
// the envelope type that call takes, and passes the third as the service URL with a null
// certificate. It then prints whatever the plug-in left in RESPOSTA. urls and versao read no file
// and need only the operation.
IPluginSolucao PLUGIN = new plugin_prefeituramodernaws();
string OPERACAO = args.Length > 0 ? args[0] : "";
string URL = args.Length > 2 ? args[2] : "";
string RESPOSTA = "";
// A local function, so args[1] is read only inside the cases that take an envelope; those cases
// need at least two arguments, and without a third the URL is empty.
T Envelope<T>() => JsonConvert.DeserializeObject<T>(File.ReadAllText(args[1]));

switch (OPERACAO)
{
    case "urls":
        string PRODUCAO = "", HOMOLOGACAO = "";
        PLUGIN.RetornaURLs(ref PRODUCAO, ref HOMOLOGACAO);
        RESPOSTA = "producao: " + PRODUCAO + "\nhomologacao: " + HOMOLOGACAO;
        break;
    case "versao":
        PLUGIN.Versao(ref RESPOSTA);
        break;
    case "enviar":
        PLUGIN.BeltaroEnviarLoteRps(Envelope<BeltaroEnviarLoteRpsEnvio>(), URL, null, ref RESPOSTA);
        break;
    case "consultarlote":
        PLUGIN.BeltaroConsultarLoteRps(Envelope<BeltaroConsultarLoteRpsEnvio>(), URL, null, ref RESPOSTA);
        break;
    case "consultarrps":
        PLUGIN.BeltaroConsultarNfseRps(Envelope<BeltaroConsultarNfseRpsEnvio>(), URL, null, ref RESPOSTA);
        break;
    case "consultarnfse":
        PLUGIN.BeltaroConsultarNfse(Envelope<BeltaroConsultarNfseEnvio>(), URL, null, ref RESPOSTA);
        break;
    case "cancelar":
        PLUGIN.BeltaroCancelarNfse(Envelope<BeltaroCancelarNfseEnvio>(), URL, null, ref RESPOSTA);
        break;
    // An unknown or missing operation prints the usage line and exits with 1; each listed case
    // ends by printing RESPOSTA and exiting with 0.
    default:
        Console.Error.WriteLine("uso: dotnet run --project example -- urls|versao|enviar|consultarlote|consultarrps|consultarnfse|cancelar [<envelope.json> <url>]");
        return 1;
}
Console.WriteLine(RESPOSTA);
return 0;
