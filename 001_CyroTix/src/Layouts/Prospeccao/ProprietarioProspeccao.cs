/*
 * Declares an empty class with only a parameterless constructor.
 */
using SQLite;

namespace CyroTix.Layouts.Prospeccao
{
    public class ProprietarioProspeccao
    {
        public ProprietarioProspeccao()
        {
        }
    }
}
