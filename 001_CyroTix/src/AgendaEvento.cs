/*
 * Holds one agenda entry as string properties with a parameterless constructor. It carries the
 * same client and property id/edit/type fields as AccaoComercial and Mensagem.
 */
namespace CyroTix
{
    public class AgendaEvento
    {
        public AgendaEvento()
        {
        }


        public string Id { get; set; }

        public string Data { get; set; }

        /// <summary>
        /// HoraIni and HoraFim are separate strings next to Data; nothing here checks that the end
        /// follows the start.
        /// </summary>
        public string HoraIni { get; set; }

        public string HoraFim { get; set; }

        public string Assunto { get; set; }

        public string NomeEstado { get; set; }

        public string Descricao { get; set; }

        public string Tipo { get; set; }

        public string Destinatario { get; set; }

        public string Cliente { get; set; }

        public string Imovel { get; set; }





        public string IdCliente { get; set; }

        public string EditCliente { get; set; }

        public string TipoCliente { get; set; }


        public string IdImovel { get; set; }

        public string EditImovel { get; set; }
    }
}
