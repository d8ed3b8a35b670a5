/*
 * Maps an error body whose Message object lists detail strings. DetailError is null when absent
 * and empty when the JSON sends [].
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace nfse_errogenerico_prefeituramoderna_v2.Response
{
    public class Erro_generico_prefeituramoderna
    {
        [JsonProperty("Message")]
        public Message Message { get; set; }
    }

    public class Message
    {
        [JsonProperty("DetailError")]
        public List<string> DetailError { get; set; }
    }
}
