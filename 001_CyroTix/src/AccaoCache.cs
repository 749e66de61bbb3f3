/*
 * SQLite table model for cached records with an auto-assigned ID, a string MyId, a name with PT,
 * EN, ES and FR variants, three integers and four text fields.
 */
using SQLite;

namespace CyroTix
{
    public class AccaoCache
    {
        public AccaoCache()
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

        /// <summary>
        /// Ordem is a string, so ordering by it in SQL compares text: "10" sorts before "9".
        /// </summary>
        public int CCV { get; set; }
        public int CC { get; set; }
        public int CV { get; set; }
        public string Cor { get; set; }
        public string Prox { get; set; }
        public string Texto { get; set; }
        public string Ordem { get; set; }
    }
}
