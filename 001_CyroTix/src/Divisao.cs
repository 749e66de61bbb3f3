/*
 * Holds one division record as string properties with a parameterless constructor. Even Area is a
 * string, so any sizes or counts must be parsed by the reader.
 */
namespace CyroTix
{
    public class Divisao
    {
        public Divisao()
        {
        }


        public string Id { get; set; }

        public string Nome { get; set; }

        public string NomePT { get; set; }

        public string NomeEN { get; set; }

        public string NomeES { get; set; }

        public string NomeFR { get; set; }

        public string Area { get; set; }

        public string Pavimentos { get; set; }

        public string Paredes { get; set; }

        public string Tectos { get; set; }

        public string Obs { get; set; }
    }
}
