/*
 * SQLite table model for cached records with an auto-assigned ID, a name, string codes CC, DD and
 * FF, and PT, EN, ES and FR names.
 */
using SQLite;

namespace CyroTix
{
    public class FreguesiaCache
    {
        public FreguesiaCache()
        {
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Nome { get; set; }
        public string CC { get; set; }
        public string DD { get; set; }
        public string FF { get; set; }
        public string NomePT { get; set; }
        public string NomeEN { get; set; }
        public string NomeES { get; set; }
        public string NomeFR { get; set; }
    }
}
