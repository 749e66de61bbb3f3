/*
 * Holds process-wide static state shared between pages: colours, the navigation roots, cached
 * lists, the currently selected entity, property, event and lead, and the string values of the
 * search filters. AddDictionaries fills the prospecting-state labels. CheckLogged asks WebCalls
 * whether the session is still valid and, if it is not, clears the vendor cache and shows the
 * login page. ResetFields blanks a subset of the search filters, and IsValidEmail checks an
 * address against a fixed pattern. The nested Clientes class keeps separate state for the client
 * screens.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CyroTix
{
    public class Global
    {
        public static Page xPage = new Page();
        public static int ScreenWidth;
        public static int ScreenHeight;
        public static string registToken = "";
        public static string tokenType = "";
        public static string language = "";
        public static Color LightGrayColor = Color.FromRgb(230, 230, 230);
        public static Color GrayColor = Color.FromHex("#596B79");
        public static Color lineSeparatorColor = Color.FromRgb(230, 230, 230);

        public static Color headerRedColor = Color.FromRgb(230, 80, 70);
        public static Color HighlightColor = Color.FromHex("#E9F0FA");
        public static Color DarkBlueTextColor = Color.FromRgb(30, 40, 80);
        public static Color JALVIROBlueColor = Color.FromHex("#2A7DD9");
        public static Color JALVIROGreenColor = Color.FromHex("#2FD2AA");
        public static Color JALVIRORedColor = Color.FromHex("#D92A5D");
        public static Color JALVIROSilverColor = Color.FromHex("#A8B4C4");
        public static NavigationPage root = new NavigationPage();
        public static MasterDetailPage dash = new MasterDetailPage();
        /// <summary>
        /// Maps the prospecting-state codes "0" to "3" to their display labels. It stays empty
        /// until AddDictionaries runs.
        /// </summary>
        public static Dictionary<string, string> EstadosProspeccao = new Dictionary<string, string>();

        public static bool haMais = false;
        public static string refAuto = "";
        public static string autoAuth = "";
        public static string jaExisteEnt = "";
        public static bool backToRoot = false;
        public static string angariacaoResposta = "0";

        public static List<Imovel> imoveis = new List<Imovel>();
        /// <summary>
        /// Unlike most lists here, distritos and zonas have no initializer, so they are null until
        /// something assigns them.
        /// </summary>
        public static List<DistritoCache> distritos;
        public static List<ZonaCache> zonas;

        public static List<Caracteristica> caracteristicaList = new List<Caracteristica>();
        public static List<Divisao> divisaoList = new List<Divisao>();
        public static List<Angariador> angList = new List<Angariador>();

        public static string ProspeccaoCanEdit = "0";
        public static string imovelId = "";
        public static List<Imovel> tempMoradas = new List<Imovel>();
        public static Imovel tempMorada = new Imovel();
        public static bool setupMorada = false;

        public static List<Entidade> entidades = new List<Entidade>();
        public static Entidade entidade = new Entidade();
        /// <summary>
        /// proprietarioEscolhido, imovelEscolhido and thisImovel start as null, while entidade
        /// starts as an empty instance.
        /// </summary>
        public static Entidade proprietarioEscolhido;
        public static Imovel imovelEscolhido;
        public static Imovel thisImovel;
        public static string entidadeId = "";
        public static string CurrentNome = "";
        public static string CurrentContacto = "";
        public static string CurrentBI = "";
        public static string CurrentContri = "";
        /// <summary>
        /// These search filters start as null. ResetFields sets only some of them to empty strings,
        /// and leaves zona, tipologia, ordenar and the others unchanged.
        /// </summary>
        public static string CurrentEstadoProspSearch;
        public static string CurrentDistritoSearch;
        public static string CurrentConcelhoSearch;
        public static string CurrentFreguesiaSearch;
        public static string CurrentZonaSearch;
        public static string CurrentPaisSearch;
        public static string CurrentEstadoSearch;
        public static string CurrentEstadoNegSearch;
        public static string CurrentTipoSearch;
        public static string CurrentTipologiaSearch;
        public static string CurrentObjectivoSearch;
        public static string CurrentTipoGrupoSearch;
        public static string CurrentMinPreco;
        public static string CurrentMaxPreco;
        public static string CurrentMinQuarto;
        public static string CurrentMaxQuarto;
        public static string CurrentMinArea;
        public static string CurrentMaxArea;
        public static string CurrentFotoOrNot;
        public static string CurrentOnlineOrNot;
        public static string CurrentOrdenar;
        public static string CurrentRefSearch;

        public static List<AgendaEvento> eventos = new List<AgendaEvento>();
        public static AgendaEvento evento = new AgendaEvento();
        public static List<Mensagem> mensagens = new List<Mensagem>();
        public static Mensagem mensagem = new Mensagem();
        public static List<Pedido> pedidos = new List<Pedido>();
        public static Pedido pedido = new Pedido();
        public static List<Lead> leads = new List<Lead>();
        public static Lead lead = new Lead();
        public static List<OrigemCache> origens = new List<OrigemCache>();
        public static List<AnuncioCache> anuncios = new List<AnuncioCache>();
        public static List<Aviso> avisos = new List<Aviso>();
        public static string accaoEntidade = "";
        public static string accaoImovel = "";
        //Acções Comerciais 
        public static List<AccaoComercial> accoesComerciais = new List<AccaoComercial>();

        public static AccaoComercial accaoComercial = new AccaoComercial();
        public static List<Combinacao> combos = new List<Combinacao>();
        public static Combinacao combo = new Combinacao();

        /// <summary>
        /// This field is null until assigned, and CheckLogged uses it on its logout path.
        /// </summary>
        public static LocalDatabase database;
        public static int version = 1406;
        public static VendorCache ven = new VendorCache();

        public static bool isLoadingList;
        public static int page;

        private const string emailRegex = @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$";

        /// <summary>
        /// Every construction calls AddDictionaries again. Because Dictionary.Add throws
        /// ArgumentException on a duplicate key, a second instance would throw.
        /// </summary>
        public Global()
        {
            AddDictionaries();
        }

        /// <summary>
        /// Adding the same key twice throws, so this may run only once while the dictionary still
        /// lacks these keys.
        /// </summary>
        public static void AddDictionaries()
        {
            EstadosProspeccao.Add("0", "Não Contactado");
            EstadosProspeccao.Add("1", "Prospecção em Curso");
            EstadosProspeccao.Add("2", "Pendente de Angariação");
            EstadosProspeccao.Add("3", "Arquivado");
        }

        /// <summary>
        /// The method returns false after logging out, and callers are expected to stop what they
        /// were doing.
        /// </summary>
        public static async Task<bool> CheckLogged()
        {
            WebCalls call = new WebCalls();
            if (await call.CheckLoggedIn() == false)
            {
                // Clearing the cached vendor data before showing the login page means the next
                // session starts with no stored vendor record.
                Global.database.DeleteAllVendorCaches();
                // Replacing MainPage drops whatever navigation stack was showing, including root
                // or dash.
                Application.Current.MainPage = new LoginPage();
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// The method blanks the location, identity, type, objective, room, state and price filters
        /// so that the next search starts empty.
        /// </summary>
        public static void ResetFields()
        {
            Global.CurrentDistritoSearch = "";
            Global.CurrentConcelhoSearch = "";
            Global.CurrentFreguesiaSearch = "";
            Global.CurrentPaisSearch = "";
            Global.CurrentFotoOrNot = "0";
            Global.CurrentNome = "";
            Global.CurrentContacto = "";
            Global.CurrentBI = "";
            Global.CurrentContri = "";
            Global.CurrentTipoSearch = "";
            Global.CurrentObjectivoSearch = "";
            Global.CurrentMinQuarto = "";
            Global.CurrentMaxQuarto = "";
            Global.CurrentEstadoSearch = "";
            Global.CurrentMinPreco = "";
            Global.CurrentMaxPreco = "";
            // CurrentFotoOrNot was set to "0" above, but this later assignment wins, so it ends as
            // "".
            Global.CurrentFotoOrNot = "";
        }

        /// <summary>
        /// Static state for the client screens, kept apart from the property and entity fields of
        /// the outer class.
        /// </summary>
        public static class Clientes
        {
            public static bool TemVisita = false;

            public static bool Carrinho;

            public static bool CarregarTodos; // Servem para a parte do toque em detalhe de cliente, para nao recarregar a lista e perder o grupo

            public static string Id = "";
            public static string Codigo = "";
            public static string Nome = "";
            public static string CodEstabelecimento = "";
            public static string CoordsGPS = "";
            public static string AdicionarVisita = "0";
            public static string Morada = "";
            public static string Email = "";
            public static string FiltroTexto = "";
            public static string FiltroEstado = "";
            public static string EmpresaPedido = "";

            public static int PosicaoAtual;

            public static string[] Sections;
        }

        /// <summary>
        /// The match ignores case, and if it runs longer than 250 milliseconds it throws
        /// RegexMatchTimeoutException. A null address makes Regex.IsMatch throw
        /// ArgumentNullException.
        /// </summary>
        public static bool IsValidEmail(string emailaddress)
        {
            return Regex.IsMatch(emailaddress, emailRegex, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
        }
        
    }
}
