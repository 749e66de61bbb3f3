/*
 * Holds one characteristic as string properties with a parameterless constructor: a default name
 * with four NomeXX variants, a state, an id, a group and an image value.
 */
namespace CyroTix
{
    public class Caracteristica
    {
        public Caracteristica()
        {
        }

        public string Nome { get; set; }

        public string NomePT { get; set; }

        public string NomeEN { get; set; }

        public string NomeES { get; set; }

        public string NomeFR { get; set; }
        public string Estado { get; set; }
        public string Id { get; set; }

        public string CaracteristicasGrupo { get; set; }

        /// <summary>
        /// EstadoImage is a string kept apart from Estado; nothing here keeps the two in step.
        /// </summary>
        public string EstadoImage { get; set; }


    }
}
