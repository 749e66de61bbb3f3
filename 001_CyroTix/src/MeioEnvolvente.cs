/*
 * Pairs a name with a list of group strings; GruposMeios stays null until assigned.
 */
using System;
using System.Collections.Generic;

namespace CyroTix
{
    public class MeioEnvolvente
    {
        public MeioEnvolvente()
        {
        }

        public string NomeMeios { get; set; }

        public List<String> GruposMeios { get; set; }
    }
}
