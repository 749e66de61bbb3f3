/*
 * SQLite table model for cached records: an auto-assigned ID, a string MyId, and a name with PT,
 * EN, ES and FR variants.
 */
using SQLite;

namespace CyroTix
{
    public class DivisaoCache
    {
        public DivisaoCache()
        {
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string MyId { get; set; }
        public string Nome { get; set; }
        public string NomePT { get; set; }
        public string NomeEN { get; set; }
        public string NomeES { get; set; }
        public string NomeFR { get; set; }
    }
}
