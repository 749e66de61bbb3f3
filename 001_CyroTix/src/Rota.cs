/*
 * Holds three string values, set together by the constructor and changeable later through their
 * public setters.
 */
namespace CyroTix
{
    public class Rota
    {
        public string Nome
        {
            get;
            set;
        }

        public string Numero
        {
            get;
            set;
        }


        public string Responsavel
        {
            get;
            set;
        }

        /// <summary>
        /// Arguments are stored as given, with no null or format checks.
        /// </summary>
        public Rota(string nome, string numero, string responsavel)
        {
            Nome = nome;
            Numero = numero;
            Responsavel = responsavel;
        }
    }
}
