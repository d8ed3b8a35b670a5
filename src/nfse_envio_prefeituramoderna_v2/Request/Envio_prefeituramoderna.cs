/*
 * Models the JSON body that submits a service invoice: the root's "DadosNota" carries where and
 * how the service was done, the activity codes, the provider, the customer with address and
 * contact, the RPS identification, a list of services and the tax values. The caller fills this
 * tree and a Newtonsoft serializer writes it as nested objects keyed by the JsonProperty names.
 * Most scalars are nullable, so an unset value stays null instead of becoming 0; under default
 * serializer settings these nulls are still written as JSON null, except CodigoLc116, which is
 * dropped when null. Nothing here validates or computes values.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using nfse_consulta_prefeituramoderna_v2.Request;

namespace nfse_envio_prefeituramoderna_v2.Request
{
    /// <summary>
    /// An instance serializes to an object with the single key "DadosNota"; the root adds nothing
    /// else.
    /// </summary>
    public class Envio_prefeituramoderna
    {
        private DadosNota _dadosNota;
        [JsonProperty("DadosNota")]
        public DadosNota DadosNota { get { return _dadosNota; } set { _dadosNota = value; } }
    }


    public class Atividade
    {
        /// <summary>
        /// Codigo is nullable, so leaving it unset is told apart from sending 0, and CodigoCnae is
        /// a string, so its characters go out exactly as given.
        /// </summary>
        private long? _codigo;
        private string _codigoCnae;
        private long? _codigoLc116;

        [JsonProperty("Codigo")]
        public long? Codigo { get { return _codigo; } set { _codigo = value; } }
        [JsonProperty("CodigoCnae")]
        public string CodigoCnae { get { return _codigoCnae; } set { _codigoCnae = value; } }
        /// <summary>
        /// DefaultValueHandling.Ignore compares against the default of long?, which is null, so the
        /// key is omitted only when no value was set; an explicit 0 is still written.
        /// </summary>
        [JsonProperty("CodigoLc116", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? CodigoLc116 { get { return _codigoLc116; } set { _codigoLc116 = value; } }

    }

    public class Prestador
    {
        /// <summary>
        /// Nullable here, unlike the provider number in the cancel and substitute requests, so a
        /// submission without it still writes the key, with null, under default settings.
        /// </summary>
        private long? _inscricaoMunicipal;
        [JsonProperty("InscricaoMunicipal")]
        public long? InscricaoMunicipal { get { return _inscricaoMunicipal; } set { _inscricaoMunicipal = value; } }
    }
    /// <summary>
    /// The street number is a string, so non-numeric values pass through as given.
    /// </summary>
    public class Endereco
    {
        private string _logradouro;
        private string _numero;
        private string _complemento;
        private string _bairro;
        /// <summary>
        /// Municipio and Cep are int?, so they are written as JSON numbers, not strings.
        /// </summary>
        private int? _municipio;
        private int? _cep;
        [JsonProperty("Logradouro")]
        public string Logradouro { get { return _logradouro; } set { _logradouro = value; } }
        [JsonProperty("Numero")]
        public string Numero { get { return _numero; } set { _numero = value; } }
        [JsonProperty("Complemento")]
        public string Complemento { get { return _complemento; } set { _complemento = value; } }
        [JsonProperty("Bairro")]
        public string Bairro { get { return _bairro; } set { _bairro = value; } }
        [JsonProperty("Municipio")]
        public int? Municipio { get { return _municipio; } set { _municipio = value; } }
        [JsonProperty("Cep")]
        public int? Cep { get { return _cep; } set { _cep = value; } }
    }
    /// <summary>
    /// NrDocumento is a string, so leading zeros and any punctuation pass through exactly as the
    /// caller sets them; TipoPessoa is free text as well and is not checked against the document's
    /// length.
    /// </summary>
    public class Tomador
    {
        private string _tipoPessoa;
        private string _nrDocumento;
        private string _razaoSocial;
        private Endereco _endereco;
        private Contato _contato;

        [JsonProperty("TipoPessoa")]
        public string TipoPessoa { get { return _tipoPessoa; } set { _tipoPessoa = value; } }
        [JsonProperty("NrDocumento")]
        public string NrDocumento { get { return _nrDocumento; } set { _nrDocumento = value; } }
        [JsonProperty("RazaoSocial")]
        public string RazaoSocial { get { return _razaoSocial; } set { _razaoSocial = value; } }
        [JsonProperty("Endereco")]
        public Endereco Endereco { get { return _endereco; } set { _endereco = value; } }
        [JsonProperty("Contato")]
        public Contato Contato { get { return _contato; } set { _contato = value; } }

    }

    /// <summary>
    /// DataEmissao is sent as whatever text the caller supplies; this class applies no date
    /// formatting.
    /// </summary>
    public class Rps
    {
        private long? _numero;
        private string _serie;
        private int? _tipo;
        private string _dataEmissao;
        [JsonProperty("Numero")]
        public long? Numero { get { return _numero; } set { _numero = value; } }
        [JsonProperty("Serie")]
        public string Serie { get { return _serie; } set { _serie = value; } }
        [JsonProperty("Tipo")]
        public int? Tipo { get { return _tipo; } set { _tipo = value; } }
        [JsonProperty("DataEmissao")]
        public string DataEmissao { get { return _dataEmissao; } set { _dataEmissao = value; } }
    }

    /// <summary>
    /// One entry of the Servicos list; Quantidade and ValorUnitario are decimal, so an amount like
    /// 0.1 keeps its exact value, and no line total is computed from them here.
    /// </summary>
    public class Servico
    {
        private string _unidade;
        private decimal? _quantidade;
        private string _descricao;
        private decimal? _valorUnitario;
        [JsonProperty("Unidade")]
        public string Unidade { get { return _unidade; } set { _unidade = value; } }
        [JsonProperty("Quantidade")]
        public decimal? Quantidade { get { return _quantidade; } set { _quantidade = value; } }
        [JsonProperty("Descricao")]
        public string Descricao { get { return _descricao; } set { _descricao = value; } }
        [JsonProperty("ValorUnitario")]
        public decimal? ValorUnitario { get { return _valorUnitario; }set { _valorUnitario = value; } }


    }

    /// <summary>
    /// Each amount is an independent nullable decimal: no field is derived from another, so base,
    /// rate, ISS, net and total values are sent exactly as set and must be made consistent by the
    /// caller.
    /// </summary>
    public class Valores
    {
        private decimal? _valorServicos;
        private decimal? _valorDeducoes;
        private decimal? _valorOutrasDeducoes;
        private decimal? _valorPis;
        private decimal? _valorCofins;
        private decimal? _valorInss;
        private decimal? _valorIr;
        private decimal? _valorCsll;
        private decimal? _outrasRetencoes;
        private decimal? _descontoIncondicionado;
        private decimal? _descontoCondicionado;
        private decimal? _baseCalculo;
        private decimal? _aliquota;
        private decimal? _valorIss;
        private decimal? _valorLiquidoNota;
        private decimal? _valorTotalTributos;
        private decimal? _valorCredito;
        private decimal? _valorTotalNota;

        [JsonProperty("ValorServicos")]
        public decimal? ValorServicos { get { return _valorServicos; } set { _valorServicos = value; } }
        [JsonProperty("ValorDeducoes")]
        public decimal? ValorDeducoes { get { return _valorDeducoes; } set { _valorDeducoes = value; } }
        [JsonProperty("ValorOutrasDeducoes")]
        public decimal? ValorOutrasDeducoes { get { return _valorOutrasDeducoes; } set { _valorOutrasDeducoes = value; } }
        [JsonProperty("ValorPis")]
        public decimal? ValorPis { get { return _valorPis; } set { _valorPis = value; } }
        [JsonProperty("ValorCofins")]
        public decimal? ValorCofins { get { return _valorCofins; } set { _valorCofins = value; } }
        [JsonProperty("ValorInss")]
        public decimal? ValorInss { get { return _valorInss; } set { _valorInss = value; } }
        [JsonProperty("ValorIr")]
        public decimal? ValorIr { get { return _valorIr; } set { _valorIr = value; } }
        [JsonProperty("ValorCsll")]
        public decimal? ValorCsll { get { return _valorCsll; } set { _valorCsll = value; } }
        [JsonProperty("OutrasRetencoes")]
        public decimal? OutrasRetencoes { get { return _outrasRetencoes; } set { _outrasRetencoes = value; } }
        [JsonProperty("DescontoIncondicionado")]
        public decimal? DescontoIncondicionado { get { return _descontoIncondicionado; } set { _descontoIncondicionado = value; } }
        [JsonProperty("DescontoCondicionado")]
        public decimal? DescontoCondicionado { get { return _descontoCondicionado; } set { _descontoCondicionado = value; } }
        [JsonProperty("BaseCalculo")]
        public decimal? BaseCalculo { get { return _baseCalculo; } set { _baseCalculo = value; } }
        [JsonProperty("Aliquota")]
        public decimal? Aliquota { get { return _aliquota; } set { _aliquota = value; } }
        [JsonProperty("ValorIss")]
        public decimal? ValorIss { get { return _valorIss; } set { _valorIss = value; } }
        [JsonProperty("ValorLiquidoNota")]
        public decimal? ValorLiquidoNota { get { return _valorLiquidoNota; } set { _valorLiquidoNota = value; }}
        [JsonProperty("ValorTotalTributos")]
        public decimal? ValorTotalTributos { get { return _valorTotalTributos; } set { _valorTotalTributos = value; } }
        [JsonProperty("ValorCredito")]
        public decimal? ValorCredito { get { return _valorCredito; } set { _valorCredito = value; } }
        [JsonProperty("ValorTotalNota")]
        public decimal? ValorTotalNota { get { return _valorTotalNota; } set { _valorTotalNota = value; } }

    }

    /// <summary>
    /// Every reference member starts null, so a nested object the caller never assigns is written
    /// as JSON null rather than as an empty object under default settings.
    /// </summary>
    public class DadosNota
    {
        /// <summary>
        /// Both are nullable int codes that this class does not restrict to any set of values.
        /// </summary>
        private int? _municipioPrestacao;
        private int? _naturezaOperacao;
        /// <summary>
        /// IssRetido is a string rather than a bool, so it is written as whatever text the caller
        /// sets.
        /// </summary>
        private string _issRetido;
        private string _observacoes;
        private Atividade _atividade;
        private Prestador _prestador;
        private Tomador _tomador;
        private Rps _rps;
        /// <summary>
        /// Services are written as a JSON array in list order; a null list is written as null,
        /// while an empty list becomes an empty array.
        /// </summary>
        private List<Servico> _servicos;
        private Valores _valores;
        
        [JsonProperty("MunicipioPrestacao")]
        public int? MunicipioPrestacao { get {return _municipioPrestacao; } set { _municipioPrestacao = value; } }
        [JsonProperty("NaturezaOperacao")]
        public int? NaturezaOperacao { get {return _naturezaOperacao; } set { _naturezaOperacao = value; } }
        [JsonProperty("IssRetido")]
        public string IssRetido { get { return _issRetido; } set { _issRetido = value; } }
        [JsonProperty("Observacoes")]
        public string Observacoes { get { return _observacoes; } set { _observacoes = value; } }
        [JsonProperty("Atividade")]
        public Atividade Atividade { get { return _atividade; } set { _atividade = value; } }
        [JsonProperty("Prestador")]
        public Prestador Prestador { get { return _prestador; } set { _prestador = value; } }
        [JsonProperty("Tomador")]
        public Tomador Tomador { get { return _tomador; } set{ _tomador = value; } }
        [JsonProperty("Rps")]
        public Rps Rps { get { return _rps; } set { _rps = value; } }
        [JsonProperty("Servicos")]
        public List<Servico> Servicos { get { return _servicos; } set { _servicos = value; } }
        [JsonProperty("Valores")]
        public Valores Valores { get { return _valores; } set { _valores = value; } }
    }
}
