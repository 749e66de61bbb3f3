/*
 * Holds one entity record with address, contact, manager, tax and status fields, all strings, plus
 * two lists that link it to Contacto and Imovel objects. Every value is assigned through property
 * setters, and nothing is validated or parsed. The postcode is stored both as CP and as the
 * separate CP1 and CP2 parts, and nothing here keeps them consistent.
 */
using System;
using System.Collections.Generic;

namespace CyroTix
{
    public class Entidade
    {
        public Entidade()
        {
        }

        public Entidade(String n, String t, String i, String p)
        {
           
        }

        public string Id { get; set; }

        public string Edit { get; set; }

        public string Referencia { get; set; }

        public string Nome { get; set; }

        public string Gestor { get; set; }

        public string GestorFoto { get; set; }

        public string GestorNumero { get; set; }

        public string GestorEmail { get; set; }

        public string Pais { get; set; }

        public string Distrito { get; set; }

        public string Concelho { get; set; }

        public string Freguesia { get; set; }

        public string Zona { get; set; }

        public string Morada { get; set; }
        public string CP { get; set; }

        public String CP1 { get; set; }

        public String CP2 { get; set; }

        public string Telefone { get; set; }

        public string Email { get; set; }

        public string Localidade { get; set; }

        public string Observacoes { get; set; }

        public string EstadoNome { get; set; }

        public string CodCertificadoComercial { get; set; }

        public string SituacaoNome { get; set; }


        public string InteressadoNome { get; set; }

        public string InteresseNivel { get; set; }

        public string TipoCliente { get; set; }
        public string NomeFiscal { get; set; }
        public string Telemovel { get; set; }
        public string Telefax { get; set; }
        public string Nib { get; set; }
        public string Contribuinte { get; set; }
        public string DataPartida { get; set; }
        public string OrigemPreenchimento { get; set; }
        public string TipoPropriedade { get; set; }

        /// <summary>
        /// Neither constructor creates Contactos or Imoveis, so both are null until assigned; check
        /// them before iterating.
        /// </summary>
        public List<Contacto> Contactos { get; set; }

        public List<Imovel> Imoveis { get; set; }



    }
}
