/*
 * SQLite table model for cached records: an auto-assigned ID and a name with PT, EN, ES and FR
 * variants, with no MyId column.
 */
using SQLite;

namespace CyroTix
{
    public class LocalidadeCache
    {
        public LocalidadeCache()
        {
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Nome { get; set; }
        public string NomePT { get; set; }
        public string NomeEN { get; set; }
        public string NomeES { get; set; }
        public string NomeFR { get; set; }
    }
}
