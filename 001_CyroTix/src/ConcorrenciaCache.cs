/*
 * SQLite table model for cached records: an auto-assigned ID, a name in four language variants and
 * a MyId.
 */
using SQLite;

namespace CyroTix
{
    public class ConcorrenciaCache
    {
        public ConcorrenciaCache()
        {
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        /// <summary>
        /// Unlike the other cache tables' MyId, this one is an integer column.
        /// </summary>
        public int MyId { get; set; }
        public string Nome { get; set; }
        public string NomePT { get; set; }
        public string NomeEN { get; set; }
        public string NomeES { get; set; }
        public string NomeFR { get; set; }
    }
}
