/*
 * Models the JSON body that replaces an issued note: "DadosNota" carries two note numbers, Numero
 * and Substituta, plus a cancellation reason and the provider's municipal registration. These
 * classes repeat the cancel request's shapes with one extra field, but they are distinct types in
 * their own namespace, so instances of one cannot be assigned where the other is expected.
 */
using Newtonsoft.Json;

namespace nfse_substitui_prefeituramoderna_v2.Request
{
    public class Substitui_prefeituramoderna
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
        private long _numero;
        /// <summary>
        /// Like Numero, this is a non-nullable long, so a value never set is written as 0 rather
        /// than left out.
        /// </summary>
        private long _substituta;
        private Cancelamento _cancelamento;
        private Prestador _prestador;

        [JsonProperty("Numero")]
        public long Numero { get { return _numero; } set { _numero = value; } }
        [JsonProperty("Substituta")]
        public long Substituta { get { return _substituta; } set { _substituta = value; } }
        [JsonProperty("Cancelamento")]
        public Cancelamento Cancelamento { get { return _cancelamento; } set { _cancelamento = value; } }
        [JsonProperty("Prestador")]
        public Prestador Prestador { get { return _prestador; } set { _prestador = value; } }
    }
}
