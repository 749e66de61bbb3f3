/*
 * Holds one record made entirely of string properties and a parameterless constructor, so it is
 * filled by assigning its properties after construction. No value is parsed or checked here. Nome
 * sits beside four NomeXX variants, and the IdCliente/EditCliente/TipoCliente and
 * IdImovel/EditImovel groups repeat in AgendaEvento and Mensagem.
 */
namespace CyroTix
{
    public class AccaoComercial
    {
        public AccaoComercial()
        {
        }

        public string Id { get; set; }

        public string Nome { get; set; }

        public string NomePT { get; set; }

        public string NomeEN { get; set; }

        public string NomeES { get; set; }

        public string NomeFR { get; set; }

        public string Ref { get; set; }
        public string Tipo { get; set; }
        public string Objectivo { get; set; }
        public string NomeAngariador { get; set; }
        /// <summary>
        /// Data, Tempo and Finalizado are plain strings, so any date, duration or yes/no meaning
        /// has to be parsed by whoever reads them.
        /// </summary>
        public string Data { get; set; }
        public string Tempo { get; set; }
        public string TituloImovel { get; set; }
        public string NomeEntidade { get; set; }
        public string Assunto { get; set; }
        public string Texto { get; set; }
        public string Finalizado { get; set; }


        public string IdCliente { get; set; }

        public string EditCliente { get; set; }

        public string TipoCliente { get; set; }


        public string IdImovel { get; set; }

        public string EditImovel { get; set; }
    }
}
