/*
 * Adapts the host's NFS-e requests to a municipal JSON REST API and turns the API's replies back
 * into ABRASF-namespaced XML strings returned through the ref resposta parameter. Each invoice
 * operation looks up settings for the provider's CPF/CNPJ in Funcoes.FunGenericas and loads that
 * provider's key into the shared token field. It then appends a SERVICOS path to the base URL and
 * calls Requisicao. Sending and cancelling first convert the request into the API's JSON model,
 * while the three queries build a GET query string from a number normalized by FormataNumero. A
 * non-OK status is parsed as the generic error model, an OK status becomes the success XML, and an
 * exception during parsing or building becomes an error envelope carrying the exception message.
 */
using nfse_cancela_prefeituramoderna_v2.Request;
using nfse_cancela_prefeituramoderna_v2.Response;
using nfse_consulta_prefeituramoderna_v2.Response;
using nfse_envio_prefeituramoderna_v2.Request;
using nfse_envio_prefeituramoderna_v2.Response;
using nfse_errogenerico_prefeituramoderna_v2.Response;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using nfsecomum;
using nfsetipos;
using RestSharp;
using DadosNota = nfse_envio_prefeituramoderna_v2.Request.DadosNota;
using Prestador = nfse_envio_prefeituramoderna_v2.Request.Prestador;
using Rps = nfse_envio_prefeituramoderna_v2.Request.Rps;
using Tomador = nfse_envio_prefeituramoderna_v2.Request.Tomador;
using Endereco = nfse_envio_prefeituramoderna_v2.Request.Endereco;
using Valores = nfse_envio_prefeituramoderna_v2.Request.Valores;
using Servico = nfse_envio_prefeituramoderna_v2.Request.Servico;
using Contato = nfse_consulta_prefeituramoderna_v2.Request.Contato;

namespace plugins
{
    public class plugin_prefeituramodernaws : IPluginSolucao
    {
        #region Vars

        /// <summary>
        /// VERSAONOVA is what Versao reports to the host. VERSAO is only written to the log at the
        /// start of each operation.
        /// </summary>
        private const string VERSAONOVA = "8";                
        private const string VERSAO = "v8 21/08/2025";

        /// <summary>
        /// Paths appended to the base URL from RetornaURLs: index 0 for sending, index 1 for all
        /// three queries and index 2 for cancelling.
        /// </summary>
        string[] SERVICOS = { "/gerar", "/consultar", "/cancelar", "/substituir" };

        /// <summary>
        /// API key sent verbatim as the Authorization header. It is an instance field, and each
        /// invoice operation assigns it from BuscaChaveConfigurador before calling Requisicao, so a
        /// request never relies on a key left over from an earlier call. The sending and cancelling
        /// paths assign it inside their Converte methods through the ref parameter.
        /// </summary>
        string token = "";

        #endregion


        /// <summary>
        /// Returns base addresses only. Each operation appends its own SERVICOS path and, for
        /// queries, a query string.
        /// </summary>
        public void RetornaURLs(ref string producao, ref string homologacao)
        {
            producao = "https://api-nfse-nomedomunicipio-uf.prefeituramoderna.com.br/ws/services"; 
            homologacao = "https://api-nfse-homologacao.prefeituramoderna.com.br/ws/services";
        }

        /// <summary>
        /// Reports VERSAONOVA, not the longer VERSAO log string.
        /// </summary>
        public void Versao(ref string versao)
        {
            versao = VERSAONOVA;
        }

        /// <summary>
        /// Whether a lote is transmitted depends on the "envioSincrono" setting for the lote's
        /// CPF/CNPJ. Only a value that equals "sim" after trimming and lowercasing (e.g. " SIM ")
        /// sends synchronously. Any other value, including an empty one, returns the host's
        /// not-implemented reply without contacting the API.
        /// </summary>
        public void BeltaroEnviarLoteRps(BeltaroEnviarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {            
            string EnvioSincrono = Funcoes.FunGenericas.BuscaComplementosConfigurador(envio.EnviarLoteRpsEnvio.LoteRps.CpfCnpj.Item, "envioSincrono");

            if (EnvioSincrono.Trim().ToLower().Equals("sim"))
            {
                this.BeltaroEnviarLoteRpsSincrono(envio, url, certificado, 1, 5, ref resposta);                
            }
            else
            {
                Log.WriteLine("plugin_prefeituramodernaws BeltaroEnviarLoteRps " + VERSAO);

                resposta = Rotinas.OperacaoNaoImplementada("BeltaroEnviarLoteRps");
            }
        }

        /// <summary>
        /// The conversion at the start runs outside the try block, so parse errors in the input
        /// (inscrição municipal, RPS number, CEP, service item) propagate to the caller instead of
        /// becoming an error XML. Only the response handling is wrapped.
        /// </summary>
        public void BeltaroEnviarLoteRpsSincrono(BeltaroEnviarLoteRpsEnvio envio, string url, X509Certificate2 certificado, int tentativas,int intervalo, ref string resposta)
        {
            Log.WriteLine("plugin_prefeituramodernaws BeltaroEnviarLoteRpsSincrono " + VERSAO);            
            // The assignment changes the local url only, e.g. base + "/gerar".
            url += SERVICOS[0];            
            // Besides building the request body, the conversion stores the provider's key into
            // token through the ref parameter. That must happen before Requisicao, which reads it.
            Envio_prefeituramoderna ENVIO = ConverteEnviarLoteRpsEnvio(envio, ref token);            
            string data_emissao_encoded;

            // The indented JSON goes to the log only. Requisicao serializes ENVIO again, without
            // indentation, for the actual request body.
            string JSON_ENVIO = Newtonsoft.Json.JsonConvert.SerializeObject(ENVIO, Newtonsoft.Json.Formatting.Indented);                           
            Log.WriteLine("CONVERTIDO (JSON):\n" + JSON_ENVIO);
            // The key is masked in the log: it prints "***" when a key is present and an empty
            // string otherwise.
            Log.WriteLine("token = " + (string.IsNullOrEmpty(token) ? "" : "***"));
            
            // The generic type only fixes the body parameter's type. Requisicao attaches the body
            // because the method is POST.
            IRestResponse RESPOSTA_PLUGIN = Requisicao<Envio_prefeituramoderna>(Method.POST, url, ref token, ENVIO);            
            Log.WriteLine("RESPOSTA\r\n" + RESPOSTA_PLUGIN.Content);

            // Taken from the first RPS of the lote, formatted like yyyy-MM-ddTHH:mm:ss. It is
            // written as DataRecebimento in the success reply.
            data_emissao_encoded = envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps.DataEmissao.ToString("yyyy-MM-ddTHH:mm:ss");

            try
            {
                // Any status other than 200, including a transport failure where RestSharp reports
                // no HTTP status, takes this branch. If the body is empty or not the error model,
                // dereferencing ERRO or ERRO.Message throws, and the catch below reports the
                // exception message instead.
                if (RESPOSTA_PLUGIN.StatusCode != HttpStatusCode.OK)
                {
                    Erro_generico_prefeituramoderna ERRO = Newtonsoft.Json.JsonConvert.DeserializeObject<Erro_generico_prefeituramoderna>(RESPOSTA_PLUGIN.Content);
                    string errosRetornoAPI = string.Empty;
                    // Joins the API's detail messages with ". ", e.g. ["A","B"] gives "A. B. ",
                    // and the trailing space is trimmed when the text is written into Correcao.
                    // The text is XML-escaped when it is inserted.
                    foreach (var erroAPI in ERRO.Message.DetailError)
                        errosRetornoAPI += erroAPI + ". ";

                    resposta = "<?xml version=\"1.0\" encoding=\"iso-8859-1\"?>" +
                               "<EnviarLoteRpsResposta " +
                                    "xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" " +
                                    "xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" " +
                                    "xmlns=\"http://www.abrasf.org.br/nfse.xsd\">"+
                                    "<ListaMensagemRetorno>" +
                                    "<MensagemRetorno>" +
                                    "<Codigo>E</Codigo>" +
                                    "<Mensagem>Verficiar Log do integrador para identificar erro</Mensagem>" +
                                    "<Correcao>" + SecurityElement.Escape(errosRetornoAPI.Trim()) + "</Correcao>" +
                                    "</MensagemRetorno>" +
                                    "</ListaMensagemRetorno>" +
                               "</EnviarLoteRpsResposta>";
                }
                else
                {
                    // The API's note number (DadosNfse.Numero) is returned as Protocolo.
                    // BeltaroConsultarLoteRps later sends that protocol back as NumeroNfse, so the
                    // lote query retrieves the same note. NumeroLote is echoed from the request,
                    // not the reply.
                    Envio_response_prefeituramoderna RESPONSE = Newtonsoft.Json.JsonConvert.DeserializeObject<Envio_response_prefeituramoderna>(RESPOSTA_PLUGIN.Content);
                    resposta = "<?xml version=\"1.0\" encoding=\"iso-8859-1\"?>" +                               
                               "<EnviarLoteRpsResposta " +
                                    "xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" " +
                                    "xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" " +
                                    "xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
                                    "<NumeroLote>" + envio.EnviarLoteRpsEnvio.LoteRps.NumeroLote + "</NumeroLote>" +
                                    "<DataRecebimento>" + data_emissao_encoded + "</DataRecebimento>" +
                                    "<Protocolo>" + RESPONSE.DadosNfse.Numero.ToString().Trim() + "</Protocolo>" +
                               "</EnviarLoteRpsResposta>";
                }
            }
            catch (Exception ex)
            {
                // Same envelope as the non-OK branch, with the exception message XML-escaped into
                // Correcao.
                resposta = "<?xml version=\"1.0\" encoding=\"iso-8859-1\"?>" +                           
                           "<EnviarLoteRpsResposta " +
                                "xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" " +
                                "xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" " +
                                "xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
                                "<ListaMensagemRetorno>" +
                                "<MensagemRetorno>" +
                                "<Codigo>E</Codigo>" +
                                "<Mensagem>Verficiar Log do integrador para identificar erro</Mensagem>" +
                                "<Correcao>" + SecurityElement.Escape(ex.Message) + "</Correcao>" +
                                "</MensagemRetorno>" +
                                "</ListaMensagemRetorno>" +
                           "</EnviarLoteRpsResposta>";
            }
        }

        /// <summary>
        /// Gated by the "envioConsultaLote" setting, matched the same way as envioSincrono
        /// (trimmed, lowercased, equal to "sim"). Without it, the host gets the not-implemented
        /// reply and no request is sent.
        /// </summary>
        public void BeltaroConsultarLoteRps(BeltaroConsultarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {                        
           string EnvioConsultaLote = Funcoes.FunGenericas.BuscaComplementosConfigurador(envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item, "envioConsultaLote");
            if (EnvioConsultaLote.Trim().ToLower().Equals("sim"))
            {
                Log.WriteLine("plugin_prefeituramodernaws BeltaroConsultarLoteRps " + VERSAO);
                long NUMERO = -1;            
                // Only the exact, case-sensitive value "nao" uses the protocol as given. Anything
                // else, including an empty setting, passes it through FormataNumero first. Either
                // way Int64.Parse throws on non-digits, and that exception occurs before the try
                // block.
                string StringTratada = Funcoes.FunGenericas.BuscaComplementosConfigurador(envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item, "formataNumero");
                if (StringTratada == "nao")
                    NUMERO = Int64.Parse(envio.ConsultarLoteRpsEnvio.Protocolo);
                else
                    NUMERO = Int64.Parse(FormataNumero(envio.ConsultarLoteRpsEnvio.Protocolo));

                // The protocol is queried as a note number, e.g. base +
                // "/consultar?NumeroNfse=123". Leading zeros vanish because the value was parsed
                // to long.
                url = url + SERVICOS[1] + "?" + "NumeroNfse=" + NUMERO;                
                // The key is looked up by the provider's CPF/CNPJ from the query request.
                token = Funcoes.FunGenericas.BuscaChaveConfigurador(envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item);
                Log.WriteLine("ENVIO convertido\r\n" + url);

                // GET with an empty string as the body argument. Requisicao adds a body only for
                // POST, so nothing is sent.
                IRestResponse RESPOSTA_PLUGIN = Requisicao<String>(Method.GET, url, ref token, string.Empty);
                Log.WriteLine("RESPOSTA\r\n" + RESPOSTA_PLUGIN.Content);                

                try
                {
                    // The error reply carries Situacao 1 and code E99, with the joined API
                    // messages in Mensagem. The catch reply below has no Situacao element.
                    if (RESPOSTA_PLUGIN.StatusCode != HttpStatusCode.OK)
                    {
                        Erro_generico_prefeituramoderna ERRO = Newtonsoft.Json.JsonConvert.DeserializeObject<Erro_generico_prefeituramoderna>(RESPOSTA_PLUGIN.Content);
                        string errosRetornoAPI = string.Empty;
                        foreach (var erroAPI in ERRO.Message.DetailError)
                            errosRetornoAPI += erroAPI + ". ";
                        resposta = "<ConsultarLoteRpsResposta " +
                                           "xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
                                           "<Situacao>1</Situacao>" +
                                           "<ListaMensagemRetorno>" +
                                                "<MensagemRetorno>" +
                                                "<Codigo>E99</Codigo>" +
                                                "<Mensagem>" + SecurityElement.Escape(errosRetornoAPI.Trim()) + "</Mensagem>" +
                                                "<Correcao>Verficiar Log do integrador para identificar erro.</Correcao>" +
                                                "</MensagemRetorno>" +
                                           "</ListaMensagemRetorno>" +
                                      "</ConsultarLoteRpsResposta>";
                    }
                    else
                    {
                        // Success is reported as Situacao 4 with a single CompNfse. DataEmissao
                        // turns a "date time" string into "dateTtime" by replacing the space. The
                        // RPS date has its spaces removed and "T00:00:00" appended, so it must
                        // arrive as a date without time. The same value is reused for Competencia.
                        // Status is fixed at 0.
                        Consulta_response_prefeituramoderna RESPONSE = Newtonsoft.Json.JsonConvert.DeserializeObject<Consulta_response_prefeituramoderna>(RESPOSTA_PLUGIN.Content);
                        resposta = "<ConsultarLoteRpsResposta " +
                                        "xmlns=\"http://www.abrasf.org.br/nfse.xsd\" " +
                                        "xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" " +
                                        "xsi:schemaLocation=\"nfse.xsd\"><Situacao>4</Situacao>" +
                                        "<ListaNfse>\n" +
                                        "<CompNfse><Nfse><InfNfse>" +
                                        "<Numero>" + RESPONSE.DadosNfse.NumeroNfse + "</Numero>" +
                                        "<CodigoVerificacao>" + RESPONSE.DadosNfse.CodigoValidacao + "</CodigoVerificacao>" +
                                        "<DataEmissao>" + RESPONSE.DadosNfse.DataEmissao.Replace(" ", "T") + "</DataEmissao>" +
                                        "<DeclaracaoPrestacaoServico>" +
                                        "<InfDeclaracaoPrestacaoServico>" +
                                        "<Rps>" +
                                        "<IdentificacaoRps>" +
                                        "<Numero>" + RESPONSE.DadosNfse.Rps.Numero + "</Numero>" +
                                        "<Serie>" + RESPONSE.DadosNfse.Rps.Serie + "</Serie>" +
                                        "<Tipo>" + RESPONSE.DadosNfse.Rps.Tipo + "</Tipo>" +
                                        "</IdentificacaoRps>" +
                                        "<DataEmissao>" + RESPONSE.DadosNfse.Rps.DataEmissao.Replace(" ", "") + "T00:00:00</DataEmissao>" +
                                        " <Status>0</Status>" +
                                        "</Rps>" +
                                        "<Competencia>" + RESPONSE.DadosNfse.Rps.DataEmissao.Replace(" ", "") + "T00:00:00</Competencia>" +
                                        "</InfDeclaracaoPrestacaoServico>" +
                                        "</DeclaracaoPrestacaoServico>" +
                                        "</InfNfse></Nfse></CompNfse>" +
                                        "</ListaNfse>" +
                                        "</ConsultarLoteRpsResposta>";
                    }
                }
                catch (Exception ex)
                {
                    // Parsing or building failures, such as a null DadosNfse or Rps, end here as
                    // code E97 with the escaped exception message.
                    resposta = "<ConsultarLoteRpsResposta " +
                                      "xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
                                      "<ListaMensagemRetorno>" +
                                           "<MensagemRetorno>" +
                                           "<Codigo>E97</Codigo>" +
                                           "<Mensagem>" + SecurityElement.Escape(ex.Message) + "</Mensagem>" +
                                           "</MensagemRetorno>" +
                                      "</ListaMensagemRetorno>" +
                                 "</ConsultarLoteRpsResposta>";
                }
            }
            else
            {
                // Logs the version even when the operation is disabled, then returns the host's
                // not-implemented reply.
                Log.WriteLine("plugin_prefeituramodernaws BeltaroConsultarLoteRps " + VERSAO);
                resposta = Rotinas.OperacaoNaoImplementada("BeltaroConsultarLoteRps");
            }                        
        }

        /// <summary>
        /// Looks a note up by RPS number instead of note number. Number normalization, key lookup
        /// and error handling follow the same pattern as BeltaroConsultarLoteRps, but there is no
        /// configuration gate, so the request is always sent.
        /// </summary>
        public void BeltaroConsultarNfseRps(BeltaroConsultarNfseRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            Log.WriteLine("plugin_prefeituramodernaws BeltaroConsultarNfseRps " + VERSAO);
            long NUMERO = -1;
            string StringTratada = Funcoes.FunGenericas.BuscaComplementosConfigurador(envio.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.Item, "formataNumero");            
            if (StringTratada == "nao")
                NUMERO = Int64.Parse(envio.ConsultarNfseRpsEnvio.IdentificacaoRps.Numero);
            else
                NUMERO = Int64.Parse(FormataNumero(envio.ConsultarNfseRpsEnvio.IdentificacaoRps.Numero));


            // Uses the NumeroRps query parameter on the same "/consultar" path used for note
            // numbers.
            url = url + SERVICOS[1] + "?" + "NumeroRps=" + NUMERO;            
            token = Funcoes.FunGenericas.BuscaChaveConfigurador(envio.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.Item);
            Log.WriteLine("ENVIO convertido\r\n" + url);

            IRestResponse RESPOSTA_PLUGIN = Requisicao<String>(Method.GET, url, ref token, string.Empty);
            Log.WriteLine("RESPOSTA\r\n" + RESPOSTA_PLUGIN.Content);

            try
            {
                // Unlike the lote query, this error reply has code E, no Situacao and no Correcao.
                if (RESPOSTA_PLUGIN.StatusCode != HttpStatusCode.OK)
                {
                    Erro_generico_prefeituramoderna ERRO = Newtonsoft.Json.JsonConvert.DeserializeObject<Erro_generico_prefeituramoderna>(RESPOSTA_PLUGIN.Content);
                    string errosRetornoAPI = string.Empty;
                    foreach (var erroAPI in ERRO.Message.DetailError)
                        errosRetornoAPI += erroAPI + ". ";
                    resposta = "<ConsultarNfseRpsResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
                               "<ListaMensagemRetorno>" +
                                 "<MensagemRetorno>" +
                                   "<Codigo>E</Codigo>" +
                                   "<Mensagem>" + SecurityElement.Escape(errosRetornoAPI.Trim()) + "</Mensagem>" +
                                 "</MensagemRetorno>" +
                               "</ListaMensagemRetorno>" +
                               "</ConsultarNfseRpsResposta>";
                }
                else
                {
                    // The note is returned directly under the response root, without a ListaNfse
                    // wrapper. Fixed values 2 are added for OptanteSimplesNacional and
                    // IncentivoFiscal, independent of the API reply.
                    Consulta_response_prefeituramoderna RESPONSE = Newtonsoft.Json.JsonConvert.DeserializeObject<Consulta_response_prefeituramoderna>(RESPOSTA_PLUGIN.Content);
                    resposta = "<ConsultarNfseRpsResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
                              "<CompNfse><Nfse><InfNfse>" +
                              "<Numero>" + RESPONSE.DadosNfse.NumeroNfse + "</Numero>" +
                              "<CodigoVerificacao>" + RESPONSE.DadosNfse.CodigoValidacao + "</CodigoVerificacao>" +
                              "<DataEmissao>" + RESPONSE.DadosNfse.DataEmissao.Replace(" ", "T") + "</DataEmissao>" +
                              "<DeclaracaoPrestacaoServico>" +
                              "<InfDeclaracaoPrestacaoServico>" +
                              "<Rps>" +
                              "<IdentificacaoRps>" +
                              "<Numero>" + RESPONSE.DadosNfse.Rps.Numero + "</Numero>" +
                              "<Serie>" + RESPONSE.DadosNfse.Rps.Serie + "</Serie>" +
                              "<Tipo>" + RESPONSE.DadosNfse.Rps.Tipo + "</Tipo>" +
                              "</IdentificacaoRps>" +
                              "<DataEmissao>" + RESPONSE.DadosNfse.Rps.DataEmissao.Replace(" ", "") + "T00:00:00</DataEmissao>" +
                              " <Status>0</Status>" +
                              "</Rps>" +
                              "<Competencia>" + RESPONSE.DadosNfse.Rps.DataEmissao.Replace(" ", "") + "T00:00:00</Competencia>" +
                              "<OptanteSimplesNacional>2</OptanteSimplesNacional>" +
                              "<IncentivoFiscal>2</IncentivoFiscal>" +
                              "</InfDeclaracaoPrestacaoServico>" +
                              "</DeclaracaoPrestacaoServico>" +
                              "</InfNfse></Nfse></CompNfse>" +                              
                              "</ConsultarNfseRpsResposta>";
                }
            }
            catch (Exception ex)
            {
                resposta = "<ConsultarNfseRpsResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
                             "<ListaMensagemRetorno>" +
                             "<MensagemRetorno>" +
                             "<Codigo>E97</Codigo>" +
                             "<Mensagem>" + SecurityElement.Escape(ex.Message) + "</Mensagem>" +
                             "</MensagemRetorno>" +
                             "</ListaMensagemRetorno>" +
                             "</ConsultarNfseRpsResposta>";
            }
        }

        /// <summary>
        /// Answers a range query with at most one note: only Faixa.NumeroNfseFinal is sent. For
        /// example, a range of 10 to 15 queries note 15 alone, and the initial number is ignored.
        /// </summary>
        public void BeltaroConsultarNfse(BeltaroConsultarNfseEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            Log.WriteLine("plugin_prefeituramodernaws BeltaroConsultarNfse " + VERSAO);
            long NUMERO = -1;
            string StringTratada = Funcoes.FunGenericas.BuscaComplementosConfigurador(envio.ConsultarNfseFaixaEnvio.Prestador.CpfCnpj.Item, "formataNumero");
            if (StringTratada == "nao")
                NUMERO = Int64.Parse(envio.ConsultarNfseFaixaEnvio.Faixa.NumeroNfseFinal);
            else
                NUMERO = Int64.Parse(FormataNumero(envio.ConsultarNfseFaixaEnvio.Faixa.NumeroNfseFinal));

            // Same "NumeroNfse" parameter and path as the lote query.
            url = url + SERVICOS[1] + "?" + "NumeroNfse=" + NUMERO;

            token = Funcoes.FunGenericas.BuscaChaveConfigurador(envio.ConsultarNfseFaixaEnvio.Prestador.CpfCnpj.Item);
            Log.WriteLine("ENVIO convertido\r\n" + url);

            IRestResponse RESPOSTA_PLUGIN = Requisicao<String>(Method.GET, url, ref token, string.Empty);
            Log.WriteLine("RESPOSTA\r\n" + RESPOSTA_PLUGIN.Content);

            try
            {
                // Uses the ConsultarNfseFaixaResposta root with code E, matching the RPS query's
                // error layout.
                if (RESPOSTA_PLUGIN.StatusCode != HttpStatusCode.OK)
                {
                    Erro_generico_prefeituramoderna ERRO = Newtonsoft.Json.JsonConvert.DeserializeObject<Erro_generico_prefeituramoderna>(RESPOSTA_PLUGIN.Content);
                    string errosRetornoAPI = string.Empty;
                    foreach (var erroAPI in ERRO.Message.DetailError)
                        errosRetornoAPI += erroAPI + ". ";
                    resposta = "<ConsultarNfseFaixaResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
                               "<ListaMensagemRetorno>" +
                                 "<MensagemRetorno>" +
                                   "<Codigo>E</Codigo>" +
                                   "<Mensagem>" + SecurityElement.Escape(errosRetornoAPI.Trim()) + "</Mensagem>" +
                                 "</MensagemRetorno>" +
                               "</ListaMensagemRetorno>" +
                               "</ConsultarNfseFaixaResposta>";
                }
                else
                {
                    // Wraps the single note in ListaNfse. RPS Tipo 0 in the reply is reported as
                    // 1, other values pass through. As in the RPS query, OptanteSimplesNacional
                    // and IncentivoFiscal are fixed at 2.
                    Consulta_response_prefeituramoderna RESPONSE = Newtonsoft.Json.JsonConvert.DeserializeObject<Consulta_response_prefeituramoderna>(RESPOSTA_PLUGIN.Content);
                    resposta = "<ConsultarNfseFaixaResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
                              "<ListaNfse>" +
                              "<CompNfse><Nfse><InfNfse>" +
                              "<Numero>" + RESPONSE.DadosNfse.NumeroNfse + "</Numero>" +
                              "<CodigoVerificacao>" + RESPONSE.DadosNfse.CodigoValidacao + "</CodigoVerificacao>" +
                              "<DataEmissao>" + RESPONSE.DadosNfse.DataEmissao.Replace(" ", "T") + "</DataEmissao>" +
                              "<DeclaracaoPrestacaoServico>" +
                              "<InfDeclaracaoPrestacaoServico>" +
                              "<Rps>" +
                              "<IdentificacaoRps>" +
                              "<Numero>" + RESPONSE.DadosNfse.Rps.Numero + "</Numero>" +
                              "<Serie>" + RESPONSE.DadosNfse.Rps.Serie + "</Serie>" +
                              "<Tipo>" + (RESPONSE.DadosNfse.Rps.Tipo == 0 ? 1 : RESPONSE.DadosNfse.Rps.Tipo) + "</Tipo>" +
                              "</IdentificacaoRps>" +
                              "<DataEmissao>" + RESPONSE.DadosNfse.Rps.DataEmissao.Replace(" ", "") + "T00:00:00</DataEmissao>" +
                              " <Status>0</Status>" +
                              "</Rps>" +
                              "<Competencia>" + RESPONSE.DadosNfse.Rps.DataEmissao.Replace(" ", "") + "T00:00:00</Competencia>" +
                              "<OptanteSimplesNacional>2</OptanteSimplesNacional>" +
                              "<IncentivoFiscal>2</IncentivoFiscal>" +
                              "</InfDeclaracaoPrestacaoServico>" +
                              "</DeclaracaoPrestacaoServico>" +
                              "</InfNfse></Nfse></CompNfse>" +
                              "</ListaNfse>" +
                              "</ConsultarNfseFaixaResposta>";
                }
            }
            catch (Exception ex)
            {
                resposta = "<ConsultarNfseFaixaResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
                             "<ListaMensagemRetorno>" +
                             "<MensagemRetorno>" +
                             "<Codigo>E97</Codigo>" +
                             "<Mensagem>" + SecurityElement.Escape(ex.Message) + "</Mensagem>" +
                             "</MensagemRetorno>" +
                             "</ListaMensagemRetorno>" +
                             "</ConsultarNfseFaixaResposta>";
            }
        }

        /// <summary>
        /// Cancels one note. As in the synchronous send, the conversion runs before the try block,
        /// so a non-numeric inscrição municipal or note number throws to the caller instead of
        /// producing an E97 reply.
        /// </summary>
        public void BeltaroCancelarNfse(BeltaroCancelarNfseEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            Log.WriteLine("plugin_prefeituramodernaws BeltaroCancelarNfse " + VERSAO);           
            // Also assigns token through the ref parameter before the request is made.
            Cancela_prefeituramoderna ENVIO = ConverteCancelarNfseEnvio(envio, ref token);
            // This JSON comes from DataContractJsonSerializer and is only logged. The request body
            // is serialized separately with Newtonsoft.Json inside Requisicao.
            string JSON_ENVIO = this.ConverteObjectParaJSon(ENVIO);

            Log.WriteLine("ENVIO convertido\r\n" + JSON_ENVIO);
            // Appends "/cancelar".
            url = url + SERVICOS[2];

            IRestResponse RESPOSTA_PLUGIN = Requisicao<Cancela_prefeituramoderna>(Method.POST, url, ref token, ENVIO);
            Log.WriteLine("RESPOSTA\r\n" + RESPOSTA_PLUGIN.Content);

            try
            {
                // API error messages are joined with ". " as in the other operations and reported
                // as E99, with a fixed Correcao text.
                if (RESPOSTA_PLUGIN.StatusCode != HttpStatusCode.OK)
                {
                    Erro_generico_prefeituramoderna ERRO = Newtonsoft.Json.JsonConvert.DeserializeObject<Erro_generico_prefeituramoderna>(RESPOSTA_PLUGIN.Content);
                    string errosRetornoAPI = string.Empty;
                    foreach (var erroAPI in ERRO.Message.DetailError)
                        errosRetornoAPI += erroAPI + ". ";
                    resposta = "<CancelarNfseResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
                               "<ListaMensagemRetorno>" +
                                 "<MensagemRetorno>" +
                                   "<Codigo>E99</Codigo>" +
                                   "<Mensagem>" + SecurityElement.Escape(errosRetornoAPI.Trim()) + "</Mensagem>" +
                                   "<Correcao>Verifcar erro retornado!</Correcao>" +
                                 "</MensagemRetorno>" +
                               "</ListaMensagemRetorno>" +
                               "</CancelarNfseResposta>";
                }
                else
                {
                    // Deserializing still matters: content that isn't valid JSON for this model
                    // throws and is reported through the E97 catch. The confirmation itself is
                    // built from the request's IdentificacaoNfse and the local clock, not from
                    // fields of RESPONSE.
                    Cancela_response_prefeituramoderna RESPONSE = Newtonsoft.Json.JsonConvert.DeserializeObject<Cancela_response_prefeituramoderna>(RESPOSTA_PLUGIN.Content);
                    // Local time with no offset, formatted like yyyy-MM-ddTHH:mm:ss, used as the
                    // confirmation DataHora. CodigoCancelamento in the reply is fixed at 2,
                    // whatever the request asked for.
                    var data_cancelamento_encoded = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                    resposta = "<CancelarNfseResposta xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
                               "<RetCancelamento>" +
                               "<NfseCancelamento versao=\"2.00\">" +
                               "<Confirmacao>" +
                               "<Pedido>" +
                               "<InfPedidoCancelamento Id=\"\">" +
                               "<IdentificacaoNfse>" +
                               "<Numero>" + envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero + "</Numero>" +
                               "<CpfCnpj>" +
                               "<Cnpj>" + envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item + "</Cnpj>" +
                               "</CpfCnpj>" +
                               "<InscricaoMunicipal>" + envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal + "</InscricaoMunicipal>" +
                               "<CodigoMunicipio>" + envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio + "</CodigoMunicipio>" +
                               "</IdentificacaoNfse>" +
                               "<CodigoCancelamento>2</CodigoCancelamento>" +
                               "</InfPedidoCancelamento>" +
                               "</Pedido>"+
                               "<DataHora>" + data_cancelamento_encoded + "</DataHora>" +
                               "</Confirmacao>"+
                               "</NfseCancelamento>"+
                               "</RetCancelamento>"+
                               "</CancelarNfseResposta>";
                }
            }
            catch (Exception ex)
            {
                // Shares the E99 layout, with code E97 and the escaped exception message.
                resposta = "<CancelarNfseResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" +
                             "<ListaMensagemRetorno>" +
                             "<MensagemRetorno>" +
                             "<Codigo>E97</Codigo>" +
                             "<Mensagem>" + SecurityElement.Escape(ex.Message) + "</Mensagem>" +
                             "<Correcao>Verifcar erro retornado!</Correcao>" +
                             "</MensagemRetorno>" +
                             "</ListaMensagemRetorno>" +
                             "</CancelarNfseResposta>";
            }
        }

        /// <summary>
        /// A new RestClient is created per call. Accept, Content-Type and the raw token (no scheme
        /// prefix) are sent as headers. Execute does not throw on HTTP error codes, and RestSharp
        /// records transport failures in the response object, so callers see a non-OK status and
        /// take their error branch. The token parameter is passed by ref but is only read here.
        /// </summary>
        private IRestResponse Requisicao<T>(Method metodo, string url, ref string token, T envioPlugin)
        {
            Log.WriteLine("[Requisicao] URL: " + url);
            // Values 0xC00 and 0x3000 are the SecurityProtocolType members Tls12 and Tls13, which
            // .NET Framework 4.0 does not name, hence the numeric cast. This assignment is
            // process-wide, so every later HTTPS call in the host process also uses only these
            // protocols. A runtime that rejects Tls13 falls back to Tls12 alone.
            try { ServicePointManager.SecurityProtocol = (SecurityProtocolType)(0xc00 | 0x3000); }
            catch (NotSupportedException) { ServicePointManager.SecurityProtocol = (SecurityProtocolType)0xc00; }
            var client = new RestClient(url);            
            // RestSharp's timeout property is set to -1 for this client.
            client.Timeout = -1;
            RestRequest request = new RestRequest(metodo);
            request.AddHeader("Accept", "application/json");
            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("Authorization", token);
            if (metodo == Method.POST)
            {
                // Newtonsoft.Json serializes the body with default settings, without indentation,
                // so it can differ in formatting from the logged JSON.
                request.AddParameter("application/json", Newtonsoft.Json.JsonConvert.SerializeObject(envioPlugin), ParameterType.RequestBody);
            }
            return client.Execute(request);
        }

        /// <summary>
        /// Sends dadosJson with HttpWebRequest and returns the response body as text. It always
        /// writes a request body, so operacao must be a method that allows one. HttpWebRequest
        /// refuses a body on GET. On a WebException with a response, the error body is returned.
        /// Without a response, an empty string is returned. Other exceptions propagate.
        /// </summary>
        private string Transmite(string url, string operacao, string dadosJson, string token)
        {
            var responseText = "";
            Log.WriteLine("Url: " + url);
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

                request.Method = operacao;
                request.ContentType = "application/json";
                request.Accept = "application/json";

                // The key is sent without a scheme prefix, matching Requisicao.
                request.Headers["Authorization"] = token;

                var encoding = new UTF8Encoding();
                var bytes = encoding.GetBytes(dadosJson);

                // ContentLength is the UTF-8 byte count, not the character count, so accented text
                // is measured correctly.
                request.ContentLength = bytes.Length;

                using (var stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                    stream.Close();
                }

                // GetResponse throws WebException for HTTP error statuses, so in practice only
                // successful bodies are read here. Error bodies are read in the catch below.
                using (var response = request.GetResponse() as HttpWebResponse)
                {
                    if (request.HaveResponse &&
                        response != null)
                    {
                        using (var reader = new StreamReader(response.GetResponseStream()))
                        {
                            responseText = reader.ReadToEnd();
                        }
                    }
                }
            }
            catch (WebException e)
            {
                Log.WriteLine("WebException: " + e.Message);
                // A WebException without a response (DNS, connection or timeout failure) leaves
                // responseText empty. Only the message is logged.
                if (e.Response != null)
                {
                    using (HttpWebResponse erroResponse = (HttpWebResponse)e.Response)
                    {
                        using (var erroReader = new StreamReader(erroResponse.GetResponseStream()))
                        {
                            responseText = erroReader.ReadToEnd();
                        }
                    }
                }
            }

            return responseText;
        }

        /// <summary>
        /// Maps only the first RPS of the lote, together with ComplementoLote (prestador and
        /// observations) and ComplementoServicos (one API service line each). Int64.Parse and
        /// Int32.Parse throw on malformed fields. As a side effect it sets token to the key for the
        /// prestador's CPF/CNPJ.
        /// </summary>
        public Envio_prefeituramoderna ConverteEnviarLoteRpsEnvio(BeltaroEnviarLoteRpsEnvio orig, ref string token)
        {
            string enviarCodigoLC116 = string.Empty;
            // Both settings are looked up by the lote's CPF/CNPJ, while the key later uses the
            // prestador's CPF/CNPJ from ComplementoLote.
            enviarCodigoLC116 = Funcoes.FunGenericas.BuscaComplementosConfigurador(orig.EnviarLoteRpsEnvio.LoteRps.CpfCnpj.Item, "enviarCodigoLC116");

            string codigoMunicipalAtividade = string.Empty;
            codigoMunicipalAtividade = Funcoes.FunGenericas.BuscaComplementosConfigurador(orig.EnviarLoteRpsEnvio.LoteRps.CpfCnpj.Item, "codigoMunicipalAtividade");

            Envio_prefeituramoderna RESULT = new Envio_prefeituramoderna();

            tcDadosPrestador PRESTADOR = orig.ComplementoLote.DadosPrestador;            
            tcDadosTomador TOMADOR = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Tomador;
            tcInfRps RPS = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps;
            tcDadosServico SERVICO = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico;
            tcValoresDeclaracaoServico VALORES = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.Valores;
            tcInfDeclaracaoPrestacaoServico INFDECLARACAOPRESTACAOSERVICO = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico;
            // MunicipioPrestacao is the service's municipality code. Observacoes comes from the
            // lote complement, not from the RPS.
            DadosNota DADOSNOTA = new DadosNota();
            DADOSNOTA.MunicipioPrestacao = SERVICO.CodigoMunicipio;
            DADOSNOTA.Observacoes = orig.ComplementoLote.Observacao;

            // * AJUSTE DA NATUREZA DE OPERAÇÃO CONFORME IIF DE EXIGIBILIDADE ISS:
            //      1 -> 1 - Exigível
            //      2 -> 3 - Isenção
            //      3 -> 3 - Exportação
            //      4 -> 1 - Exigibilidade Suspensa por Decisão Judicial
            //      5 -> 4 - Exigibilidade Suspensa por Processo Administrativo
            //      6 -> 5 - Não incidência no Município.
            //      7 -> 6 - Imune.
            // *

                   
            if (SERVICO.IssRetido == 1)
                DADOSNOTA.IssRetido = "S";
            else
                DADOSNOTA.IssRetido = "N";

            // The CNAE comes from the first complementary service only, even when there are
            // several service lines.
            Atividade ATIVIDADE = new Atividade();
            ATIVIDADE.CodigoCnae = orig.ComplementoServicos[0].Servico.CodigoCnae.ToString();

            // The activity code is decided in three steps, and the order matters. First comes the
            // service list item without dots, e.g. "14.01" becomes 1401. With enviarCodigoLC116
            // set to "sim" (any case), Codigo becomes the CNAE and 1401 moves to CodigoLc116.
            // Finally, a numeric codigoMunicipalAtividade overrides Codigo. A non-numeric value is
            // logged and Codigo keeps the earlier result.
            ATIVIDADE.Codigo = Int64.Parse(orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.ItemListaServico.Replace(".", ""));
            if (enviarCodigoLC116.Equals("sim", StringComparison.OrdinalIgnoreCase))
            {
                ATIVIDADE.Codigo = orig.ComplementoServicos[0].Servico.CodigoCnae;
                ATIVIDADE.CodigoLc116 = Int64.Parse(orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.ItemListaServico.Replace(".", ""));
            }

            if (!string.IsNullOrEmpty(codigoMunicipalAtividade))
            {
                long valorConvertido;
                if (!Int64.TryParse(codigoMunicipalAtividade, out valorConvertido))
                    Log.WriteLine(" [ConverteEnviarLoteRpsEnvio]: Não foi possível converter o valor " + codigoMunicipalAtividade);
                else
                    ATIVIDADE.Codigo = valorConvertido;
            }

            Prestador PRESTADOR_ENVIO = new Prestador();
            // The prestador is identified to the API only by inscrição municipal parsed as long.
            // Leading zeros are dropped, and any non-digit throws.
            PRESTADOR_ENVIO.InscricaoMunicipal = Int64.Parse(PRESTADOR.IdentificacaoPrestador.InscricaoMunicipal);

            Rps RPS_ENVIO = new Rps();
            RPS_ENVIO.Numero = Int64.Parse(RPS.IdentificacaoRps.Numero);
            RPS_ENVIO.Serie = RPS.IdentificacaoRps.Serie;
            // Tipo is converted through its string form, so its ToString must yield digits for
            // Int32.Parse to succeed.
            RPS_ENVIO.Tipo = Int32.Parse(RPS.IdentificacaoRps.Tipo.ToString());
            // Date only, without time. The query replies rebuild a date-time by appending
            // T00:00:00.
            RPS_ENVIO.DataEmissao = RPS.DataEmissao.ToString("yyyy-MM-dd");
            Tomador TOMADOR_ENVIO = new Tomador();
            // More than 11 characters means a legal entity ("J"), otherwise "F". A "J" document
            // shorter than 14 characters is left-padded with zeros, e.g. 13 digits gain one
            // leading zero. An 11-digit CPF passes through unchanged.
            TOMADOR_ENVIO.TipoPessoa = (TOMADOR.IdentificacaoTomador.CpfCnpj.Item.Length > 11) ? "J" : "F";
            TOMADOR_ENVIO.NrDocumento = (TOMADOR_ENVIO.TipoPessoa.Equals("J") && TOMADOR.IdentificacaoTomador.CpfCnpj.Item.Length < 14) ? TOMADOR.IdentificacaoTomador.CpfCnpj.Item.PadLeft(14,'0') : TOMADOR.IdentificacaoTomador.CpfCnpj.Item;
            TOMADOR_ENVIO.RazaoSocial = TOMADOR.RazaoSocial;
            Endereco ENDERECO_ENVIO = new Endereco();
            ENDERECO_ENVIO.Logradouro = TOMADOR.Endereco.Endereco;
            ENDERECO_ENVIO.Numero = TOMADOR.Endereco.Numero;
            ENDERECO_ENVIO.Complemento = TOMADOR.Endereco.Complemento;
            ENDERECO_ENVIO.Bairro = TOMADOR.Endereco.Bairro;
            ENDERECO_ENVIO.Municipio = TOMADOR.Endereco.CodigoMunicipio;
            // CEP is sent as an integer. A hyphen makes Int32.Parse throw, and leading zeros are
            // lost in the number.
            ENDERECO_ENVIO.Cep = Int32.Parse(TOMADOR.Endereco.Cep);

            // This Contato comes from the query model namespace through the using alias at the
            // top, not from the sending namespace like the other parts.
            Contato CONTATO_ENVIO = new Contato();
            CONTATO_ENVIO.Telefone = TOMADOR.Contato.Telefone;
            CONTATO_ENVIO.Email = TOMADOR.Contato.Email;
            TOMADOR_ENVIO.Endereco = ENDERECO_ENVIO;
            TOMADOR_ENVIO.Contato = CONTATO_ENVIO;
            // The base is the service value minus deductions and the unconditioned discount, e.g.
            // 1000 - 100 - 50 = 850. The same value is sent as the total of the invoice.
            decimal BC = VALORES.ValorServicos - VALORES.ValorDeducoes - VALORES.DescontoIncondicionado;

            // Withheld taxes, discounts and ISS are copied from the request. ValorOutrasDeducoes,
            // ValorLiquidoNota, ValorTotalTributos and ValorCredito are sent as zero.
            Valores VALORES_ENVIO = new Valores();
            VALORES_ENVIO.ValorServicos = VALORES.ValorServicos;
            VALORES_ENVIO.ValorDeducoes = VALORES.ValorDeducoes;
            VALORES_ENVIO.ValorOutrasDeducoes = 0.00m;
            VALORES_ENVIO.ValorPis = VALORES.ValorPis;
            VALORES_ENVIO.ValorCofins = VALORES.ValorCofins;
            VALORES_ENVIO.ValorInss = VALORES.ValorInss;
            VALORES_ENVIO.ValorIr = VALORES.ValorIr;
            VALORES_ENVIO.ValorCsll = VALORES.ValorCsll;
            VALORES_ENVIO.OutrasRetencoes = VALORES.OutrasRetencoes;
            VALORES_ENVIO.DescontoIncondicionado = VALORES.DescontoIncondicionado;
            VALORES_ENVIO.DescontoCondicionado = VALORES.DescontoCondicionado;
            VALORES_ENVIO.BaseCalculo = BC;
            VALORES_ENVIO.Aliquota = VALORES.Aliquota;
            VALORES_ENVIO.ValorIss = VALORES.ValorIss;
            VALORES_ENVIO.ValorLiquidoNota = 0.00m;
            VALORES_ENVIO.ValorTotalTributos = 0.00m;
            VALORES_ENVIO.ValorCredito = 0.00m;
            VALORES_ENVIO.ValorTotalNota = BC;

            // The key lookup is placed here so that the caller's token holds the right key once
            // conversion returns, before Requisicao runs.
            token = Funcoes.FunGenericas.BuscaChaveConfigurador(orig.ComplementoLote.DadosPrestador.IdentificacaoPrestador.CpfCnpj.Item);

            List<Servico> LISTASERVICOS = new List<Servico>();
            // One API service per complementary service, with unit fixed as "UN". An empty
            // ComplementoServicos would already have failed at the CNAE lookup above.
            for (int i = 0; i < orig.ComplementoServicos.Length; i++)
            {
                LISTASERVICOS.Add(new Servico()
                {
                    Unidade = "UN",
                    Quantidade = orig.ComplementoServicos[i].Quantidade,
                    Descricao = orig.ComplementoServicos[i].Servico.Discriminacao,
                    ValorUnitario = orig.ComplementoServicos[i].ValorUnitario,
                });
            }
           
            // AJUSTE DA NATUREZA DE OPERAÇÃO -> LAYOUT: "Dados ou Pagamento": https://api.prefeituramoderna.com.br/v2/#section/Emissao/Dados-ou-Pagamento:~:text=ESTA%20EREC:~:text=2%20%2D%20ESTA%20ADM,5%20%2D%20Simples%20Nacional
            switch (VALORES.ExigibilidadeISS)
            {
                // An ExigibilidadeISS outside 1–7 matches no case, so NaturezaOperacao keeps the
                // default value of the DadosNota type.
                case 1:
                case 4:
                    DADOSNOTA.NaturezaOperacao = 1; // Operação tributável
                    break;
                case 2:
                case 3:
                    DADOSNOTA.NaturezaOperacao = 3; // Isenção ISS - Exportação de servico, conf item 3.3
                    break;
                case 5:
                    DADOSNOTA.NaturezaOperacao = 4; // 4 ->  Exigibilidade Suspensa por Processo Administrativo
                    break;
                case 6:
                    DADOSNOTA.NaturezaOperacao = 5; // 5 -> Não tributável
                    break;
                case 7:
                    DADOSNOTA.NaturezaOperacao = 6; // 6 - Isenção ISS - Imunidade tributária, conf item 2.3
                    break;
            }

            DADOSNOTA.Atividade = ATIVIDADE;
            DADOSNOTA.Prestador = PRESTADOR_ENVIO;
            DADOSNOTA.Rps = RPS_ENVIO;
            DADOSNOTA.Servicos = LISTASERVICOS;
            DADOSNOTA.Tomador = TOMADOR_ENVIO;
            DADOSNOTA.Valores = VALORES_ENVIO;

            // The API body wraps all note data in a single DadosNota.
            RESULT.DadosNota = DADOSNOTA;

            return RESULT;
        }

        /// <summary>
        /// Builds the cancellation body: prestador inscrição municipal, note number and a fixed
        /// reason text. It also assigns token to the key for the note's CPF/CNPJ. The note number
        /// follows the same "formataNumero" rule as the queries: only "nao" skips FormataNumero.
        /// </summary>
        public Cancela_prefeituramoderna ConverteCancelarNfseEnvio(BeltaroCancelarNfseEnvio orig, ref string token)
        {
            token = Funcoes.FunGenericas.BuscaChaveConfigurador(orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item);
            Cancela_prefeituramoderna RESULT = new Cancela_prefeituramoderna();
            nfse_cancela_prefeituramoderna_v2.Request.Prestador PRESTADOR = new nfse_cancela_prefeituramoderna_v2.Request.Prestador();
            PRESTADOR.InscricaoMunicipal = Int64.Parse(orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal);
            Cancelamento CANCELAMENTO = new Cancelamento();
            CANCELAMENTO.Motivo = "Servico nao prestado";
            nfse_cancela_prefeituramoderna_v2.Request.DadosNota DADOSNOTA = new nfse_cancela_prefeituramoderna_v2.Request.DadosNota();
            
            string StringTratada = Funcoes.FunGenericas.BuscaComplementosConfigurador(orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item, "formataNumero");
            // Exact, case-sensitive comparison: "NAO" or "não" still go through FormataNumero.
            if(StringTratada == "nao")
                DADOSNOTA.Numero = Int64.Parse(orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero);
            else
                DADOSNOTA.Numero = Int64.Parse(FormataNumero(orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero));
            DADOSNOTA.Cancelamento = CANCELAMENTO;
            DADOSNOTA.Prestador = PRESTADOR;
            RESULT.DadosNota = DADOSNOTA;
            return RESULT;
        }

        /// <summary>
        /// Serializes with DataContractJsonSerializer and decodes the bytes as UTF-8. The catch
        /// only rethrows, so serialization errors propagate with their original stack. Its result
        /// is used only for logging.
        /// </summary>
        private string ConverteObjectParaJSon<T>(T obj)
        {
            try
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));

                MemoryStream stream = new MemoryStream();
                serializer.WriteObject(stream, obj);
                string JSONretorno = System.Text.Encoding.UTF8.GetString(stream.ToArray());
                stream.Close();

                return JSONretorno;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Strips a 4-character prefix from numbers longer than 9 characters, e.g. a 15-character
        /// "202400000000123" becomes "00000000123", which callers parse to 123. Values of 9 or
        /// fewer characters are returned unchanged. A null argument throws.
        /// </summary>
        private string FormataNumero(string psnumero)
        {
            if (psnumero.Length > 9)
            {
                return psnumero.Substring(4);
            }
            else
            {
                return psnumero;
            }
        }
    }
}
