using System.Text;

namespace CyroTix.Core
{
    /// <summary>
    /// Turns a phone number written with keypad letters into its digits; null when a character
    /// has no key, so callers can treat the number as not dialable.
    /// </summary>
    public static class PhonewordTranslator
    {
        static readonly string[] teclas = { "ABC", "DEF", "GHI", "JKL", "MNO", "PQRS", "TUV", "WXYZ" };

        public static string ToNumber(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw))
                return null;
            var numero = new StringBuilder();
            foreach (var c in raw.ToUpperInvariant())
            {
                if (char.IsDigit(c) || c == '-' || c == '*' || c == '#')
                {
                    numero.Append(c);
                    continue;
                }
                int tecla = System.Array.FindIndex(teclas, t => t.IndexOf(c) >= 0);
                if (tecla < 0)
                    return null;
                numero.Append(tecla + 2);
            }
            return numero.ToString();
        }
    }
}
