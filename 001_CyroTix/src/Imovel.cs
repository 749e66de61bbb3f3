/*
 * Holds one property listing: type, reference, state, price, a location broken into
 * country-to-zone levels, areas, owner contact data, coordinates, two URLs and nested lists. Every
 * scalar is a string, including price, areas, latitude and longitude, so numeric use needs
 * parsing. The postcode appears as CP and as CP1 and CP2, with nothing tying them together.
 */
using System;
using System.Collections.Generic;

namespace CyroTix
{
    public class Imovel
    {
        public Imovel()
        {
        }

        public string Title { get; set; }

        public string AcedeFicha { get; set; }

        public string Tipo { get; set; }

        public string Tipologia { get; set; }

        public string Ref { get; set; }

        public string Estado { get; set; }
        
        public string Objectivo { get; set; }

        public string EstadoNegocio { get; set; }

        public string Preco { get; set; }

        public string Local { get; set; }

        public string Localidade { get; set; }

        public string Pais { get; set; }

        public string Distrito { get; set; }

        public string Concelho { get; set; }

        public string Freguesia { get; set; }

        public string Zona { get; set; }

        public string CP { get; set; }

        public String CP1 { get; set; }

        public String CP2 { get; set; }

        public string Empreendimento { get; set; }

        public string AreaUtil { get; set; }

        public string AreaBruta { get; set; }

        public string AreaTerreno { get; set; }

        public string AreaPrivada { get; set; }

        /// <summary>
        /// Angariadores is a single string, separate from the angariadores list of Angariador
        /// objects below; the two are not linked here.
        /// </summary>
        public string Angariadores { get; set; }

        public string Descricao { get; set; }

        public string Morada { get; set; }

        public string DadosProp { get; set; }

        public string DadosPropId { get; set; }

        public string PropTelef { get; set; }

        public string PropEmail { get; set; }

        public string PropFoto { get; set; }

        public string Obs { get; set; }


        public string Id { get; set; }

        public string Nome { get; set;}

        public string Type { get; set; }

        public string Image { get; set; }

        public string Phone { get; set; }

        public string Latitude { get; set; }

        public string Longitude { get; set; }

        public string UrlVR { get; set; }

        public string UrlShare { get; set; }

        /// <summary>
        /// These lists, and obrigatorios, are never created by the constructor and stay null until
        /// assigned.
        /// </summary>
        public List<MediaImovel> imagens { get; set; }

        public List<Angariador> angariadores { get; set; }

        /// <summary>
        /// divisoes holds plain strings, not Divisao objects.
        /// </summary>
        public List<string> divisoes { get; set; }

        //campos obrigatorios
        public string ProspeccaoEstado { get; set; }

        public string ClasseEnergia { get; set; }

        public string ConstrucaoAno { get; set; }

        public string CondominioTipo { get; set; }

        public string CondominioPreco { get; set; }

        public ObrigatoriosProspeccao obrigatorios { get; set; }

    }
}
