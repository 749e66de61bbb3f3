/*
 * Pairs a name with a list of group strings; the list stays null until assigned.
 */
using System;
using System.Collections.Generic;

namespace CyroTix
{
    public class Domotica
    {
        public Domotica()
        {
        }

        public string NomeDomotica { get; set; }

        public List<String> GruposDomotica { get; set; }
    }
}
