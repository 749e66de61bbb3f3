/*
 * SQLite table model for a stored contact: name, number and email, address parts (floor, door,
 * fraction, locality, parish, municipality, district, postal code halves), the integer IdContact,
 * level, photo, personal and work phone numbers, and a creation time.
 */
using System;
using SQLite;

namespace CyroTix
{
    public class SavedContact
    {
        public SavedContact()
        {
        }

        /// <summary>
        /// SQLite assigns this on insert; IdContact below is a separate identifier.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public string Nome { get; set; }
        public string Numero { get; set; }
        public string Email { get; set; }
        public string Andar { get; set; }
        public string Porta { get; set; }
        public string Fraccao { get; set; }
        public string Localidade { get; set; }
        public string Freguesia { get; set; }
        public string Concelho { get; set; }
        public string Distrito { get; set; }
        public string MoradaPref { get; set; }
        public string MoradaCompleta { get; set; }
        /// <summary>
        /// The postal code is kept in two string columns, CP4 and CP3, rather than one value.
        /// </summary>
        public string CP4 { get; set; }
        public string CP3 { get; set; }
        public int IdContact { get; set; }
        public string Nivel { get; set; }
        public string Foto { get; set; }
        public string PessoalTelem { get; set; }
        public string PessoalTelef { get; set; }
        public string EmpregoTelem { get; set; }
        public string EmpregoTelef { get; set; }

        /// <summary>
        /// CreatedOn is a plain DateTime column that the shown model never sets itself.
        /// </summary>
        public DateTime CreatedOn { get; set; }
    }
}
