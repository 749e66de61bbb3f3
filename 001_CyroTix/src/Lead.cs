/*
 * Holds one lead as plain public auto-properties: Lido is a Boolean and every other field, Data,
 * Hora and Preco included, is stored as a string. LeadsListPage shows these objects as rows,
 * passes the selected one to LeadsDetalhePage, and uses Id to call MarkAsRead.
 */
using System;



namespace CyroTix
{
    
            
    /// <summary>
    /// Equals is not overridden, so Global.leads.IndexOf in LeadsListPage matches by reference and
    /// finds only the instances stored in that list.
    /// </summary>
    public class Lead
	{
        public Lead()
        {

        }



        /// <summary>
        /// Passed unchanged to MarcarLido when a row is selected.
        /// </summary>
        public string Id
        {
            get;
            set;
        }

        public Boolean Lido
        {
            get;
            set;

        }

        public string RefImovel
        {
            get;
            set;
        }

        public string Data
        {
            get;
            set;

        }

        public string Hora
        {
            get;
            set;

        }

        public string Tipo
        {
            get;
            set;

        }
        public string NomeCliente
        {
            get;
            set;

        }

        public string TipoRef
        {
            get;
            set;

        }


        public string NomeAngariador
        {
            get;
            set;

        }


        public string IdAngariador
        {
            get;
            set;

        }


        public string Mensagem
        {
            get;
            set;

        }

        public string ImovelFoto
        {
            get;
            set;

        }


        public string ImovelTitulo
        {
            get;
            set;

        }
        public string ImovelLocalizacao
        {
            get;
            set;

        }

        public string Preco
        {
            get;
            set;

        }


        public string NomeEmail
        {
            get;
            set;

        }

        public string NomeTelef
        {
            get;
            set;

        }






    }
}
