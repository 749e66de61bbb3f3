namespace CyroTix
{
    /// <summary>
    /// Login notice as getAvisos receives it; every field is text.
    /// </summary>
    public class Aviso
    {
        public string Id { get; set; }
        public string Data { get; set; }
        public string DataIni { get; set; }
        public string DataFim { get; set; }
        public string Assunto { get; set; }
        public string Prioridade { get; set; }
        public string Texto { get; set; }
    }
}
