/*
 * SQLite table model holding one string Valor under an auto-assigned ID.
 */
using SQLite;

namespace CyroTix
{
    public class EmpresaCache
    {
        public EmpresaCache()
        {
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Valor { get; set; }
    }
}
