/*
 * Describes the shape of a JSON response so that Newtonsoft.Json can fill it. DadosNfse is the top
 * object, and it holds the provider, the taker, the RPS, the service lines and the amounts as
 * nested objects. Each JsonProperty name equals its property name, so a C# rename only keeps
 * matching the JSON if the attribute string stays the same. When the JSON leaves out a numeric
 * field, that field stays at 0. A missing object or list field stays null, so callers can't tell
 * an absent number from a real zero.
 */
using System.Collections.Generic;
using nfse_consulta_prefeituramoderna_v2.Request;
using Newtonsoft.Json;

namespace nfse_consulta_prefeituramoderna_v2.Response
{
    /// <summary>
    /// Dates such as DataEmissao are declared as plain strings, so no date type is imposed on them
    /// and any parsing is left to the code that reads them.
    /// </summary>
    public class DadosNfse
    {
        /// <summary>
        /// A long holds the number, so values beyond the int range, such as 3000000000, still
        /// deserialize.
        /// </summary>
        [JsonProperty("NumeroNfse")]
        public long NumeroNfse { get; set; }

        [JsonProperty("DataEmissao")]
        public string DataEmissao { get; set; }

        [JsonProperty("Competencia")]
        public int Competencia { get; set; }

        [JsonProperty("CodigoValidacao")]
        public string CodigoValidacao { get; set; }

        [JsonProperty("LinkNfse")]
        public string LinkNfse { get; set; }

        [JsonProperty("SituacaoNfse")]
        public int SituacaoNfse { get; set; }

        /// <summary>
        /// This is null when the JSON has no Cancelamento object. SituacaoNfse is a separate
        /// integer, and nothing here ties the two together.
        /// </summary>
        [JsonProperty("Cancelamento")]
        public Cancelamento Cancelamento { get; set; }

        [JsonProperty("MunicipioPrestacao")]
        public int MunicipioPrestacao { get; set; }

        [JsonProperty("IssRetido")]
        public string IssRetido { get; set; }

        [JsonProperty("Observacoes")]
        public string Observacoes { get; set; }

        [JsonProperty("Prestador")]
        public Prestador Prestador { get; set; }

        [JsonProperty("Tomador")]
        public Tomador Tomador { get; set; }

        [JsonProperty("Rps")]
        public Rps Rps { get; set; }

        /// <summary>
        /// This is null if the key is absent and empty if the JSON sends [], so code that iterates
        /// it should handle both cases.
        /// </summary>
        [JsonProperty("Servicos")]
        public List<Servico> Servicos { get; set; }

        [JsonProperty("Valores")]
        public Valores Valores { get; set; }
    }

    /// <summary>
    /// Endereco is shared with Tomador, so changing Endereco changes the shape of both parties.
    /// </summary>
    public class Prestador
    {
        [JsonProperty("InscricaoMunicipal")]
        public long InscricaoMunicipal { get; set; }

        /// <summary>
        /// Cnpj is a string, so it keeps its text exactly as received, punctuation included, unlike
        /// the numeric InscricaoMunicipal.
        /// </summary>
        [JsonProperty("Cnpj")]
        public string Cnpj { get; set; }

        [JsonProperty("RazaoSocial")]
        public string RazaoSocial { get; set; }

        [JsonProperty("NomeFantasia")]
        public string NomeFantasia { get; set; }

        [JsonProperty("Endereco")]
        public Endereco Endereco { get; set; }

        [JsonProperty("Contato")]
        public Contato Contato { get; set; }
    }

    public class Tomador
    {
        /// <summary>
        /// TipoPessoa is free text, and no set of allowed values is checked here.
        /// </summary>
        [JsonProperty("TipoPessoa")]
        public string TipoPessoa { get; set; }

        [JsonProperty("NrDocumento")]
        public string NrDocumento { get; set; }

        [JsonProperty("RazaoSocial")]
        public string RazaoSocial { get; set; }

        [JsonProperty("Endereco")]
        public Endereco Endereco { get; set; }

        [JsonProperty("Contato")]
        public Contato Contato { get; set; }
    }

    public class Endereco
    {
        [JsonProperty("Logradouro")]
        public string Logradouro { get; set; }

        [JsonProperty("Numero")]
        public string Numero { get; set; }

        [JsonProperty("Complemento")]
        public string Complemento { get; set; }

        [JsonProperty("Bairro")]
        public string Bairro { get; set; }

        /// <summary>
        /// Municipio and Cep are integers, so a missing value deserializes as 0.
        /// </summary>
        [JsonProperty("Municipio")]
        public int Municipio { get; set; }

        [JsonProperty("Cep")]
        public int Cep { get; set; }
    }

    /// <summary>
    /// This carries its own DataEmissao string, separate from the one on DadosNfse, and the two are
    /// not compared here.
    /// </summary>
    public class Rps
    {
        [JsonProperty("Numero")]
        public long Numero { get; set; }

        [JsonProperty("Serie")]
        public int Serie { get; set; }

        [JsonProperty("Tipo")]
        public int Tipo { get; set; }

        [JsonProperty("DataEmissao")]
        public string DataEmissao { get; set; }
    }

    /// <summary>
    /// No line total is stored. A caller that multiplies Quantidade 2.5 by ValorUnitario 100.00
    /// gets exactly 250.00 because both are decimal.
    /// </summary>
    public class Servico
    {
        [JsonProperty("Unidade")]
        public string Unidade { get; set; }

        [JsonProperty("Quantidade")]
        public decimal Quantidade { get; set; }

        [JsonProperty("Descricao")]
        public string Descricao { get; set; }

        [JsonProperty("ValorUnitario")]
        public decimal ValorUnitario { get; set; }
    }

    /// <summary>
    /// Every amount is decimal, which avoids binary floating-point rounding on money. Each value is
    /// taken as sent, and none is recomputed from the others, not even ValorLiquidoNota.
    /// </summary>
    public class Valores
    {
        [JsonProperty("ValorServicos")]
        public decimal ValorServicos { get; set; }

        [JsonProperty("ValorDeducoes")]
        public decimal ValorDeducoes { get; set; }

        [JsonProperty("ValorOutrasDeducoes")]
        public decimal ValorOutrasDeducoes { get; set; }

        [JsonProperty("ValorPis")]
        public decimal ValorPis { get; set; }

        [JsonProperty("ValorCofins")]
        public decimal ValorCofins { get; set; }

        [JsonProperty("ValorInss")]
        public decimal ValorInss { get; set; }

        [JsonProperty("ValorIr")]
        public decimal ValorIr { get; set; }

        [JsonProperty("ValorCsll")]
        public decimal ValorCsll { get; set; }

        [JsonProperty("OutrasRetencoes")]
        public decimal OutrasRetencoes { get; set; }

        [JsonProperty("DescontoIncondicionado")]
        public decimal DescontoIncondicionado { get; set; }

        [JsonProperty("DescontoCondicionado")]
        public decimal DescontoCondicionado { get; set; }

        [JsonProperty("BaseCalculo")]
        public decimal BaseCalculo { get; set; }

        [JsonProperty("Aliquota")]
        public decimal Aliquota { get; set; }

        [JsonProperty("ValorIss")]
        public decimal ValorIss { get; set; }

        [JsonProperty("ValorLiquidoNota")]
        public decimal ValorLiquidoNota { get; set; }

        [JsonProperty("ValorTotalTributos")]
        public decimal ValorTotalTributos { get; set; }

        [JsonProperty("ValorCredito")]
        public decimal ValorCredito { get; set; }

        [JsonProperty("ValorTotalNota")]
        public decimal ValorTotalNota { get; set; }

    }
}
