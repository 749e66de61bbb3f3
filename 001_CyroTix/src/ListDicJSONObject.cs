/*
 * Declares two JSON-shaped holders. One has a list of string dictionaries and the other has a
 * single dictionary. The local alias makes System mean the global namespace inside CyroTix.
 */
using System.Collections.Generic;

namespace CyroTix
{
    using System = global::System;

    public class ListDicJSONObject
    {
        public System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>> d { get; set; }
    }

    public class ObjectRandomness
    {
        public System.Collections.Generic.Dictionary<string, string> sin { get; set; }

    }
}
