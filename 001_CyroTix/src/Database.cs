using System.Collections.Generic;
using Newtonsoft.Json;

namespace CyroTix
{
    /// <summary>
    /// Where the GET calls of WebCalls.cs log and store what they receive.
    /// </summary>
    public static class Database
    {
        public static void WebException(string texto)
        {
            System.Diagnostics.Debug.WriteLine(texto);
        }

        // The body is the Imovel as JSON, with its property names (imagens and angariadores as lists).
        public static void UserGetImovelDetalhe(string json)
        {
            Global.thisImovel = JsonConvert.DeserializeObject<Imovel>(json);
        }

        // The body is a JSON list of ObjectivoCache rows.
        public static void UserGetObjectivos(string json)
        {
            Global.database.AddAllObjectivos(JsonConvert.DeserializeObject<List<ObjectivoCache>>(json));
        }
    }
}
