/*
 * Holds one contact entry; the constructor copies tip, val and idcont into Tipo, Valor and Id in
 * that order.
 */
using System;

namespace CyroTix
{
    public class Contacto
    {
        public Contacto(String tip, String val, String idcont)
        {

            Tipo = tip;
            Valor = val;
            Id = idcont;
        }


        public string Tipo { get; set; }
        public String Valor { get; set; }
        public String Id { get; set; }

        
    }

    
}
