/*
 * Wraps the mobile web service as a set of HTTP GET calls, each building a query string from the
 * stored login in App and its own arguments. Every call follows the same path: build the URL, hand
 * a masked copy to Database.WebException, send the request, check the status, and read the body. A
 * few calls pass the body on to Database to be parsed, while CheckLoggedIn clears the saved login
 * when the server refuses it. The static fields keep shared state that every WebCalls instance
 * sees, and OcultarPassword is the shared helper that hides the password before a URL is handed
 * on.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace CyroTix
{
    public partial class WebCalls
    {
        #region
        /// <summary>
        /// Empty constructor; the methods keep no per-instance state and read everything from App
        /// and the static fields.
        /// </summary>
        public WebCalls()
        {
        }
        #endregion

        /// <summary>
        /// Read once, when the type is initialised: the CYROTIX_API_URL environment variable if it
        /// is set, otherwise the fixed default. Changing the variable later has no effect on calls
        /// made in the same process.
        /// </summary>
        private static readonly string genericurl = Environment.GetEnvironmentVariable("CYROTIX_API_URL") ?? "http://mobileapi.example";
        /// <summary>
        /// Static, so every WebCalls instance shares one value of each.
        /// </summary>
        public static string IdEmpresa, Hash;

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

        /// <summary>
        /// Masks the current password in a string before it is passed to Database.WebException, so
        /// the credential does not reach that output in clear text.
        /// </summary>
        private static string OcultarPassword(string texto)
        {
            // The empty check on App.UserPass is required because String.Replace throws
            // ArgumentException when the text to find is empty.
            if (string.IsNullOrEmpty(texto) || string.IsNullOrEmpty(App.UserPass))
                return texto;
            // The escaped form is replaced first because the URLs carry the password through
            // Uri.EscapeDataString. For example, "a b" appears as "a%20b", which a raw replace
            // would miss. When the password has no characters that need escaping, both forms are
            // the same and the second Replace finds nothing.
            return texto.Replace(Uri.EscapeDataString(App.UserPass), "****").Replace(App.UserPass, "****");
        }

        #region COMMON WEBSERVICES METHODS

        /// <summary>
        /// Checks the saved login against the server and returns true only when the server answers
        /// 200 with a body of exactly "OK" after trimming. Any other answer, or missing
        /// credentials, wipes the login from App and from the persisted properties. Network
        /// exceptions propagate instead, and in that case nothing is cleared.
        /// </summary>
        public async Task<bool> CheckLoggedIn()
        {
            bool success = false;

            // All three credentials must be present; if any one is null, no request is made and
            // the method goes straight to clearing.
            if (App.UserEmpresa != null && App.UserId != null && App.UserPass != null)
            {
                {
                    //user data
                    HttpClient client = new HttpClient();
                    // Unlike the other calls, this login request sends Entidade, Email and
                    // PassWord as separate parameters, and only the password is escaped.
                    string url = genericurl + "/MobileLoginGet.aspx?Entidade=" + App.UserEmpresa + "&Email=" + App.UserId + "&PassWord=" + Uri.EscapeDataString(App.UserPass);
                    client.BaseAddress = new Uri(url);
                    Database.WebException(OcultarPassword(url));
                    HttpResponseMessage httpResponse = await client.GetAsync("");
                    // StatusCode.ToString() gives the enum name, so a 200 response becomes "OK".
                    // No EnsureSuccessStatusCode is called here, so an error status does not
                    // throw.
                    string statusCode = httpResponse.StatusCode.ToString();

                    Database.WebException(statusCode);

                    // Anything but a 200 that answers "OK" is a refusal and falls through to clearing the credentials.
                    if (statusCode == "OK" && (await httpResponse.Content.ReadAsStringAsync()).Trim() == "OK")
                    {
                        success = true;
                        return success;
                    }
                }

            }

            // Clears the in-memory credentials and the stored keys, then saves, so a refused login
            // is not offered again on the next start.
            if (success == false)
            {
                App.UserEmpresa = null;
                App.UserId = null;
                App.UserPass = null;

                Application.Current.Properties.Remove("UserEmresa");
                Application.Current.Properties.Remove("UserEmail");
                Application.Current.Properties.Remove("UserPass");

                await Application.Current.SavePropertiesAsync();
            }

            return success;
        }

        /// <summary>
        /// Asks the server to start password recovery for a company and email. A non-2xx status
        /// throws through EnsureSuccessStatusCode. A 2xx status returns true when the body contains
        /// "OK" anywhere.
        /// </summary>
        public async Task<bool> RecuperarPassword(string empresa, string user)
        {
            bool success = false;

            ////user data
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileLoginGet.aspx?RecPass=1&Entidade=" + empresa + "&Email=" + user;
            client.BaseAddress = new Uri(url);
            HttpResponseMessage httpResponse = await client.GetAsync("");
            httpResponse.EnsureSuccessStatusCode();
            string statusCode = httpResponse.StatusCode.ToString();

            if (statusCode == "OK")
            {
                string val = await httpResponse.Content.ReadAsStringAsync();
                // Contains rather than an equality test, so any body with "OK" inside it counts as
                // success.
                if (val.Contains("OK"))
                { 
                    success = true;
                    return success;
                }
            }

            return success;
        }

        /// <summary>
        /// Fetches the dashboard counters. The body goes only to Database.WebException and is not
        /// kept or parsed here, so the result only says whether the call worked.
        /// </summary>
        public async Task<bool> GetDashBoardContadores()
        {

            string val = "";
            HttpClient client = new HttpClient();
            // The three credentials go into the single User parameter, joined by "%26", which
            // decodes to a literal '&' inside that value instead of starting new parameters. Only
            // the password is escaped.
            string url = genericurl + "/MobileGetDashboardContadores"
                + "?User=" + App.UserEmpresa + "%26" + App.UserId + "%26" + Uri.EscapeDataString(App.UserPass);
            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponse = await client.GetAsync("");
            // A non-2xx status throws HttpRequestException here. After this line, statusCode is
            // "OK" only for 200, and any other 2xx, such as 204 "NoContent", returns false.
            httpResponse.EnsureSuccessStatusCode();

            string statusCode = httpResponse.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                val = await httpResponse.Content.ReadAsStringAsync();

                Database.WebException(val);

               

                return true;
            }
            return false;

        }

        /// <summary>
        /// Asks the server to send an email about a property to a client or contact, with optional
        /// recipients, subject, body text, language and signature flag.
        /// </summary>
        public async Task<bool> CombinacaoSendEmail(string idimovel, string idcliente, string idcontacto, string novoEmail, string remetente, string cc, string assunto, string texto, string idioma, string usaAssinatura)
        {

            string val = "";
            HttpClient client = new HttpClient();
            // Free-text fields are escaped and null becomes an empty parameter through ?? "". The
            // id, idioma and check values are appended as given.
            string url = genericurl + "/MobileEmailEnvio" + "?User=" + App.UserEmpresa + "%26" + App.UserId + "%26" + Uri.EscapeDataString(App.UserPass)
                + "&idimovel=" + idimovel 
                + "&entidemail=" + idcliente
                + "&idcontacto=" + idcontacto
                + "&novoemail=" + Uri.EscapeDataString(novoEmail ?? "")
                + "&remetente=" + Uri.EscapeDataString(remetente ?? "")
                + "&cc=" + Uri.EscapeDataString(cc ?? "")
                + "&idioma=" + idioma
                + "&check=" + usaAssinatura
                + "&texto=" + Uri.EscapeDataString(texto ?? "")
                + "&assunto=" + Uri.EscapeDataString(assunto ?? "");
            client.BaseAddress = new Uri(url);

            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponse = await client.GetAsync("");
            httpResponse.EnsureSuccessStatusCode();

            string statusCode = httpResponse.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                val = await httpResponse.Content.ReadAsStringAsync();

                Database.WebException(val);


                return true;
            }
            return false;

        }

        /// <summary>
        /// Fetches a property's detail and passes the body to Database.UserGetImovelDetalhe. It
        /// returns true once that call returns, after a 200.
        /// </summary>
        public async Task<bool> GetImovelDetalhe(string idimovel, string acedefich)
        {
            {
                string val = "";
                HttpClient client = new HttpClient();
                string url = genericurl + "/MobileImovelGetDetalhe?User=" + App.UserEmpresa + "%26" + App.UserId + "%26" + Uri.EscapeDataString(App.UserPass)
                    + "&idimovel=" + idimovel
                    + "&user=&visu=" + acedefich;
                client.BaseAddress = new Uri(url);
                Database.WebException(OcultarPassword(url));
                HttpResponseMessage httpResponse = await client.GetAsync("");
                httpResponse.EnsureSuccessStatusCode();

                string statusCode = httpResponse.StatusCode.ToString();
                Database.WebException(statusCode);

                if (statusCode == "OK")
                {
                    val = await httpResponse.Content.ReadAsStringAsync();

                    Database.WebException(val);
                    Database.UserGetImovelDetalhe(val); 
                    return true;
                }
            }
            return false;

        }

        /// <summary>
        /// Creates a client record with ID=0 on the MobileUpdateCLI endpoint, using the logged-in
        /// user as Vendedor. It also sends a first next-action entry built from proximaAccaoData
        /// and proximaAccaoResumo, plus fixed defaults.
        /// </summary>
        public async Task<bool> CriarCliente(string autoRef, string referencia, string nome, string email, string telefone, string telemovel, string isoPais, string idDistrito, string idConcelho, string idFreguesia, string idEstado,
            string idInteressadoEm, string idSituacao, string idInteresseNivel, string obs, string proximaAccaoData, string proximaAccaoResumo)
        {
            {
                #region build url
                string url = genericurl + "/MobileUpdateCLI?User="
                         + App.UserEmpresa
                         + "%26" + App.UserId
                         + "%26" + Uri.EscapeDataString(App.UserPass)
                                        + "&Vendedor=" + App.UserIdG
                                        + "&ID=0";

                // Only the exact string "N" sends Ref=0. Any other autoRef value, null included,
                // sends referencia as given.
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

                // Text fields swap space, '+', '&' and '\' for marker tokens, because a raw '&'
                // would split the parameter and '+' or a space would not survive the query string.
                // Example: "Ana & Rui" becomes "AnaZGRZ&ZGRZRui" after the space pass, then
                // "AnaZGRZZGEZZGRZRui". None of the tokens contains the later characters, so the
                // order of passes does not disturb earlier output. A null in any of these fields
                // throws NullReferenceException before any request is made.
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
                // The request and response handling that follows is the same as in the other
                // calls: the response body goes only to Database.WebException, and true means a
                // 200 was received.
                string val = "";
                HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(url);
                Database.WebException(OcultarPassword(url));
                HttpResponseMessage httpResponse = await client.GetAsync("");
                httpResponse.EnsureSuccessStatusCode();

                string statusCode = httpResponse.StatusCode.ToString();
                Database.WebException(statusCode);

                if (statusCode == "OK")
                {

                    val = await httpResponse.Content.ReadAsStringAsync();

                    Database.WebException(val);


                    return true;
                }
            }



            return false;

        }

        /// <summary>
        /// Creates an owner record with ID=0 on MobileUpdatePRO. It uses the same Ref rule and the
        /// same token replacement for name, email and phone numbers as CriarCliente.
        /// </summary>
        public async Task<bool> CriarProprietario(string autoRef, string referencia, string nome, string email, string telefone, string telemovel, string isoPais, string idDistrito, string idConcelho, string idFreguesia, string idEstado,
          string idInteressadoEm, string idSituacao, string idInteresseNivel, string obs, string proximaAccaoData, string proximaAccaoResumo)
        {
            {
                #region build url
                string url = genericurl + "/MobileUpdatePRO?User="
                         + App.UserEmpresa
                         + "%26" + App.UserId
                         + "%26" + Uri.EscapeDataString(App.UserPass)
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

                // The query ends after the location ids, with nothing appended after Freguesia.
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
                HttpResponseMessage httpResponse = await client.GetAsync("");
                httpResponse.EnsureSuccessStatusCode();

                string statusCode = httpResponse.StatusCode.ToString();
                Database.WebException(statusCode);

                if (statusCode == "OK")
                {

                    val = await httpResponse.Content.ReadAsStringAsync();

                    Database.WebException(val);


                    return true;
                }
            }



            return false;

        }

        /// <summary>
        /// Builds the same query as CriarProprietario, on the same MobileUpdatePRO endpoint, and
        /// handles the response in the same way.
        /// </summary>
        public async Task<bool> CriarPromotor(string autoRef, string referencia, string nome, string email, string telefone, string telemovel, string isoPais, string idDistrito, string idConcelho, string idFreguesia, string idEstado,
  string idInteressadoEm, string idSituacao, string idInteresseNivel, string obs, string proximaAccaoData, string proximaAccaoResumo)
        {
            {
                #region build url
                string url = genericurl + "/MobileUpdatePRO?User="
                         + App.UserEmpresa
                         + "%26" + App.UserId
                         + "%26" + Uri.EscapeDataString(App.UserPass)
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
                HttpResponseMessage httpResponse = await client.GetAsync("");
                httpResponse.EnsureSuccessStatusCode();

                string statusCode = httpResponse.StatusCode.ToString();
                Database.WebException(statusCode);

                if (statusCode == "OK")
                {

                    val = await httpResponse.Content.ReadAsStringAsync();

                    Database.WebException(val);


                    return true;
                }
            }



            return false;

        }

        /// <summary>
        /// Asks the server whether a record of the given tipo already matches the name, phones or
        /// email. Only success or failure is returned; the answer body goes only to
        /// Database.WebException.
        /// </summary>
        public async Task<bool> VerifyExiste(string tipo, string nom, string tlf, string tlm, string ema)
        {
            string val = "";
            HttpClient client = new HttpClient();
            // This endpoint joins the credentials with "PxP" instead of "%26". The name loses all
            // spaces and '&' before escaping, so "Ana & Rui" is sent as "AnaRui". A null nom
            // throws NullReferenceException, while null phones and email become empty parameters.
            string url = genericurl + "/VerifyExists?User=" + App.UserEmpresa + "PxP" + App.UserId + "PxP" + Uri.EscapeDataString(App.UserPass) + "&Tipo=" + tipo + "&Nome=" +
                Uri.EscapeDataString(nom.Replace(" ", "").Replace("&", ""))
                + "&telefone=" + Uri.EscapeDataString(tlf ?? "") + "&Telemovel=" + Uri.EscapeDataString(tlm ?? "") + "&Email=" + Uri.EscapeDataString(ema ?? "");
            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponse = await client.GetAsync("");
            httpResponse.EnsureSuccessStatusCode();

            string statusCode = httpResponse.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                val = await httpResponse.Content.ReadAsStringAsync();

                Database.WebException(val);


                return true;
            }
            return false;

        }

        /// <summary>
        /// Reassigns a lead to another agent. mudaCli carries the caller's choice about also
        /// changing the client's agent, and all three values are appended unescaped.
        /// </summary>
        public async Task<bool> AtribuirLead(string idLead, string idNewAngariador, string mudaAngariadorCliente)
        {

            string val = "";
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileLeadAtribuicaoUpdate" + "?User=" + App.UserEmpresa + "%26" +
                     App.UserId + "%26" + Uri.EscapeDataString(App.UserPass) + "&leada=" + idLead + "&newanga=" + idNewAngariador + "&mudaCli=" + mudaAngariadorCliente;
            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponse = await client.GetAsync("");
            httpResponse.EnsureSuccessStatusCode();

            string statusCode = httpResponse.StatusCode.ToString();

            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                val = await httpResponse.Content.ReadAsStringAsync();
                Database.WebException(val);

                return true;
            }
            return false;

        }

        /// <summary>
        /// Sets the read flag for the item identified by tipo and id, sending the values as given.
        /// </summary>
        public async Task<bool> MarcarLido(string tipo, string id, string flag)
        {

            string val = "";
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileSetMarcaLido" + "?User=" + App.UserEmpresa + "%26" +
                     App.UserId + "%26" + Uri.EscapeDataString(App.UserPass) + "&tipo=" + tipo + "&id=" + id + "&flag=" + flag;

            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponse = await client.GetAsync("");
            httpResponse.EnsureSuccessStatusCode();

            string statusCode = httpResponse.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                val = await httpResponse.Content.ReadAsStringAsync();

                Database.WebException(val);


                return true;
            }
            return false;

        }

        /// <summary>
        /// Downloads the objectives list, always in Portuguese, and passes the body to
        /// Database.UserGetObjectivos. It returns true after that call returns.
        /// </summary>
        public async Task<bool> GetObjectivos()
        {

            string val = "";
            HttpClient client = new HttpClient();
            string url = genericurl + "/MobileDomainsGetObjectivos?User=" + App.UserEmpresa + "%26" +
                     App.UserId + "%26" + Uri.EscapeDataString(App.UserPass) + "&Language=PORTUGUES";
            client.BaseAddress = new Uri(url);
            Database.WebException(OcultarPassword(url));
            HttpResponseMessage httpResponse = await client.GetAsync("");
            httpResponse.EnsureSuccessStatusCode();

            string statusCode = httpResponse.StatusCode.ToString();
            Database.WebException(statusCode);

            if (statusCode == "OK")
            {

                val = await httpResponse.Content.ReadAsStringAsync();

                Database.WebException(val);

                Database.UserGetObjectivos(val);

                return true;
            }
            return false;

        }

        #endregion
    }
}
