/*
 * Holds one visit record; the constructor copies n, c, d, data and est into Nome, Codigo,
 * Descricao, Data and Estado. All values are strings.
 */
using System;

namespace CyroTix
{
    public class Visita
    {
        public Visita(String n, String c, String d, String data, String est)
        {
            Nome = n;
            Codigo = c;
            Descricao = d;
            Data = data;
            Estado = est;
        }

        public string Nome { get; set; }

        public string Codigo { get; set; }

        public string Descricao { get; set; }

        public string Data { get; set; }

        public string Estado { get; set; }
    }
}
