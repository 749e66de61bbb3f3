/*
 * Wraps a JSON web service reached by HTTP POST at genericurl for login, password recovery,
 * dashboard counters, today's agenda and combination listings, and copies each reply into static
 * state rather than returning it. Each method builds its own HttpClient with a 30-second timeout,
 * posts a JSON body assembled by string concatenation, and reads a reply whose "d" property
 * carries the real payload as a string. That payload is parsed a second time into string maps or a
 * list of maps. Login stores the IdEmpresa and Hash that the other three data calls send, so it
 * must run before them. Every method turns any exception into false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Text;
using XLabs.Cryptography;
using System.Threading;


namespace CyroTix
{
    public partial class WebCalls
    {     
        /// <summary>
        /// Sends company, user and hashed password plus the device token and platform. It fills
        /// Global.ven and this class's static permission and menu fields from the reply, and
        /// returns true only when the reply's "login" field is exactly "1".
        /// </summary>
        public static async Task<Boolean> Login(String empresa, String user, String pass)
        {
            // A non-empty password is replaced by its MD5 string. An empty one is never hashed;
            // the literal text "error" is sent in its place.
            if(pass!="")
            {
                pass = XLabs.Cryptography.MD5.GetMd5String(pass);
            }
            else
            {
                pass = "error";
            }
            
            try
            {
                // A new client is created and disposed for every call. When the 30-second timeout
                // expires, SendAsync throws, and the catch below turns that into false.
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.Timeout = TimeSpan.FromSeconds(30);
                    httpClient.BaseAddress = new Uri(genericurl);
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    var postrequest = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/Login2VS");
                    // Every value goes through JsonEscape before being spliced between quotes.
                    // SmartphoneID and plataforma are taken from Global.registToken and
                    // Global.tokenType as they stand at call time.
                    postrequest.Content = new StringContent("{\"IdEmpresa\":\"" + JsonEscape(empresa) +
                        "\",\"Utilizador\":\"" + JsonEscape(user) +
                        "\",\"Password\":\"" + JsonEscape(pass) +
                        "\",\"SmartphoneID\":\"" + JsonEscape(Global.registToken) +
                    "\",\"plataforma\":\"" + JsonEscape(Global.tokenType) + "\"}", Encoding.UTF8, "application/json");

                    // Default headers are merged into the request when SendAsync runs, so adding
                    // one after the request was built still applies. This appends a second
                    // application/json value to the Accept header already set above.
                    httpClient.DefaultRequestHeaders.Add("Accept", "application/json");

                    // The HTTP status code is not inspected. A non-JSON error body makes the
                    // deserialization below throw, and that ends in the catch returning false.
                    var response = await httpClient.SendAsync(postrequest);
                    var contents = await response.Content.ReadAsStringAsync();
                    string datajson;
                    // The outer object's "d" value is itself a JSON string, so it is deserialized
                    // twice: once to pull out "d", then again into a flat string-to-string map. If
                    // "d" is absent, datajson stays null and the second deserialization throws.
                    Dictionary<string, string> jsontransformed = JsonConvert.DeserializeObject<Dictionary<string, string>>(contents);
                    jsontransformed.TryGetValue("d", out datajson);
                    Dictionary<string, string> responseFromServer = JsonConvert.DeserializeObject<Dictionary<string,string>>(datajson);
                    // TryGetValue leaves a variable null when its key is missing. A flag the
                    // server omits therefore reaches Global.ven and the static fields as null, not
                    // as "0".
                    string login, hash, nome, nomeAgencia, urlFoto, nImoveis, adicionarCliente, adicionarProprietario, adicionarPromotor, adicionarProspeccao, adicionarImoveis, dashboardGraficosVendas, dashboardGraficosTotalizadores, LeadsReatribuir, menuimo, menucli, menuprop, menuprom, menuprosp, menuagenda, menuped, menulead, menucombo, versaoJALVIRO;
                    responseFromServer.TryGetValue("adicionarCliente", out adicionarCliente);
                    responseFromServer.TryGetValue("adicionarProprietario", out adicionarProprietario);
                    responseFromServer.TryGetValue("adicionarPromotor", out adicionarPromotor);
                    responseFromServer.TryGetValue("adicionarProspeccao", out adicionarProspeccao);
                    responseFromServer.TryGetValue("adicionarImoveis", out adicionarImoveis);
                    responseFromServer.TryGetValue("LeadsReatribuir", out LeadsReatribuir);
                    responseFromServer.TryGetValue("showMenuImoveis", out menuimo);
                    responseFromServer.TryGetValue("showMenuClientes", out menucli);
                    responseFromServer.TryGetValue("showMenuProprietarios", out menuprop);
                    responseFromServer.TryGetValue("showMenuPromotores", out menuprom);
                    responseFromServer.TryGetValue("showMenuProspeccao", out menuprosp);
                    responseFromServer.TryGetValue("showMenuAgenda", out menuagenda);
                    responseFromServer.TryGetValue("showMenuPedidos", out menuped);
                    responseFromServer.TryGetValue("showMenuLeads", out menulead);
                    responseFromServer.TryGetValue("showMenuCombinacoes", out menucombo);
                    responseFromServer.TryGetValue("DashboardGraficosVendas", out dashboardGraficosVendas);
                    responseFromServer.TryGetValue("DashboardGraficosTotalizadores", out dashboardGraficosTotalizadores);
                    responseFromServer.TryGetValue("login", out login);
                    responseFromServer.TryGetValue("hash", out hash);
                    responseFromServer.TryGetValue("nome", out nome);
                    responseFromServer.TryGetValue("nomeAgencia", out nomeAgencia);
                    responseFromServer.TryGetValue("urlFoto", out urlFoto);
                    responseFromServer.TryGetValue("nImoveis", out nImoveis);
                    responseFromServer.TryGetValue("versaoJALVIRO", out versaoJALVIRO);
                    // Each call replaces the previous VendorCache with a new one. All of this runs
                    // before the "login" check, so a rejected login still overwrites the cache and
                    // the static fields with whatever the reply held. Language comes from
                    // Global.language, not from the server.
                    Global.ven = new VendorCache();
                    Global.ven.Hash = hash;
                    Global.ven.Nome = nome;
                    Global.ven.NomeAgencia = nomeAgencia;
                    Global.ven.Foto = urlFoto;
                    Global.ven.NImoveis = nImoveis;
                    Global.ven.PermissaoCliente = adicionarCliente;
                    Global.ven.PermissaoProprietario = adicionarProprietario;
                    Global.ven.PermissaoPromotor = adicionarPromotor;
                    Global.ven.PermissaoProspeccao = adicionarProspeccao;
                    Global.ven.PermissaoImovel = adicionarImoveis;
                    Global.ven.PermissaoGrafico = dashboardGraficosVendas;
                    Global.ven.PermissaoTotalizador = dashboardGraficosTotalizadores;
                    Global.ven.PermissaoLead = LeadsReatribuir;
                    Global.ven.MenuImo = menuimo;
                    Global.ven.MenuCli = menucli;
                    Global.ven.MenuProp = menuprop;
                    Global.ven.MenuProm = menuprom;
                    Global.ven.MenuProsp = menuprosp;
                    Global.ven.MenuAgenda = menuagenda;
                    Global.ven.MenuPedido = menuped;
                    Global.ven.MenuLeads = menulead;
                    Global.ven.MenuCombos = menucombo;
                    Global.ven.Language = Global.language;
                    Global.ven.VersaoJALVIRO = versaoJALVIRO;
                    // Hash and IdEmpresa are the credentials that getDashboardContadores,
                    // GetTodayAgenda and getCombos put in their request bodies.
                    Hash = hash;
                    IdEmpresa = empresa;
                    PermissaoCliente = adicionarCliente;
                    PermissaoProprietario = adicionarProprietario;
                    PermissaoPromotor = adicionarPromotor;
                    PermissaoProspeccao = adicionarProspeccao;
                    PermissaoImovel = adicionarImoveis;
                    PermissaoGraficos = dashboardGraficosVendas;
                    PermissaoTotalizadores = dashboardGraficosTotalizadores;
                    PermissaoLeads = LeadsReatribuir;
                    MenuImo = menuimo;
                    MenuCli = menucli;
                    MenuProp = menuprop;
                    MenuProm = menuprom;
                    MenuProsp = menuprosp;
                    MenuAgenda = menuagenda;
                    MenuPedido = menuped;
                    MenuLeads = menulead;
                    MenuCombos = menucombo;
                    VersaoJALVIRO = versaoJALVIRO;

                    // This is an exact string match: "1" succeeds, while "0", "true" or null all
                    // fall through to false. App.UserPass receives the MD5 string (or "error"),
                    // not the typed password.
                    if (login == "1")
                    {
                        App.UserEmpresa = empresa;
                        App.UserId = user;
                        App.UserPass = pass;
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                // A network failure, timeout, malformed reply or missing "d" all return false,
                // which looks the same to the caller as a rejected login.
                return false;
            }
        }
     
        /// <summary>
        /// Posts the company and the user text, the latter under the key "email", to the
        /// password-recovery endpoint. It returns true when the reply text contains "true".
        /// </summary>
        public static async Task<bool> semPass(string empresa, string user)
        {

            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.Timeout = TimeSpan.FromSeconds(30);
                    httpClient.BaseAddress = new Uri(genericurl);
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    var postrequest = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/recuperacaoPassword");
                    postrequest.Content = new StringContent("{\"IdEmpresa\":\"" + JsonEscape(empresa) +
                        "\",\"email\":\"" + JsonEscape(user) + "\"}", Encoding.UTF8, "application/json");

                    httpClient.DefaultRequestHeaders.Add("Accept", "application/json");

                    var response = await httpClient.SendAsync(postrequest);
                    var contents = await response.Content.ReadAsStringAsync();
                    string datajson;
                    Dictionary<string, string> jsontransformed = JsonConvert.DeserializeObject<Dictionary<string, string>>(contents);
                    jsontransformed.TryGetValue("d", out datajson);
                    // Backslashes are stripped from the inner string before a plain substring
                    // test, so "true" appearing anywhere in the reply counts as success. A missing
                    // "d" leaves datajson null, and Replace then throws into the catch.
                    datajson = datajson.Replace(@"\", "");


                    if (datajson.Contains("true"))
                    {
                        return true;
                    }
                    return false;

                }

            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Fetches the dashboard counters and stores them as strings in DashboardPage's static
        /// properties. IdEmpresa and Hash are taken from the last Login and concatenated without
        /// JsonEscape.
        /// </summary>
        public static async Task<Boolean> getDashboardContadores()
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.Timeout = TimeSpan.FromSeconds(30);
                    httpClient.BaseAddress = new Uri(genericurl);
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    var postrequest = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getDashboardContadores");
                    postrequest.Content = new StringContent("{\"IdEmpresa\":\"" + IdEmpresa +
                        "\",\"hashLogin\":\"" + Hash + "\"}", Encoding.UTF8, "application/json");

                    httpClient.DefaultRequestHeaders.Add("Accept", "application/json");

                    var response = await httpClient.SendAsync(postrequest);
                    var contents = await response.Content.ReadAsStringAsync();
                    string datajson;
                    Dictionary<string, string> jsontransformed = JsonConvert.DeserializeObject<Dictionary<string, string>>(contents);
                    jsontransformed.TryGetValue("d", out datajson);
                    // As in Login, the "d" string holds a JSON object that is parsed into a flat
                    // map of counter names to string values.
                    Dictionary<string, string> responseFromServer = JsonConvert.DeserializeObject<Dictionary<string, string>>(datajson);

                    string nImoveisActivos, nImoveisProspeccao, nClientes, nProprietarios, nLeads, nMensagensPorLer, nPedidosInfo, nTarefasHj, nCombinacoes;

                    responseFromServer.TryGetValue("nImoveisActivos", out nImoveisActivos);
                    responseFromServer.TryGetValue("nImoveisProspeccao", out nImoveisProspeccao);
                    responseFromServer.TryGetValue("nClientes", out nClientes);
                    responseFromServer.TryGetValue("nProprietarios", out nProprietarios);
                    responseFromServer.TryGetValue("nLeads", out nLeads);
                    responseFromServer.TryGetValue("nMensagensPorLer", out nMensagensPorLer);
                    responseFromServer.TryGetValue("nPedidosInfo", out nPedidosInfo);
                    responseFromServer.TryGetValue("nTarefasHj", out nTarefasHj);
                    responseFromServer.TryGetValue("nCombinacoes", out nCombinacoes);

                    // The mapping crosses names: nProprietarios goes to NumCliPot, nClientes to
                    // NumCliAct, nImoveisProspeccao to NumImoPot, and nImoveisActivos to
                    // NumImoAct. Any counter missing from the reply is stored as null.
                    DashboardPage.NumLeads = nLeads;
                    DashboardPage.NumImoPot = nImoveisProspeccao;
                    DashboardPage.NumImoAct = nImoveisActivos;
                    DashboardPage.NumCliPot = nProprietarios;
                    DashboardPage.NumCliAct = nClientes;
                    DashboardPage.Msgs = nMensagensPorLer;
                    DashboardPage.Pedidos = nPedidosInfo;
                    DashboardPage.Tarefas = nTarefasHj;
                    DashboardPage.Combos = nCombinacoes;

                    // True means only that the reply parsed; it does not depend on how many of the
                    // nine counters were present.
                    return true;

                }
            }
            catch(Exception e)
            {
                return false;
            }


            
        }

        /// <summary>
        /// Fetches agenda entries with the stored IdEmpresa and Hash. It rebuilds Global.eventos as
        /// one AgendaEvento per object in the returned array, in server order.
        /// </summary>
        public async static Task<Boolean> GetTodayAgenda()
        {
            try{
            using (HttpClient httpClient = new HttpClient())
            {
                httpClient.Timeout = TimeSpan.FromSeconds(30);
                httpClient.BaseAddress = new Uri(genericurl);
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                var postrequest = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getNext5FromTodayAgendaLista");
                postrequest.Content = new StringContent("{\"IdEmpresa\":\"" + IdEmpresa +
                    "\",\"hashLogin\":\"" + Hash + "\"}", Encoding.UTF8, "application/json");

                httpClient.DefaultRequestHeaders.Add("Accept", "application/json");

                var response = await httpClient.SendAsync(postrequest);
                var contents = await response.Content.ReadAsStringAsync();
                string datajson;
                Dictionary<string, string> jsontransformed = JsonConvert.DeserializeObject<Dictionary<string, string>>(contents);
                jsontransformed.TryGetValue("d", out datajson);
                // Here the "d" string holds a JSON array of flat objects rather than a single
                // object.
                List<Dictionary<string, string>> agenda = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(datajson);
                // Global.eventos is replaced only after the array has parsed. A failure during the
                // request or parsing leaves the previous list untouched, while a failure inside
                // the loop leaves a partly filled new list.
                Global.eventos = new List<AgendaEvento>();
                // An empty array yields an empty Global.eventos and still returns true.
                for (int i = 0; i < agenda.Count; i++)
                {
                    Dictionary<string, string> item = agenda[i];
                    AgendaEvento eve = new AgendaEvento();
                    string id, data, horaIni, horaFim, assunto, nomeEstado, descricao, tipo, destinatario, cliente, imovel;
                    item.TryGetValue("id", out id);
                    item.TryGetValue("data", out data);
                    item.TryGetValue("horaInicio", out horaIni);
                    item.TryGetValue("horaFinal", out horaFim);
                    item.TryGetValue("assunto", out assunto);
                    item.TryGetValue("nomeEstado", out nomeEstado);
                    item.TryGetValue("descricao", out descricao);
                    item.TryGetValue("tipoAccao", out tipo);
                    item.TryGetValue("nomeDestinatario", out destinatario);
                    // The server's nomeEntidade becomes the event's Cliente, and refImovel becomes
                    // Imovel; keys that are absent leave the matching fields null.
                    item.TryGetValue("nomeEntidade", out cliente);
                    item.TryGetValue("refImovel", out imovel);

                    eve.Id = id;
                    eve.Data = data;
                    eve.HoraIni = horaIni;
                    eve.HoraFim = horaFim;
                    eve.Assunto = assunto;
                    eve.NomeEstado = nomeEstado;
                    eve.Descricao = descricao;
                    eve.Tipo = tipo;
                    eve.Destinatario = destinatario;
                    eve.Cliente = cliente;
                    eve.Imovel = imovel;

                    Global.eventos.Add(eve);

                }

                return true;

            }

        }
        catch (Exception e)
            {
                // Any exception, including a timeout or a non-array payload, is reported as false.
                return false;
            }
        }

        /// <summary>
        /// Requests one page of combinations and appends it to CombosListPage.combos, then sets
        /// Global.haMais from the page's trailing marker. The page value is inserted as is into
        /// "pagina", "ordenacao" is sent empty, and "idioma" is Global.language.
        /// </summary>
        public async static Task<Boolean> getCombos(string page)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.Timeout = TimeSpan.FromSeconds(30);
                    httpClient.BaseAddress = new Uri(genericurl);
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    var postrequest = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getImoveisCombinacoesLista");
                    postrequest.Content = new StringContent("{\"IdEmpresa\":\"" + IdEmpresa +
                        "\",\"hashLogin\":\"" + Hash +
                        "\",\"ordenacao\":\"" +
                        "\",\"idioma\":\"" + Global.language +
                        "\",\"pagina\":\"" + page + "\"}", Encoding.UTF8, "application/json");

                    httpClient.DefaultRequestHeaders.Add("Accept", "application/json");

                    var response = await httpClient.SendAsync(postrequest);
                    var contents = await response.Content.ReadAsStringAsync();
                    string datajson;
                    Dictionary<string, string> jsontransformed = JsonConvert.DeserializeObject<Dictionary<string, string>>(contents);
                    jsontransformed.TryGetValue("d", out datajson);
                    // The array's last element is not a combination; it carries only the
                    // showNextPage marker read after the loop.
                    List<Dictionary<string, string>> combos = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(datajson);
                    // The loop stops one element short of the end. For example, 11 elements give
                    // ten combinations from indices 0 to 9, and index 10 is read as the marker; a
                    // single-element array adds no combinations.
                    for (int i = 0; i < combos.Count-1; i++)
                    {
                        Dictionary<string, string> item = combos[i];
                        Combinacao combo = new Combinacao();
                        string id, idImo, nomeCli, refe, urlFoto, titulo, preco, data;
                        item.TryGetValue("idCombinacao", out id);
                        item.TryGetValue("idImovel", out idImo);
                        item.TryGetValue("nomeCliente", out nomeCli);
                        item.TryGetValue("ref", out refe);
                        item.TryGetValue("urlFoto", out urlFoto);
                        item.TryGetValue("titulo", out titulo);
                        item.TryGetValue("preco", out preco);
                        item.TryGetValue("data", out data);
                        combo.Id = id;
                        combo.IdImovel = idImo;
                        combo.NomeCliente = nomeCli;
                        combo.Ref = refe;
                        combo.UrlFoto = urlFoto;
                        combo.Titulo = titulo;
                        combo.Preco = preco;
                        combo.Data = data;
                        // Entries are appended to the shared static list without clearing it, so
                        // successive pages accumulate. A caller wanting a fresh list has to clear
                        // it before requesting page one.
                        CombosListPage.combos.Add(combo);
                    }
                    string next;
                    // An empty array skips the loop, because 0 < -1 is false, and then index -1
                    // throws ArgumentOutOfRangeException. The catch returns false and leaves
                    // Global.haMais unchanged.
                    combos[combos.Count-1].TryGetValue("showNextPage", out next);
                    // Only the exact string "1" sets haMais to true; a missing key or any other
                    // value sets it to false.
                    if(next=="1")
                    {
                        Global.haMais = true;
                    }
                    else
                    {
                        Global.haMais = false;
                    }

                    return true;

                }

            }
            catch (Exception ex)
            {
                // Failures return false after any combinations already appended in this call have
                // been kept in CombosListPage.combos.
                return false;
            }

        }
    }
}
