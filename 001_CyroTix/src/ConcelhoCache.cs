/*
 * SQLite table model for cached records with an auto-assigned ID, a name, Regiao, two string codes
 * DD and CC, and four language variants of the name.
 */
using SQLite;

namespace CyroTix
{
    public class ConcelhoCache
    {
        public ConcelhoCache()
        {
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Nome { get; set; }
        public string Regiao { get; set; }
        public string DD { get; set; }
        public string CC { get; set; }
        public string NomePT { get; set; }
        public string NomeEN { get; set; }
        public string NomeES { get; set; }
        public string NomeFR { get; set; }
    }
}
