/*
 * Deserialization target for the cancel reply: the root's "DadosNfse" member maps to DadosNfse,
 * which carries the note number, the competence value, the emission and cancellation dates and a
 * message. If the reply has no "DadosNfse", the property stays null, so callers must check it
 * before reading any field.
 */
using Newtonsoft.Json;

namespace nfse_cancela_prefeituramoderna_v2.Response
{
    public class Cancela_response_prefeituramoderna
    {
        private DadosNfse _dadosNfse;
        [JsonProperty("DadosNfse")]
        public DadosNfse DadosNfse { get { return _dadosNfse;} set { _dadosNfse = value; } }
    }

    public class DadosNfse
    {
        private long _numero;
        private int _competencia;
        /// <summary>
        /// Both dates are typed as string, so any parsing into a date type is left to the caller.
        /// </summary>
        private string _dataEmissao;
        private string _dataCancelamento;
        private string _mensagem;
        [JsonProperty("Numero")]
        public long Numero { get { return _numero; } set { _numero = value; } }
        [JsonProperty("Competencia")]
        public int Competencia { get { return _competencia; } set { _competencia = value; } }
        [JsonProperty("DataEmissao")]
        public string DataEmissao { get { return _dataEmissao; } set { _dataEmissao = value; } }
        [JsonProperty("DataCancelamento")]
        public string DataCancelamento { get { return _dataCancelamento; } set { _dataCancelamento = value; } }
        [JsonProperty("Mensagem")]
        public string Mensagem { get { return _mensagem; } set { _mensagem = value; } }
    }
}
