// Stand-in for the NFS-e integrator's nfsecomum assembly: only what the plug-in calls.
using System;
using System.Security.Cryptography.X509Certificates;
using nfsetipos;

namespace nfsecomum
{
    /// <summary>
    /// The interface through which the integrator loads and calls a plug-in.
    /// </summary>
    public interface IPluginSolucao
    {
        void RetornaURLs(ref string producao, ref string homologacao);
        void Versao(ref string versao);
        void BeltaroEnviarLoteRps(BeltaroEnviarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
        void BeltaroEnviarLoteRpsSincrono(BeltaroEnviarLoteRpsEnvio envio, string url, X509Certificate2 certificado, int tentativas, int intervalo, ref string resposta);
        void BeltaroConsultarLoteRps(BeltaroConsultarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
        void BeltaroConsultarNfseRps(BeltaroConsultarNfseRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
        void BeltaroConsultarNfse(BeltaroConsultarNfseEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
        void BeltaroCancelarNfse(BeltaroCancelarNfseEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
    }

    public static class Log
    {
        public static void WriteLine(string linha)
        {
            Console.Error.WriteLine(linha);
        }
    }

    public static class Rotinas
    {
        /// <summary>
        /// ABRASF reply for an operation that the plug-in does not implement.
        /// </summary>
        public static string OperacaoNaoImplementada(string operacao)
        {
            return "<?xml version=\"1.0\" encoding=\"iso-8859-1\"?>" +
                   "<ListaMensagemRetorno xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
                   "<MensagemRetorno>" +
                   "<Codigo>E</Codigo>" +
                   "<Mensagem>Operacao " + operacao + " nao implementada por este plug-in</Mensagem>" +
                   "</MensagemRetorno>" +
                   "</ListaMensagemRetorno>";
        }
    }
}
