using Newtonsoft.Json;

namespace nfse_errogenerico_prefeituramoderna_v2.Response
{
    /// <summary>
    /// Shape of an error reply. Deserializing it leaves Message null when the JSON has no Message
    /// property.
    /// </summary>
    public class Erro_generico_prefeituramoderna
    {
        [JsonProperty("Message")]
        public Message Message { get; set; }
    }
}
