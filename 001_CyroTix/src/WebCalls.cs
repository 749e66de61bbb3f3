using System;
using System.Net.Http;
using System.Threading.Tasks;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace CyroTix
{
    public class WebCalls
    {
        #region
        public WebCalls()
        {
        }
        #endregion

        private const string genericurl = "http://mobileapi.example";

        #region Seguranca
        public static string PermissaoCliente;
        public static string PermissaoProprietario;
        public static string PermissaoPromotor;
        public static string PermissaoProspeccao;
        public static string PermissaoImovel;
        public static string PermissaoGraficos;
        public static string PermissaoTotalizadores;
        public static string PermissaoLeads;
        #endregion

        #region Menus
        public static string MenuImo;
        public static string MenuCli;
        public static string MenuProp;
        public static string MenuProm;
        public static string MenuProsp;
        public static string MenuAgenda;
        public static string MenuPedido;
        public static string MenuLeads;
        public static string MenuCombos;
        #endregion

        public static string VersaoJALVIRO;
        public static string NomeVendedor;
        public static bool IsMaster;
        public static bool IsAdmin;
        public static string[] VisitasResultados;

        private static string OcultarPassword(string texto)
        {
            if (string.IsNullOrEmpty(texto) || string.IsNullOrEmpty(App.UserPass))
                return texto;
            return texto.Replace(App.UserPass, "****");
        }

        #region COMMON WEBSERVICES METHODS

        public async Task<bool> CheckLoggedIn()
        {
            bool success = false;

            if (App.UserEmresa != null && App.UserId != null && App.UserPass != null)
            {
                {
                    //user data
                    HttpClient client = new HttpClient();
                    string url = genericurl + "/MobileLoginGet.aspx?Entidade=" + App.UserEmresa + "&Email=" + App.UserId + "&PassWord=" + App.UserPass;
                    client.BaseAddress = new Uri(url);
                    Database.WebException(OcultarPassword(url));
                    HttpResponseMessage httpResponNo = await client.GetAsync("");
                    httpResponNo.EnsureSuccessStatusCode();
                    string statusCode = httpResponNo.StatusCode.ToString();

                    Database.WebException(statusCode);

                    if (statusCode == "OK" || statusCode == "OK")
                    {
                        success = true;
                        return success;
                    }
                }

            }

            if (success == false)
            {
                App.UserEmresa = null;
                App.UserId = null;
                App.UserPass = null;

                Application.Current.Properties.Remove("UserEmresa");
                Application.Current.Properties.Remove("UserEmail");
                Application.Current.Properties.Remove("UserPass");

                await Application.Current.SavePropertiesAsync();
            }

            return success;
        }

        public async Task<bool> CheckVersion()
        {

            string val = "";
            {
                HttpClient client = new HttpClient();
                string url = genericurl + "/MobileLoginGet.aspx?CheckVersion=1";
                client.BaseAddress = new Uri(url);
                Database.WebException(url);
                HttpResponseMessage httpResponNo = await client.GetAsync("");
                httpResponNo.EnsureSuccessStatusCode();

                string statusCode = httpResponNo.StatusCode.ToString();
                Database.WebException(statusCode);

                HttpContent content = httpResponNo.Content;
                val = await content.ReadAsStringAsync();
                Database.WebException(val);
                if (val == Database.Constants.VersaoAPP)
                {
                    return true;
                }
                else
                {
                    string urlloja = "";
#if ANDROID
                    urlloja = Database.Constants.UrlAppandroid;
#endif

#if __IOS__
                         urlloja = Database.Constants.UrlAppios;
                          #endif
                    if (await Application.Current.MainPage.DisplayAlert("", "Existe uma nova versão da aplicação JALVIRO APP, descarregue da loja", "OK", "Cancelar"))
                    {
                        BootstrapView.Current.DisplayNewVersionMessage(urlloja);
                    }
                    return false;
                }
            }
        }

        public async Task<bool> Login(string empresa, string user, string pass)
        {
            bool success = false;

            ////user data
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileLoginGet.aspx?getNome=1&Entidade=" + empresa + "&Email=" + user + "&PassWord=" + pass;
            client.BaseAddress = new Uri(url);
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();
            string statusCode = httpResponNo.StatusCode.ToString();

            if (statusCode == "OK")
            {
                HttpContent content = httpResponNo.Content;
                string val = await content.ReadAsStringAsync();
                if (val != "")
                {

                    App.UserEmresa = empresa;
                    App.UserId = user;
                    App.UserPass = pass;

                    Database.Perfil(1, empresa, user, pass, val.ToUpper());

                    success = true;
                    return success;
                }
            }

            return success;
        }

        public async Task<bool> RecuperarPassword(string empresa, string user)
        {
            bool success = false;

            ////user data
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileLoginGet.aspx?RecPass=1&Entidade=" + empresa + "&Email=" + user;
            client.BaseAddress = new Uri(url);
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();
            string statusCode = httpResponNo.StatusCode.ToString();

            if (statusCode == "OK")
            {
                HttpContent content = httpResponNo.Content;
                string val = await content.ReadAsStringAsync();
                if (val.Contains("OK"))
                { 
                    success = true;
                    return success;
                }
            }

            return success;
        }

        public async Task<bool> GetDashBoardContadores()
        {

            string val = "";
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileGetDashboardContadores"
                + "?User=" + App.UserEmresa + "%26" + App.UserId + "%26" + App.UserPass;
            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();

            string statusCode = httpResponNo.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                HttpContent content = httpResponNo.Content;
                val = await content.ReadAsStringAsync();

                Database.WebException(val);

               

                return true;
            }
            return false;

        }

        public async Task<bool> GetTop5Agenda()
        {

            string val = "";
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileGetTop5Agenda"
                + "?User=" + App.UserEmresa + "%26" + App.UserId + "%26" + App.UserPass;
            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();

            string statusCode = httpResponNo.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                HttpContent content = httpResponNo.Content;
                val = await content.ReadAsStringAsync();

                Database.WebException(val);

                Database.UserTop5Agenda(val);

                return true;
            }
            return false;

        }

        public async Task<bool> GetCombinacoes(string page)
        {

            string val = "";
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileGetCombinacoes"
                + "?User=" + App.UserEmresa + "%26" + App.UserId + "%26" + App.UserPass + "&pagina=" + page;
            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();

            string statusCode = httpResponNo.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                HttpContent content = httpResponNo.Content;
                val = await content.ReadAsStringAsync();

                Database.WebException(val);

                Database.UserGetCombinacoes(val);

                return true;
            }
            return false;

        }

        public async Task<bool> GetCombinacaoDetalhe(string idCombina)
        {

            string val = "";
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileGetCombinacoes?combo=" + idCombina;

            client.BaseAddress = new Uri(url);
            Database.WebException(url);
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();

            string statusCode = httpResponNo.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                HttpContent content = httpResponNo.Content;
                val = await content.ReadAsStringAsync();

                Database.WebException(val);

                Database.UserGetCombinacaoDetalhe(val); 
                return true;
            }
            return false;

        }






        public async Task<bool> GetContactosEntidade(string identidade)
        {

            string val = "";
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileContactosEntidade"
            + "?User=" + App.UserEmresa + "%26" + App.UserId + "%26" + App.UserPass +
                  "&ID=" + identidade;
            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();

            string statusCode = httpResponNo.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                HttpContent content = httpResponNo.Content;
                val = await content.ReadAsStringAsync();

                Database.WebException(val);

                if (val != "")
                {
                    Database.UserGetContactos(val); 
                    return true;
                }
            }
            return false;

        }

         
        public async Task<bool> CombinacaoAddSelecao(string idcombo)
        {

            string val = "";
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileAddSelecao"
                + "?User=" + App.UserEmresa + "%26" + App.UserId + "%26" + App.UserPass + "&idCombo=" + idcombo+ "&idImovel=" +DetalheCombinacaoPage.idCombo;
            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();

            string statusCode = httpResponNo.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                HttpContent content = httpResponNo.Content;
                val = await content.ReadAsStringAsync();

                Database.WebException(val);

                Database.UserVisitaDelete();


                return true;
            }
            return false;

        }
        public async Task<bool> CombinacaoSendEmail(string idimovel, string idcliente, string idcontacto, string novoEmail, string remetente, string cc, string assunto, string texto, string idioma, string usaAssinatura)
        {

            string val = "";
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileEmailEnvio" + "?User=" + App.UserEmresa + "%26" + App.UserId + "%26" + App.UserPass
                + "&idimovel=" + idimovel 
                + "&entidemail=" + idcliente
                + "&idcontacto=" + idcontacto
                + "&novoemail=" + novoEmail
                + "&remetente=" + remetente
                + "&cc=" + cc
                + "&idioma=" + idioma
                + "&check=" + usaAssinatura
                + "&texto=" + texto
                + "&assunto=" + assunto;
            client.BaseAddress = new Uri(url);

            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();

            string statusCode = httpResponNo.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                HttpContent content = httpResponNo.Content;
                val = await content.ReadAsStringAsync();

                Database.WebException(val);


                return true;
            }
            return false;

        }

        public async Task<bool> GetImoveis(string refer, string pais, string dist, string conc, string freg, string objec, string estadoN,
            string tip, string nQMin, string nQMax, string estad, string precMin, string precMax, string areaMin, string areaMax,
            string fot, string act, string order, string idioma, string page, string proprietario)
        {
            string val = "";
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileImoveisGetPesq?User=" + App.UserEmresa + "%26" + App.UserId + "%26" + App.UserPass
                + "&pgNum=" + page
                + "&ref=" + refer
                + "&fPais=" + pais
                + "&fDist=" + dist
                + "&fConc=" + conc
                + "&fFreg=" + freg
                + "&fZona=" + ""
                + "&fObj=" + objec
                + "&fEstadoN=" + estadoN
                + "&fTip=" + tip
                + "&fNQMin=" + nQMin
                + "&fNQMax=" + nQMax
                + "&fEst=" + estad
                + "&fLoca=" + ""
                + "&fPrecMin=" + precMin
                + "&fPrecMax=" + precMax
                + "&fAreaMin=" + areaMin
                + "&fAreaMax=" + areaMax
                + "&fFot=" + fot
                + "&fAct=" + act
                + "&fOrder=" + order
                + "&fTama=10"
                + "&fLang=0";
                
            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();

            string statusCode = httpResponNo.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                HttpContent content = httpResponNo.Content;
                val = await content.ReadAsStringAsync();

                Database.WebException(val); 
                if (page == "1")
                    Database.UserGetImoveis(val);
                else
                    Database.UserGetImoveisPage(val);
                return true;
            }
            return false;

        }
         
        public async Task<bool> GetImovelDetalhe(string idimovel, string acedefich)
        {
            {
                string val = "";
                HttpClient client = new HttpClient();
                string url = genericurl + "/MobileImovelGetDetalhe?User=" + App.UserEmresa + "%26" + App.UserId + "%26" + App.UserPass
                    + "&idimovel=" + idimovel
                    + "&user=&visu=" + acedefich;
                client.BaseAddress = new Uri(url);
                Database.WebException(OcultarPassword(url));
                HttpResponseMessage httpResponNo = await client.GetAsync("");
                httpResponNo.EnsureSuccessStatusCode();

                string statusCode = httpResponNo.StatusCode.ToString();
                Database.WebException(statusCode);

                if (statusCode == "OK")
                {
                    HttpContent content = httpResponNo.Content;
                    val = await content.ReadAsStringAsync();

                    Database.WebException(val);
                    Database.UserGetImovelDetalhe(val); 
                    return true;
                }
            }
            return false;

        }

        public async Task<bool> GetClientes(string refer, string nome, string bi, string cont, string contact, string tipo, string pagina)
        {

            string val = "";
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileGetClientes?User=" + App.UserEmresa + "%26" + App.UserId + "%26" + App.UserPass
                + "&ref=" + refer + "&nome=" + nome + "&bi=" + bi + "&cont=" + cont + "&cate=&interesse=&contact=" + contact + "&tipo=" + tipo + "&pagina=" + pagina;
            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();

            string statusCode = httpResponNo.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                HttpContent content = httpResponNo.Content;
                val = await content.ReadAsStringAsync();

                Database.WebException(val);
                if (pagina == "1")
                    Database.UserGetClientes(val);
                else
                    Database.UserGetClientesPage(val);


                return true;
            }
            return false;

        }

        public async Task<bool> GetPromotores(string refer, string nome, string bi, string cont, string contact, string tipo, string pagina)
        {

            string val = "";
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileGetProspeccoes?User=" + App.UserEmresa + "%26" + App.UserId + "%26" + App.UserPass
                + "&ref=" + refer + "&nome=" + nome + "&bi=" + bi + "&cont=" + cont + "&cate=&interesse=&contact=" + contact + "&tipo=" + tipo + "&pagina=" + pagina;
            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();

            string statusCode = httpResponNo.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                HttpContent content = httpResponNo.Content;
                val = await content.ReadAsStringAsync();

                Database.WebException(val);

                if (pagina == "1")
                    Database.UserGetPromotores(val);
                else
                    Database.UserGetPromotoresPage(val);

                return true;
            }
            return false;

        }

        public async Task<bool> GetProprietarios(string refer, string nome, string bi, string cont, string contact, string tipo, string pagina)
        {

            string val = "";
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileGetProprietarios?User=" + App.UserEmresa + "%26" + App.UserId + "%26" + App.UserPass
                + "&ref=" + refer + "&nome=" + nome + "&bi=" + bi + "&cont=" + cont + "&cate=&interesse=&contact=" + contact + "&tipo=" + tipo + "&pagina=" + pagina;
            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();

            string statusCode = httpResponNo.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                HttpContent content = httpResponNo.Content;
                val = await content.ReadAsStringAsync();

                Database.WebException(val);


                if (pagina == "1")
                    Database.UserGetProprietarios(val);
                else
                    Database.UserGetProprietariosPage(val);

                return true;
            }
            return false;

        }

        public async Task<bool> GetClienteDetalhe(string id, string edit)
        {
            {
                string val = "";
                HttpClient client = new HttpClient();
                string url = genericurl + "/MobileUpdateCLI?User=" + App.UserEmresa + "%26" + App.UserId + "%26" + App.UserPass + "&Vendedor=" + App.UserIdG + "&ID=" + id +"&Edit=" + edit ;
                client.BaseAddress = new Uri(url);
                Database.WebException(OcultarPassword(url));
                HttpResponseMessage httpResponNo = await client.GetAsync("");
                httpResponNo.EnsureSuccessStatusCode();

                string statusCode = httpResponNo.StatusCode.ToString();
                Database.WebException(statusCode);

                if (statusCode == "OK")
                {

                    HttpContent content = httpResponNo.Content;
                    val = await content.ReadAsStringAsync();

                    Database.WebException(val);

                    Database.UserGetClienteDetalhe(val, id); 
                    return true;
                }
            }
            return false;

        }

        public async Task<bool> GetProprietarioDetalhe(string id, string edit)
        {
            {
                string val = "";
                HttpClient client = new HttpClient();
                string url = genericurl + "/MobileUpdatePRO?User=" + App.UserEmresa + "%26" + App.UserId + "%26" + App.UserPass + "&Vendedor=" + App.UserIdG+ "&ID=" + id 
                    + "&Edit=" + edit;
                client.BaseAddress = new Uri(url);
                Database.WebException(OcultarPassword(url));
                HttpResponseMessage httpResponNo = await client.GetAsync("");
                httpResponNo.EnsureSuccessStatusCode();

                string statusCode = httpResponNo.StatusCode.ToString();
                Database.WebException(statusCode);

                if (statusCode == "OK")
                {

                    HttpContent content = httpResponNo.Content;
                    val = await content.ReadAsStringAsync();

                    Database.WebException(val);

                    Database.UserGetProprietarioDetalhe(val, id); 
                    return true;
                }
            }
            return false;

        }

        public async Task<bool> GetPromotorDetalhe(string id, string edit)
        {
            {
                string val = "";
                HttpClient client = new HttpClient();
                string url = genericurl + "/MobileUpdatePRO?User=" + App.UserEmresa + "%26" + App.UserId + "%26" + App.UserPass + "&Vendedor=" + App.UserIdG + "&ID=" + id
                    + "&Edit=" + edit;
                client.BaseAddress = new Uri(url);
                Database.WebException(OcultarPassword(url));
                HttpResponseMessage httpResponNo = await client.GetAsync("");
                httpResponNo.EnsureSuccessStatusCode();

                string statusCode = httpResponNo.StatusCode.ToString();
                Database.WebException(statusCode);

                if (statusCode == "OK")
                {

                    HttpContent content = httpResponNo.Content;
                    val = await content.ReadAsStringAsync();

                    Database.WebException(val);





                    Database.UserGetPromotorDetalhe(val,id); 
                    return true;
                }
            }
            return false;

        }

        public async Task<bool> GetRefAutomatica(string id)
        {
            {
                string val = "";
                HttpClient client = new HttpClient();
                string url = genericurl + "/GetReferenceAutomatica?User=" + App.UserEmresa + "%26" + App.UserId + "%26" + App.UserPass + "&Vendedor=" + App.UserIdG +"&ID=" + id;
                client.BaseAddress = new Uri(url);
                Database.WebException(OcultarPassword(url));
                HttpResponseMessage httpResponNo = await client.GetAsync("");
                httpResponNo.EnsureSuccessStatusCode();

                string statusCode = httpResponNo.StatusCode.ToString();
                Database.WebException(statusCode);

                if (statusCode == "OK")
                {

                    HttpContent content = httpResponNo.Content;
                    val = await content.ReadAsStringAsync();

                    Database.WebException(val);

                    Database.UserGetCounter(val);
                    return true;
                }
            }
            return false;

        }

        public async Task<bool> CriarCliente(string autoRef, string referencia, string nome, string email, string telefone, string telemovel, string isoPais, string idDistrito, string idConcelho, string idFreguesia, string idEstado,
            string idInteressadoEm, string idSituacao, string idInteresseNivel, string obs, string proximaAccaoData, string proximaAccaoResumo)
        {
            {
                #region build url
                string url = genericurl + "/MobileUpdateCLI?User="
                         + App.UserEmresa
                         + "%26" + App.UserId
                         + "%26" + App.UserPass
                                        + "&Vendedor=" + App.UserIdG
                                        + "&ID=0";

                if (autoRef != "N")
                {
                    url += "&Ref="
                        + referencia;
                }
                else
                {
                    url += "&Ref="
                        + "0";
                }

                url += "&Nome="
                                        + nome.Replace(" ", "ZGRZ")
                                        .Replace("+", "ZGPZ")
                                        .Replace("&", "ZGEZ")
                                        .Replace(@"\", "ZGBZ")
                                                            + "&eMail="
                                        + email.Replace(" ", "ZGRZ")
                                        .Replace("+", "ZGPZ")
                                        .Replace("&", "ZGEZ")
                                        .Replace(@"\", "ZGBZ")
                        + "&Telefone=" + telefone.Replace(" ", "ZGRZ")
                                        .Replace("+", "ZGPZ")
                                        .Replace("&", "ZGEZ")
                                        .Replace(@"\", "ZGBZ")
                        + "&Telemovel=" + telemovel.Replace(" ", "ZGRZ")
                                        .Replace("+", "ZGPZ")
                                        .Replace("&", "ZGEZ")
                                        .Replace(@"\", "ZGBZ")
                        + "&PaisISO=" + isoPais
                        + "&Distrito=" + idDistrito
                        + "&Concelho=" + idConcelho
                        + "&Freguesia=" + idFreguesia
                        + "&Estado=" + idEstado
                        + "&DesejaAdquirir=" + idInteressadoEm
                        + "&Situacao=" + idSituacao
                        + "&Score=" + idInteresseNivel
                        + "&ObservacaoInicial=" + obs.Replace(" ", "ZGRZ")
                         .Replace("+", "ZGPZ")
                         .Replace("&", "ZGEZ")
                         .Replace(@"\", "ZGBZ")
                        + "&OnProspeccao=" + "xFS"
                        + "&Horas=0"
                        + "&Dia=" + proximaAccaoData
                        + "&txtAccao=" + proximaAccaoResumo.Replace(" ", "ZGRZ")
                         .Replace("+", "ZGPZ")
                         .Replace("&", "ZGEZ")
                         .Replace(@"\", "ZGBZ")
                        + "&Minutos=0"
                        + "&txtDataFim=1900-01-01"
                        + "&txtHInicio=00%3A00"
                        + "&txtHFim=00%3A00"
                        + "&temporealizado=0"
                        + "&Aviso=0"
                        + "&tipoAvisoMinutos=15"
                        + "&comunicarVendedor=0"
                        + "&idExterno="
                        + "&comunicarComercial=0";
                #endregion 
                string val = "";
                HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(url);
                Database.WebException(OcultarPassword(url));
                HttpResponseMessage httpResponNo = await client.GetAsync("");
                httpResponNo.EnsureSuccessStatusCode();

                string statusCode = httpResponNo.StatusCode.ToString();
                Database.WebException(statusCode);

                if (statusCode == "OK")
                {

                    HttpContent content = httpResponNo.Content;
                    val = await content.ReadAsStringAsync();

                    Database.WebException(val);


                    return true;
                }
            }



            return false;

        }

        public async Task<bool> CriarProprietario(string autoRef, string referencia, string nome, string email, string telefone, string telemovel, string isoPais, string idDistrito, string idConcelho, string idFreguesia, string idEstado,
          string idInteressadoEm, string idSituacao, string idInteresseNivel, string obs, string proximaAccaoData, string proximaAccaoResumo)
        {
            {
                #region build url
                string url = genericurl + "/MobileUpdatePRO?User="
                         + App.UserEmresa
                         + "%26" + App.UserId
                         + "%26" + App.UserPass
                                        + "&Vendedor=" + App.UserIdG
                                        + "&ID=0";

                if (autoRef != "N")
                {
                    url += "&Ref="
                        + referencia;
                }
                else
                {
                    url += "&Ref="
                        + "0";
                }

                url += "&Nome="
                                        + nome.Replace(" ", "ZGRZ")
                                        .Replace("+", "ZGPZ")
                                        .Replace("&", "ZGEZ")
                                        .Replace(@"\", "ZGBZ")
                                                            + "&eMail="
                                        + email.Replace(" ", "ZGRZ")
                                        .Replace("+", "ZGPZ")
                                        .Replace("&", "ZGEZ")
                                        .Replace(@"\", "ZGBZ")
                        + "&Telefone=" + telefone.Replace(" ", "ZGRZ")
                                        .Replace("+", "ZGPZ")
                                        .Replace("&", "ZGEZ")
                                        .Replace(@"\", "ZGBZ")
                        + "&Telemovel=" + telemovel.Replace(" ", "ZGRZ")
                                        .Replace("+", "ZGPZ")
                                        .Replace("&", "ZGEZ")
                                        .Replace(@"\", "ZGBZ")
                        + "&PaisISO=" + isoPais
                        + "&Distrito=" + idDistrito
                        + "&Concelho=" + idConcelho
                        + "&Freguesia=" + idFreguesia;
                #endregion
                string val = "";
                HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(url);
                Database.WebException(OcultarPassword(url));
                HttpResponseMessage httpResponNo = await client.GetAsync("");
                httpResponNo.EnsureSuccessStatusCode();

                string statusCode = httpResponNo.StatusCode.ToString();
                Database.WebException(statusCode);

                if (statusCode == "OK")
                {

                    HttpContent content = httpResponNo.Content;
                    val = await content.ReadAsStringAsync();

                    Database.WebException(val);


                    return true;
                }
            }



            return false;

        }

        public async Task<bool> CriarPromotor(string autoRef, string referencia, string nome, string email, string telefone, string telemovel, string isoPais, string idDistrito, string idConcelho, string idFreguesia, string idEstado,
  string idInteressadoEm, string idSituacao, string idInteresseNivel, string obs, string proximaAccaoData, string proximaAccaoResumo)
        {
            {
                #region build url
                string url = genericurl + "/MobileUpdatePRO?User="
                         + App.UserEmresa
                         + "%26" + App.UserId
                         + "%26" + App.UserPass
                                        + "&Vendedor=" + App.UserIdG
                                        + "&ID=0";

                if (autoRef != "N")
                {
                    url += "&Ref="
                        + referencia;
                }
                else
                {
                    url += "&Ref="
                        + "0";
                }

                url += "&Nome="
                                        + nome.Replace(" ", "ZGRZ")
                                        .Replace("+", "ZGPZ")
                                        .Replace("&", "ZGEZ")
                                        .Replace(@"\", "ZGBZ")
                                                            + "&eMail="
                                        + email.Replace(" ", "ZGRZ")
                                        .Replace("+", "ZGPZ")
                                        .Replace("&", "ZGEZ")
                                        .Replace(@"\", "ZGBZ")
                        + "&Telefone=" + telefone.Replace(" ", "ZGRZ")
                                        .Replace("+", "ZGPZ")
                                        .Replace("&", "ZGEZ")
                                        .Replace(@"\", "ZGBZ")
                        + "&Telemovel=" + telemovel.Replace(" ", "ZGRZ")
                                        .Replace("+", "ZGPZ")
                                        .Replace("&", "ZGEZ")
                                        .Replace(@"\", "ZGBZ")
                        + "&PaisISO=" + isoPais
                        + "&Distrito=" + idDistrito
                        + "&Concelho=" + idConcelho
                        + "&Freguesia=" + idFreguesia;
                #endregion
                string val = "";
                HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(url);
                Database.WebException(OcultarPassword(url));
                HttpResponseMessage httpResponNo = await client.GetAsync("");
                httpResponNo.EnsureSuccessStatusCode();

                string statusCode = httpResponNo.StatusCode.ToString();
                Database.WebException(statusCode);

                if (statusCode == "OK")
                {

                    HttpContent content = httpResponNo.Content;
                    val = await content.ReadAsStringAsync();

                    Database.WebException(val);


                    return true;
                }
            }



            return false;

        }

        public async Task<bool> VerifyExiste(string tipo, string nom, string tlf, string tlm, string ema)
        {
            string val = "";
            HttpClient client = new HttpClient();
            string url = genericurl + "/VerifyExists?User=" + App.UserEmresa + "PxP" + App.UserId + "PxP" + App.UserPass + "&Tipo=" + tipo + "&Nome=" +
                nom.Replace(" ", "").Replace("&", "")
                + "&telefone=" + tlf + "&Telemovel=" + tlm + "&Email=" + ema;
            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();

            string statusCode = httpResponNo.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                HttpContent content = httpResponNo.Content;
                val = await content.ReadAsStringAsync();

                Database.WebException(val);


                return true;
            }
            return false;

        }

        public async Task<bool> GetEventos(string dataini, string datafim)
        {

            string val = "";
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileGetEventos?User=" + App.UserEmresa + "%26" +
                     App.UserId + "%26" + App.UserPass + "&param1=" + dataini + "&param2=" + datafim + "&param3=" + "";
            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();

            string statusCode = httpResponNo.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                HttpContent content = httpResponNo.Content;
                val = await content.ReadAsStringAsync();

                Database.WebException(val);


                Database.UserGetEventos(val); 
                return true;
            }
            return false;

        }

        public async Task<bool> CriarEventoAgenda(string idAng, string idAccao, string idimovel, string identidade, string date, string horaini, string horafim, string assunto, string texto)
        {
            string val = "";
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileAgendaCreateEvent?User=" + App.UserEmresa + "%26" +
                     App.UserId + "%26" + App.UserPass + "&Angariador=" + idAng
                     + "&Visita=" + idAccao + "&Imovel=" + idimovel + "&Entidade=" + identidade + "&Dia=" + date + "&horainicio=" + horaini + "&horafim=" + horafim
                     + "&Assunto=" + assunto.Replace("&", "%26") + "&Texto=" + texto.Replace("&", "%26");
            client.BaseAddress = new Uri(url);
            System.Diagnostics.Debug.WriteLine(OcultarPassword(url));
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();

            string statusCode = httpResponNo.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                HttpContent content = httpResponNo.Content;
                val = await content.ReadAsStringAsync();

                Database.WebException(val);


                Database.UserGetEventosCreate(val); 
                return true;
            }
            return false;

        }

        public async Task<bool> FecharCompromisso(string idAgenda)
        {
            string val = "";
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileAgendaFecharEvento?User=" + App.UserEmresa + "%26" + App.UserId + "%26" +
                     App.UserPass + "&IDAgenda=" + idAgenda;
            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();

            string statusCode = httpResponNo.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                HttpContent content = httpResponNo.Content;
                val = await content.ReadAsStringAsync();

                Database.WebException(val);



                Database.UserGetEventosFechar(idAgenda); 
                return true;
            }
            return false;

        }

        public async Task<bool> GetPedidos(string pagina)
        {

            string val = "";
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileGetPedidos?User=" + App.UserEmresa + "%26" +
                     App.UserId + "%26" + App.UserPass + "&pFrom=&pTo=&pageNum=" + pagina;
            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();

            string statusCode = httpResponNo.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                HttpContent content = httpResponNo.Content;
                val = await content.ReadAsStringAsync();

                Database.WebException(val);

                if (pagina == "1")
                    Database.UserGetPedidos(val);
                else
                    Database.UserGetPedidosPage(val);
                return true;
            }
            return false;

        }

        public async Task<bool> GetLeads(string pagina)
        {

            string val = "";
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileGetLeads?User=" + App.UserEmresa + "%26" +
                     App.UserId + "%26" + App.UserPass + "&pageNum=" + pagina;
            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();

            string statusCode = httpResponNo.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                HttpContent content = httpResponNo.Content;
                val = await content.ReadAsStringAsync();

                Database.WebException(val);

                if (pagina == "1")
                    Database.UserGetLeads(val);
                else
                    Database.UserGetLeadsPage(val);
                return true;
            }
            return false;

        }

        public async Task<bool> CriarLead(string origem, string interesse, string anuncio, string atribuicao, string observacoes,
            string imovel, string empreendimento, string entidade, string idexistente, string nome, string telef, string morada, string email, string cli, string prop, string prom, string idioma, string avisar)
        {

            string val = "";
            {
                HttpClient client = new HttpClient();

                string urlS = genericurl + "/MobileNewLead" + "?origem=" + origem + "&interesse=" + interesse + "&anuncio=" + anuncio + "&Atribuicao=" + atribuicao + "&obs=" + observacoes+ "&imovel="
                + imovel + "&empreend=" + empreendimento + "&entidade=" + entidade + "&entidexiste=" + idexistente + "&nome=" + nome + "&tele=" + telef + "&mora=" + morada + "&email=" + email + "&matchc=" + cli + "&matchp=" + prop 
                + "&matchr=" + prom + "&idioma=" + idioma + "&avisar=" + avisar;
                client.BaseAddress = new Uri(urlS);

                Database.WebException(urlS);
                HttpResponseMessage httpResponNo = await client.GetAsync(new Uri(urlS),HttpCompletionOption.ResponseContentRead);

                string statusCode = httpResponNo.StatusCode.ToString();

                Database.WebException(statusCode);

                if (statusCode == "OK")
                {
                    HttpContent content = httpResponNo.Content;
                    val = await content.ReadAsStringAsync();
                    Database.WebException(val);
                    if (val != "")
                    {
                        if (val != "0")
                            DetalheLeadPage.leadId = val;
                        else
                            DetalheLeadPage.leadId = "0";
                        return true;

                    }
                }

            }

           
            return false;

        }

        public async Task<bool> AtribuirLead(string idLead, string idNewAngariador, string mudaAngariadorCliente)
        {

            string val = "";
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileLeadAtribuicaoUpdate" + "?User=" + App.UserEmresa + "%26" +
                     App.UserId + "%26" + App.UserPass + "&leada=" + idLead + "&newanga=" + idNewAngariador + "&mudaCli=" + mudaAngariadorCliente;
            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();

            string statusCode = httpResponNo.StatusCode.ToString();

            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                HttpContent content = httpResponNo.Content;
                val = await content.ReadAsStringAsync();
                Database.WebException(val);

                return true;
            }
            return false;

        }

        public async Task<bool> GetMensagens(string pagina)
        {

            string val = "";
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileGetMensagens?User=" + App.UserEmresa + "%26" +
                     App.UserId + "%26" + App.UserPass + "&pageNum=" + pagina;
            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();

            string statusCode = httpResponNo.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                HttpContent content = httpResponNo.Content;
                val = await content.ReadAsStringAsync();

                Database.WebException(val);
                if (pagina == "1")
                    Database.UserGetMensagens(val,"");
                else
                    Database.UserGetMensagensPage(val);
                return true;
            }
            return false;

        }

        public async Task<bool> CriarMensagem(string destinatarios, string imovel, string entidade, string assunto, string texto, string messageId)
        {

            string val = "";
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileSetNewMessage" + "?User=" + App.UserEmresa + "%26" +
                     App.UserId + "%26" + App.UserPass + "&idexterno=&destinatario=" + destinatarios + "&FechaImovel=&imovel=" + imovel + "&entidade=" + entidade + "&Assunto=" + assunto + "&Comentario=" + texto;
            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();

            string statusCode = httpResponNo.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                HttpContent content = httpResponNo.Content;
                val = await content.ReadAsStringAsync();

                Database.WebException(val);
                Database.UserGetMensagens(val, messageId);

                return true;
            }
            return false;

        }


        public async Task<bool> GetAccoesComerciais(string enti, string imov)
        {
            string val = "";
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileAccoesComercGet?User=" + App.UserEmresa + "%26" +
                     App.UserId + "%26" + App.UserPass + "&tipofiltro=0&pesquisa=" + "";
            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();

            string statusCode = httpResponNo.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                HttpContent content = httpResponNo.Content;
                val = await content.ReadAsStringAsync();

                Database.WebException(val);
                Database.UserGetAccoesComerciais(val, "");

                return true;
            }
            return false;

        }

        public async Task<bool> CriarAccaoComercial(string idAccao, string idimovel, string identidade, string date, string horaini, string horafim, string tempo,
            string assunto, string texto, string addagend, string final)
        {

            string val = "";
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileAccoesComercNew" + "?User=" + App.UserEmresa +
                    (App.UserId == "" ? "" : "%26" + App.UserId) + "%26" + App.UserPass
                    + "&Origem=Comercial&vendedor=" +
                    (App.UserId == App.UserEmresa ? VisitasVendedorDetalhePage.idVendedor : App.UserIdG)
                    + "&Visita=" + idAccao + "&Imovel=" + idimovel + "&Entidade=" + identidade + "&dia=" + date + "&Horainicio=" + horaini + "&HoraFim=" + horafim
                    + "&Tempo=" + tempo + "&Assunto=" + assunto.Replace("&", "%26") + "&Texto=" + texto.Replace("&", "%26") + "&AngendarEvento=" + addagend + "&FinalizarAccao=" + final;
            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();

            string statusCode = httpResponNo.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                HttpContent content = httpResponNo.Content;
                val = await content.ReadAsStringAsync();

                Database.WebException(val);

                Database.UserNewAccaoComercial(val); 
                return true;
            }
            return false;

        }

        public async Task<bool> GetimoveisAccao(string pesq)
        {
            string val = "";
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileAccoesComercEntiGet?User=" + App.UserEmresa + "%26" +
                     App.UserId + "%26" + App.UserPass + "&tipofiltro=0&pesquisa=" + pesq;

            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();

            string statusCode = httpResponNo.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                HttpContent content = httpResponNo.Content;
                val = await content.ReadAsStringAsync();

                Database.WebException(val);

                Database.UserGetimoveisAccao(val);

                return true;
            }
            return false;

        }

        public async Task<bool> GetEntidadesAccao(string pesq)
        {
            string val = "";
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileAccoesComercImovGet?User=" + App.UserEmresa + "%26" +
                     App.UserId + "%26" + App.UserPass + "&tipofiltro=0&pesquisa=" + pesq;

            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();

            string statusCode = httpResponNo.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                HttpContent content = httpResponNo.Content;
                val = await content.ReadAsStringAsync();

                Database.WebException(val);

                Database.UserGetEntidadesAccao(val);

                return true;
            }
            return false;

        }

        public async Task<bool> FinalizarAccaoComercial(string idAccao)
        {

            string val = "";
            {
                HttpClient client = new HttpClient();
                string url = genericurl + "/MobileAccoesComercAgendFinish" + "?User=" + App.UserEmresa + "%26" +
                         App.UserId + "%26" + App.UserPass + "&vista=" + idAccao;

                client.BaseAddress = new Uri(url);
                Database.WebException(OcultarPassword(url));
                HttpResponseMessage httpResponNo = await client.GetAsync("");
                httpResponNo.EnsureSuccessStatusCode();

                string statusCode = httpResponNo.StatusCode.ToString();
                Database.WebException(statusCode);

                if (statusCode == "OK")
                {

                    HttpContent content = httpResponNo.Content;
                    val = await content.ReadAsStringAsync();

                    Database.WebException(val);
                }
                url = genericurl + "/MobileAccoesComercFecha" + "?User=" + App.UserEmresa + "%26" +
                         App.UserId + "%26" + App.UserPass + "&idDestFecha=0" + "&visita=" + idAccao;

                client = new HttpClient();
                client.BaseAddress = new Uri(url);
                Database.WebException(OcultarPassword(url));
                httpResponNo = await client.GetAsync("");
                httpResponNo.EnsureSuccessStatusCode();

                statusCode = httpResponNo.StatusCode.ToString();
                Database.WebException(statusCode);

                if (statusCode == "OK")
                {

                    HttpContent content = httpResponNo.Content;
                    val = await content.ReadAsStringAsync();

                    Database.WebException(val);

                    VisitasVendedorDetalhePage.finalizarAccao = "0";
                    return true;
                }
            }
            return false;

        }

        public async Task<bool> MarcarLido(string tipo, string id, string flag)
        {

            string val = "";
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileSetMarcaLido" + "?User=" + App.UserEmresa + "%26" +
                     App.UserId + "%26" + App.UserPass + "&tipo=" + tipo + "&id=" + id + "&flag=" + flag;

            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();

            string statusCode = httpResponNo.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                HttpContent content = httpResponNo.Content;
                val = await content.ReadAsStringAsync();

                Database.WebException(val);


                return true;
            }
            return false;

        }

        public async Task<bool> GetPaises(string filtrar)
        {

            string val = "";

            HttpClient client = new HttpClient();

            string url = genericurl + "/MobileDomainsGetPaises?User=" + App.UserEmresa + "%26" +
                     App.UserId + "%26" + App.UserPass + "&Language=PORTUGUES" + "&filtro=" + filtrar;

            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();

            string statusCode = httpResponNo.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                HttpContent content = httpResponNo.Content;
                val = await content.ReadAsStringAsync();

                Database.WebException(val);


                Database.UserGetPaises(val);

                return true;
            }
            return false;

        }

        public async Task<bool> GetDistritos(string filtrar)
        {

            string val = "";

            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileDomainsGetDistritos?User=" + App.UserEmresa + "%26" +
                     App.UserId + "%26" + App.UserPass + "&Pais=" + Database.UserGetPesquisaUltima().PaisFiltroISO + "&filtro=" + filtrar;

            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();

            string statusCode = httpResponNo.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                HttpContent content = httpResponNo.Content;
                val = await content.ReadAsStringAsync();

                Database.WebException(val);


                Database.UserGetDistitos(val);

                return true;
            }
            return false;

        }

        public async Task<bool> GetConcelhos(string filtrar)
        {
            string val = "";
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileDomainsGetConcelhos?User=" + App.UserEmresa
                + "%26" + App.UserId + "%26" + App.UserPass
                + "&IdPais=" + Database.UserGetPesquisaUltima().fpais
                + "&IdDist=" + Database.UserGetPesquisaUltima().fDistritoLocal
                + "&filtro=" + filtrar;

            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();

            string statusCode = httpResponNo.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                HttpContent content = httpResponNo.Content;
                val = await content.ReadAsStringAsync();

                Database.WebException(val);
                Database.UserGetConcelhos(val);

                return true;
            }
            return false;

        }

        public async Task<bool> GetFreguesias(string filtrar)
        {

            string val = "";
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileDomainsGetFreguesias?User=" + App.UserEmresa + "%26" +
                     App.UserId + "%26" + App.UserPass + "&IdPais=" + Database.UserGetPesquisaUltima().PaisFiltroISO + "&IdDist=" + Database.UserGetPesquisaUltima().FDistritoISO + "&IdConc=" + Database.UserGetPesquisaUltima().fConcelhoLocal + "&filtro=" + filtrar;
            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();

            string statusCode = httpResponNo.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                HttpContent content = httpResponNo.Content;
                val = await content.ReadAsStringAsync();

                Database.WebException(val);

                Database.UserGetFreguesias(val);

                return true;
            }
            return false;

        }

        public async Task<bool> GetZonas()
        {

            string val = "";
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileDomainsGetZonas?User=" + App.UserEmresa + "%26" +
                     App.UserId + "%26" + App.UserPass + "&Language=PORTUGUES";
            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();

            string statusCode = httpResponNo.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                HttpContent content = httpResponNo.Content;
                val = await content.ReadAsStringAsync();

                Database.WebException(val);

                Database.UserGetZonas(val);

                return true;
            }
            return false;

        }

        public async Task<bool> GetObjectivos()
        {

            string val = "";
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileDomainsGetObjectivos?User=" + App.UserEmresa + "%26" +
                     App.UserId + "%26" + App.UserPass + "&Language=PORTUGUES";
            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponNo = await client.GetAsync("");
            httpResponNo.EnsureSuccessStatusCode();

            string statusCode = httpResponNo.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                HttpContent content = httpResponNo.Content;
                val = await content.ReadAsStringAsync();

                Database.WebException(val);

                Database.UserGetObjectivos(val);

                return true;
            }
            return false;

        }

        #endregion
    }
}
