// Stand-in for the NFS-e integrator's configurator (Funcoes.FunGenericas): reads each company's
// settings from a JSON file, { "<CNPJ>": { "Chave": "<token>", "<setting>": "<value>" } }.
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Funcoes
{
    public static class FunGenericas
    {
        /// <summary>
        /// The company's setting of that name; empty when the file, the company or the setting is
        /// missing.
        /// </summary>
        public static string BuscaComplementosConfigurador(string cnpj, string nome)
        {
            string caminho = Environment.GetEnvironmentVariable("NFSE_CONFIGURADOR");
            if (string.IsNullOrEmpty(caminho))
                caminho = "configurador.json";
            if (!File.Exists(caminho))
                return string.Empty;
            JToken valor = JObject.Parse(File.ReadAllText(caminho))[cnpj]?[nome];
            return valor == null ? string.Empty : valor.ToString();
        }

        /// <summary>
        /// The company's API token.
        /// </summary>
        public static string BuscaChaveConfigurador(string cnpj)
        {
            return BuscaComplementosConfigurador(cnpj, "Chave");
        }
    }
}
