/*
 * SQLite table model for a cached vendor record: name, hash, agency name, photo, an item count,
 * vendor id and language, followed by permission and menu settings and a version string.
 */
using SQLite;

namespace CyroTix
{
    public class VendorCache
    {
        public VendorCache()
        {
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Nome { get; set; }
        public string Hash { get; set; }
        public string NomeAgencia { get; set; }
        public string Foto { get; set; }
        /// <summary>
        /// NImoveis is a string, so ordering by it in SQL is textual: "10" sorts before "9".
        /// </summary>
        public string NImoveis { get; set; }
        public string IdVendor { get; set; }
        public string Language { get; set; }
        
        /// <summary>
        /// Each permission is kept as a string column; the model puts no type or range on their
        /// values.
        /// </summary>
        public string PermissaoCliente { get; set; }
        public string PermissaoProprietario { get; set; }
        public string PermissaoPromotor { get; set; }
        public string PermissaoProspeccao { get; set; }
        public string PermissaoImovel { get; set; }
        public string PermissaoGrafico { get; set; }
        public string PermissaoTotalizador { get; set; }
        public string PermissaoLead { get; set; }

        /// <summary>
        /// Menu settings are likewise string columns, one per menu entry.
        /// </summary>
        public string MenuImo { get; set; }
        public string MenuCli { get; set; }
        public string MenuProp { get; set; }
        public string MenuProm { get; set; }
        public string MenuProsp { get; set; }
        public string MenuAgenda { get; set; }
        public string MenuPedido { get; set; }
        public string MenuLeads { get; set; }
        public string MenuCombos { get; set; }
        public string VersaoJALVIRO { get; set; }
    }
}
