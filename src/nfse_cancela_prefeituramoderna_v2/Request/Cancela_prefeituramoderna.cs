/*
 * Builds the JSON body of a cancel request: the root's single "DadosNota" member holds the note
 * number, a "Cancelamento" object with the reason text and a "Prestador" object with the municipal
 * registration. Serializing the root walks these nested objects in that shape, and each
 * JsonProperty fixes the key name whatever the C# property is called.
 */
using Newtonsoft.Json;

namespace nfse_cancela_prefeituramoderna_v2.Request
{
    public class Cancela_prefeituramoderna
    {
        private DadosNota _dadosNota;
        [JsonProperty("DadosNota")]
        public DadosNota DadosNota { get { return _dadosNota; } set { _dadosNota = value; } }
    }
    public class Cancelamento
    {
        private string _motivo;
        [JsonProperty("Motivo")]
        public string Motivo { get { return _motivo; } set { _motivo = value; } }
    }

    public class Prestador
    {
        private long _inscricaoMunicipal;
        [JsonProperty("InscricaoMunicipal")]
        public long InscricaoMunicipal { get { return _inscricaoMunicipal; } set { _inscricaoMunicipal = value; } }
    }

    public class DadosNota
    {
        /// <summary>
        /// Numero is a non-nullable long, so a number never set is written as 0 rather than left
        /// out.
        /// </summary>
        private long _numero;
        private Cancelamento _cancelamento;
        private Prestador _prestador;

        [JsonProperty("Numero")]
        public long Numero { get { return _numero; } set { _numero = value; } }
        [JsonProperty("Cancelamento")]
        public Cancelamento Cancelamento { get { return _cancelamento; } set { _cancelamento = value; } }
        [JsonProperty("Prestador")]
        public Prestador Prestador { get { return _prestador; } set { _prestador = value; } }
    }
}
