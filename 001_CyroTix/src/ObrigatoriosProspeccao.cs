namespace CyroTix
{
    /// <summary>
    /// The fields the server requires before a prospect property can be acquired; "1" means
    /// required.
    /// </summary>
    public class ObrigatoriosProspeccao
    {
        public string tipo { get; set; }
        public string objectivo { get; set; }
        public string codigoPostal { get; set; }
        public string georeferenciacao { get; set; }
        public string area { get; set; }
        public string preco { get; set; }
        public string fotos { get; set; }
        public string localizacao { get; set; }
        public string proprietario { get; set; }
    }
}
