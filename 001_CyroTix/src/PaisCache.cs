/*
 * SQLite table model for cached records: an auto-assigned ID, a name, a string code PD, and PT,
 * EN, ES and FR names.
 */
using SQLite;

namespace CyroTix
{
    public class PaisCache
    {
        public PaisCache()
        {
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Nome { get; set; }
        public string PD { get; set; }
        public string NomePT { get; set; }
        public string NomeEN { get; set; }
        public string NomeES { get; set; }
        public string NomeFR { get; set; }
    }
}
