/*
 * SQLite table model for cached records with an auto-assigned ID, a name, Regiao, string codes DD
 * and PD, and PT, EN, ES and FR names.
 */
using SQLite;

namespace CyroTix
{
    public class DistritoCache
    {
        public DistritoCache()
        {
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Nome { get; set; }
        public string Regiao { get; set; }
        public string DD { get; set; }
        public string PD { get; set; }
        public string NomePT { get; set; }
        public string NomeEN { get; set; }
        public string NomeES { get; set; }
        public string NomeFR { get; set; }
    }
}
