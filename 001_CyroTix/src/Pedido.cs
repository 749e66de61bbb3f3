/*
 * Holds one request shown by PedidosListPage as a row. Every field is a string except Lido.
 */
using System;

namespace CyroTix
{
    public class Pedido
    {
        public Pedido()
        {
            
        }

        /// <summary>
        /// PedidosListPage passes Id to its mark-as-read call when this row is selected.
        /// </summary>
        public string Id { get; set; }

        public Boolean Lido { get; set; }

        public string RefImovel { get; set; }

        public string Data { get; set; }

        public string Hora { get; set; }

        public string Tipo { get; set; }

        public string NomeCliente { get; set; }

        public string TipoRef { get; set; }

        public string Mensagem { get; set; }
        public string ImovelFoto { get; set; }
        public string ImovelTitulo { get; set; }
        public string ImovelLocalizacao { get; set; }
        /// <summary>
        /// Preco is kept as a string, like every other value here except Lido.
        /// </summary>
        public string Preco { get; set; }
        public string NomeEmail { get; set; }
        public string NomeTelef { get; set; }
        public string Origem { get; set; }
    }

    
}
