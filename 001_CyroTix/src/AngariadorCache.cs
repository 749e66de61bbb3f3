/*
 * SQLite table model for cached records with an auto-assigned ID, string MyId, Nome, Sexo and
 * Nivel, and a name in PT, EN, ES and FR.
 */
using SQLite;

namespace CyroTix
{
    public class AngariadorCache
    {
        public AngariadorCache()
        {
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string MyId { get; set; }
        public string Nome { get; set; }
        public string Sexo { get; set; }
        public string Nivel { get; set; }
        public string NomePT { get; set; }
        public string NomeEN { get; set; }
        public string NomeES { get; set; }
        public string NomeFR { get; set; }
    }
}
