/*
 * Holds one product with name, codes, image and price as strings. The four-argument constructor
 * sets the name, article code, image and price.
 */
using System;

namespace CyroTix
{
    public class Produto
    {
        public Produto(String n, String c, String i, String p)
        {
            Nome = n;
            CodArtigo = c;
            Image = i;
            Preco = p;

            // Leaf and Nivel start as the string "0", while CodEmpresa, CodGrupo, CodFamilia and
            // CodClasse stay null until assigned.
            Leaf = "0";
            Nivel = "0";
        }

        public string Nome { get; set; }

        public string Nivel { get; set; }

        public string CodEmpresa { get; set; }

        public string CodGrupo { get; set; }

        public string CodFamilia { get; set; }

        public string CodClasse { get; set; }

        public string CodArtigo { get; set; }

        public string Image { get; set; }

        public string Preco { get; set; }

        public string Leaf { get; set; }
    }

    
}
