/*
 * Pairs a name with a list of group strings; GruposFacilidade is null until set.
 */
using System;
using System.Collections.Generic;

namespace CyroTix
{
    public class Facilidade
    {
        public Facilidade()
        {
        }

        public string NomeFacilidade { get; set; }

        public List<String> GruposFacilidade { get; set; }
    }
}
