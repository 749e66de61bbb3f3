/*
 * SQLite table model for cached records with an auto-assigned ID, a string MyId, a name, four
 * string fields PT1 to PT4, and the name in four languages.
 */
using SQLite;

namespace CyroTix
{
    public class OrigemCache
    {
        public OrigemCache()
        {
        }

        /// <summary>
        /// SQLite assigns this on insert, independent of MyId.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string MyId { get; set; }
        public string Nome { get; set; }
        public string PT1 { get; set; }
        public string PT2 { get; set; }
        public string PT3 { get; set; }
        public string PT4 { get; set; }
        public string NomePT { get; set; }
        public string NomeEN { get; set; }
        public string NomeES { get; set; }
        public string NomeFR { get; set; }
    }
}
