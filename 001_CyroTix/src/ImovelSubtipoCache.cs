/*
 * SQLite table model for cached records: an auto-assigned ID, a string MyId, an integer Tipo, and
 * a name with PT, EN, ES and FR variants.
 */
using SQLite;

namespace CyroTix
{
    /// <summary>
    /// Tipo is an integer here even though MyId columns of the type tables are strings.
    /// </summary>
    public class ImovelSubtipoCache
    {
        public ImovelSubtipoCache()
        {
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string MyId { get; set; }
        public string Nome { get; set; }
        public int Tipo { get; set; }
        public string NomePT { get; set; }
        public string NomeEN { get; set; }
        public string NomeES { get; set; }
        public string NomeFR { get; set; }
    }
}
