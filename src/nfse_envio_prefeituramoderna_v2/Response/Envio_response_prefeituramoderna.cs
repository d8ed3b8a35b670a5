/*
 * Models a JSON reply as a wrapper whose DadosNfse carries a number, competence, issue date and
 * message. It is a distinct type from the same-named DadosNfse classes in the other namespaces.
 */
using Newtonsoft.Json;

namespace nfse_envio_prefeituramoderna_v2.Response
{   
    public class Envio_response_prefeituramoderna
    {
        [JsonProperty("DadosNfse")]
        public DadosNfse DadosNfse { get; set; }
    }

    public class DadosNfse
    {
        [JsonProperty("Numero")]
        public long Numero { get; set; }

        [JsonProperty("Competencia")]
        public int Competencia { get; set; }

        [JsonProperty("DataEmissao")]
        public string DataEmissao { get; set; }

        [JsonProperty("Mensagem")]
        public string Mensagem { get; set; }

    }
}
