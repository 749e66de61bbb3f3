/*
 * Holds one person's name, contact details, photo and id, set through the five-argument
 * constructor, plus two Xamarin.Forms commands and two flags.
 */
using System;
using Xamarin.Forms;

namespace CyroTix
{
    public class Angariador
    {
        public String Nome { get; set; }

        public String Email { get; set; }

        public String Telef { get; set; }

        public String Foto { get; set; }

        public String Agencia { get; set; }

        public String Id { get; set; }

        /// <summary>
        /// Public fields, not properties; the constructor leaves both null, along with Agencia, and
        /// leaves CanCall and CanEmail false.
        /// </summary>
        public Command Telefonar;
        public Command EnviarEmail;

        public Boolean CanCall { get; set; }
        public Boolean CanEmail { get; set; }

        public Angariador(String id, String nome, String email, String telef, String foto)
        {
            Id = id;
            Nome = nome;
            Email = email;
            Telef = telef;
            Foto = foto;
        }
    }
}
