/*
 * Holds three string constants; const values are copied into calling code when it compiles.
 */
namespace CyroTix
{
    public class Keys
    {
        public Keys()
        {
        }

        public const string GOOGLE_APIs_ID = "YOUR_GOOGLE_APIS_ID";
        public const string AzureMobileService_URL = "";
        public const string AzureMobileService_KEY = "";
    }
}
