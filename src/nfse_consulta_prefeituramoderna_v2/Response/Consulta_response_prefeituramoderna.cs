using Newtonsoft.Json;

namespace nfse_consulta_prefeituramoderna_v2.Response
{
    /// <summary>
    /// The DadosNfse used here is declared in DadosNfse.cs, in this same namespace, so its fields
    /// come from that definition.
    /// </summary>
    public class Consulta_response_prefeituramoderna
    {
        private DadosNfse _dadosNfse;
        [JsonProperty("DadosNfse")]
        public DadosNfse DadosNfse { get { return _dadosNfse; } set { _dadosNfse = value; } }
    }
}
