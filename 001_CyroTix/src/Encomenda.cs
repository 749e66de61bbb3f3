/*
 * Declares a public class with only a parameterless constructor and no state.
 */
namespace CyroTix
{
    public class Encomenda
    {
        public Encomenda()
        {
        }
    }
}
