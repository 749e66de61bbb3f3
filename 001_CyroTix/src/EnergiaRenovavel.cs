/*
 * Pairs a name with a list of group strings; the constructor leaves the list null.
 */
using System;
using System.Collections.Generic;

namespace CyroTix
{
    public class EnergiaRenovavel
    {
        public EnergiaRenovavel()
        {
        }

        public string NomeEnergias { get; set; }

        public List<String> GruposEnergias { get; set; }
    }
}
