/*
 * Holds one message as string properties plus a Boolean Lido flag, with a parameterless
 * constructor. It carries the same client and property id/edit/type fields as AccaoComercial and
 * AgendaEvento. Data and Hora are separate strings.
 */
using System;

namespace CyroTix
{
    public class Mensagem
    {
        public Mensagem()
        {
        }

        public string Id { get; set; }

        public string Data { get; set; }

        public string Hora { get; set; }

        public string Assunto { get; set; }

        public string Message { get; set; }

        public string Cliente { get; set; }

        public string Imovel { get; set; }

        public Boolean Lido { get; set; }

        /// <summary>
        /// IdEnviado and NomeEnviado are kept apart from the client fields below.
        /// </summary>
        public string IdEnviado { get; set; }

        public string NomeEnviado { get; set; }

        public string IdCliente { get; set; }

        public string EditCliente { get; set; }

        public string TipoCliente { get; set; }


        public string IdImovel { get; set; }

        public string EditImovel { get; set; }
    }
}
