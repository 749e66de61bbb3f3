/*
 * Holds one record as a plain property bag with no logic of its own. Almost every value is kept as
 * a string, prices, room counts and dates included, so any parsing or formatting is left to the
 * code that reads or fills it. The only non-string members are two bool flags and two lists, of
 * Angariador and Contacto items.
 */
using System.Collections.Generic;

namespace CyroTix
{
    public class Combinacao
    {
        public string Id { get; set; }
        public string IdImovel { get; set; }
        public string IdEntidade { get; set; }
        public string NomeCliente { get; set; }
        public string NomeAngariadorImovel { get; set; }
        public string NomeAngariadorCliente {get;set;}
        public string Ref { get; set; }
        public string UrlFoto { get; set; }
        public string Titulo { get; set; }
        public string Objectivo { get; set; }
        public string Estado { get; set; }
        public string EstadoNegocio { get; set; }
        public string Preco { get; set; }
        public string Data { get; set; }
        public List<Angariador> angariadores { get; set; }
        public string PrefNomeTipo { get; set; }
        public string PrefNomeTipologia { get; set; }
        public string PrefNomeObjectivos { get; set; }
        public string PrefNomeEstados { get; set; }
        public string PrefNQuartosMin { get; set; }
        public string PrefNQuartosMax { get; set; }
        public string PrefPrecoMin { get; set; }
        public string PrefPrecoMax { get; set; }
        public string PrefNomePais { get; set; }
        public string PrefNomeDistrito { get; set; }
        public string PrefNomeConcelho { get; set; }
        public string PrefNomeFreguesias { get; set; }

        /// <summary>
        /// These two flags are strings, not bools like EditaRemetente and AlterarAssinatura below,
        /// so callers must compare them as text.
        /// </summary>
        public string EditaCliente { get; set; }
        public string EditaImovel { get; set; }

        public string DifundirImovelEmail { get; set; }
        public string RemetenteEmail { get; set; }
        public bool EditaRemetente { get; set; }
        public bool AlterarAssinatura { get; set; }

        public string DadosProp { get; set; }
        public string DadosPropId { get; set; }
        public string PropTelef { get; set; }
        public string PropEmail { get; set; }
        public string PropFoto { get; set; }

        /// <summary>
        /// May be null until something assigns a list, so readers should check before iterating.
        /// </summary>
        public List<Contacto> Emails { get; set; }
    }
}
