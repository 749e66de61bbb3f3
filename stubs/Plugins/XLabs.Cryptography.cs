// Stand-in for the XLabs.Cryptography library: MD5.GetMd5String, the lowercase hex MD5 of a UTF-8 string.
using System.Text;

namespace XLabs.Cryptography
{
    public static class MD5
    {
        public static string GetMd5String(string source)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                var sb = new StringBuilder();
                foreach (var b in md5.ComputeHash(Encoding.UTF8.GetBytes(source))) sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}
