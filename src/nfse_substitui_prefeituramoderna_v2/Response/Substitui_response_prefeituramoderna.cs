/*
 * Models a JSON reply as a wrapper around its own DadosNfse. That type has the same fields as the
 * sending reply's DadosNfse plus DataCancelamento, but it is a separate type in its own namespace.
 */
using Newtonsoft.Json;

namespace nfse_substitui_prefeituramoderna_v2.Response
{   
    public class Substitui_response_prefeituramoderna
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

        /// <summary>
        /// This is held as text, like DataEmissao, and it is null when the JSON leaves it out.
        /// </summary>
        [JsonProperty("DataCancelamento")]
        public string DataCancelamento { get; set; }

        [JsonProperty("Mensagem")]
        public string Mensagem { get; set; }

    }
}
