/*
 * Two request parts serialized with Newtonsoft.Json, a contact with phone and email and a
 * cancellation with its reason; JsonProperty gives each property a JSON name equal to its own.
 */
using Newtonsoft.Json;

namespace nfse_consulta_prefeituramoderna_v2.Request
{
    public class Contato
    {
        private string _telefone;
        private string _email;
        [JsonProperty("Telefone")]
        public string Telefone { get { return _telefone; } set { _telefone = value; } }
        [JsonProperty("Email")]
        public string Email { get { return _email; } set { _email = value; } }
    }

    public class Cancelamento
    {
        private string _motivo;
        [JsonProperty("Motivo")]
        public string Motivo { get { return _motivo; } set { _motivo = value; } }
    }
}
