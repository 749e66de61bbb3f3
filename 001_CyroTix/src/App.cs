/*
 * Sets up the Xamarin.Forms application. The constructor builds a new resource dictionary holding
 * a page background style and named shared colors, creates the local database in Global, and opens
 * on the login page. Static properties expose the signed-in session, which they read from
 * Application.Current.Properties.
 */
using Xamarin.Forms;
using CyroTix.Layouts;

namespace CyroTix
{
    public partial class App : Application
    {
        public static double ScreenWidth;
        public static double ScreenHeight;
        // Session kept in Properties, so it survives a restart; CheckLoggedIn removes these keys.
        public static string UserEmpresa { get { return Sessao("UserEmresa"); } set { Current.Properties["UserEmresa"] = value; } }
        /// <summary>
        /// Reads and writes the UserEmail key.
        /// </summary>
        public static string UserId { get { return Sessao("UserEmail"); } set { Current.Properties["UserEmail"] = value; } }
        public static string UserPass { get { return Sessao("UserPass"); } set { Current.Properties["UserPass"] = value; } }
        public static string UserIdG;
        /// <summary>
        /// Returns null when the key is missing or its value is not a string, so on a fresh install
        /// every session property reads as null.
        /// </summary>
        static string Sessao(string chave) { object v; return Current.Properties.TryGetValue(chave, out v) ? v as string : null; }

        public App()
        {
            InitializeComponent();

            #region Cor de fundo padrao das paginas
            // Replacing the dictionary after InitializeComponent discards any resources that call
            // had loaded.
            this.Resources = new ResourceDictionary();

            // Added without a key, this style is implicit, and ApplyToDerivedTypes extends it to
            // every page that subclasses ContentPage.
            var backgroundColorPageStyle = new Style(typeof(ContentPage))
            {
                ApplyToDerivedTypes = true,
                Setters = {
                    new Setter {Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#E9F0FA")},
                },
            };
			this.Resources.Add(backgroundColorPageStyle);
			#endregion
			#region Cores reutilizadas no aplicativo
			this.Resources.Add("DarkBlueTextColor", Color.FromHex("#FF1E2846"));
			this.Resources.Add("LightGrayColor", Color.FromHex("#FFE6E6E6"));
			this.Resources.Add("GrayColor", Color.FromHex("#FF596B79"));
			this.Resources.Add("lineSeparatorColor", Color.FromHex("#FFE6E6E6"));
			this.Resources.Add("HeaderRedColor", Color.FromHex("#FFE65046"));
			this.Resources.Add("HighlightColor", Color.FromHex("#FFE9F0FA"));

			#endregion
            Global.database = new LocalDatabase();
            MainPage = new LoginPage();
        }

        protected override void OnStart()
        {

        }

        protected override void OnSleep()
        {

        }

        protected override void OnResume()
        {

        }
    }
}
