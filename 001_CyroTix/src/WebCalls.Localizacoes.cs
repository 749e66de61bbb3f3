/*
 * Downloads reference lists of countries, districts, municipalities, parishes and zones from an
 * ASMX web service and stores them either in the local database through Global.database or in
 * static in-memory lists, and also posts a read/action flag for one item. Every method follows the
 * same path: it builds its own HttpClient against genericurl with a 30-second timeout, posts a
 * hand-built JSON body carrying WebCalls.IdEmpresa and WebCalls.Hash, and reads the ASMX "d"
 * wrapper, whose value is itself a JSON string that is parsed a second time. WebCalls.IdEmpresa,
 * WebCalls.Hash and genericurl must be set before any call. Any exception is caught and turned
 * into a false result, so callers get no reason for a failure. Shared static lists are replaced,
 * not merged, on each successful call.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace CyroTix
{
    public partial class WebCalls
    {

        /// <summary>
        /// Posts tipo, id and flag to setLido and returns true only when the unwrapped "d" value
        /// equals the exact text "true". Any other text, including "True" or an empty string, gives
        /// false, as does any network, timeout or parsing exception.
        /// </summary>
        public async Task<Boolean> MarkAsRead(string tipo, string id, string flag)
        {
            try
            {
                // A new client is created and disposed on every call, so headers added below
                // affect only this request.
                using var httpclient = new HttpClient();
                httpclient.Timeout = TimeSpan.FromSeconds(30);
                httpclient.BaseAddress = new Uri(genericurl);
                httpclient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                var request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/setLido");
                // The body is assembled by string concatenation with the arguments inserted
                // exactly as given. The keys IdEmpresa, hashLogin, tipo, id and flgAcao are the
                // names the service reads.
                request.Content = new StringContent("{\"IdEmpresa\":\"" + WebCalls.IdEmpresa + "\",\"hashLogin\":\"" + WebCalls.Hash + "\",\"tipo\":\"" + tipo + "\",\"id\":\"" + id + "\",\"flgAcao\":\"" + flag + "\"}",
                                                    Encoding.UTF8,
                                                    "application/json");
                // This header is added before SendAsync, so it is included in the request sent
                // next.
                httpclient.DefaultRequestHeaders.Add("Accept", "application/json");

                using HttpResponseMessage response = await httpclient.SendAsync(request);

                // The HTTP status code is never checked. An error page that is not JSON makes the
                // next deserialization throw, and the method returns false from the catch.
                string jsonString = await response.Content.ReadAsStringAsync();
                string result;
                // ASMX JSON endpoints wrap their return value in an object with a single "d"
                // property. If the response has no "d" key, result stays null and the Replace call
                // below throws, which also ends in false.
                var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonString);
                dict.TryGetValue("d", out result);
                // Escaped "\r" and "\n" pairs become real line breaks first, and then every
                // remaining backslash is removed. For example, a raw value of true wrapped in
                // escaped quotes is still compared with its backslashes stripped.
                result = result.Replace("\\r", "\r").Replace("\\n", "\n").Replace("\\", "");

                if (result == "true")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Fetches the country list, maps each entry to a PaisCache and hands the whole list to
        /// Global.database.AddAllPaises. It returns true once the database call finishes and false
        /// if any step throws.
        /// </summary>
        public async Task<Boolean> GetPaisesFromWeb(String filtrar)
        {

            try
            {
                using var httpclient = new HttpClient();
                httpclient.Timeout = TimeSpan.FromSeconds(30);
                httpclient.BaseAddress = new Uri(genericurl);
                httpclient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                var request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getListaAuxPaises");
                // filtrar is passed to the service unchanged. In this method it does not change
                // where the results are stored.
                request.Content = new StringContent("{\"IdEmpresa\":\"" + WebCalls.IdEmpresa + "\",\"hashLogin\":\"" + WebCalls.Hash + "\",\"filtrar\":\"" + filtrar + "\"}",
                                                    Encoding.UTF8,
                                                    "application/json");
                httpclient.DefaultRequestHeaders.Add("Accept", "application/json");

                using HttpResponseMessage response = await httpclient.SendAsync(request);

                string jsonString = await response.Content.ReadAsStringAsync();
                string result;
                var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonString);
                // Here "d" holds a JSON array encoded as a string, so it needs a second
                // deserialization rather than being read as an object.
                dict.TryGetValue("d", out result);

                // Each array element is read as a string-to-string dictionary. A null "d" makes
                // this call throw, and the method returns false. An empty array gives zero
                // iterations, and an empty list is still passed to the database.
                var results = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(result);
                List<PaisCache> list_paises = new List<PaisCache>();
                for (var i = 0; i < results.Count; i++)
                {
                    var item = results[i];
                    var result_ins = new PaisCache();
                    // A missing key leaves the out variable null, so absent fields are stored as
                    // null rather than causing an error.
                    string iso; item.TryGetValue("iso", out iso);
                    string nome; item.TryGetValue("nome", out nome);
                    // The country's iso code goes into PD. District records below also put iso
                    // into PD, and that shared value is what connects a district to its country.
                    result_ins.PD = iso;
                    result_ins.Nome = nome;

                    // The four per-language names are copied as they arrive. Any of them may be
                    // null when the service omits it.
                    string nome_pt; string nome_en; string nome_es; string nome_fr;
                    item.TryGetValue("nome_pt", out nome_pt);
                    item.TryGetValue("nome_en", out nome_en);
                    item.TryGetValue("nome_es", out nome_es);
                    item.TryGetValue("nome_fr", out nome_fr);
                    result_ins.NomePT = nome_pt;
                    result_ins.NomeEN = nome_en;
                    result_ins.NomeES = nome_es;
                    result_ins.NomeFR = nome_fr;

                    list_paises.Add(result_ins);
                }
                // The list is passed whole after the loop, so a failure in any row means nothing
                // is sent to the database.
                Global.database.AddAllPaises(list_paises);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Fetches districts and, depending on filtrar, either saves them to the database or
        /// replaces the in-memory Global.distritos list.
        /// </summary>
        public async Task<Boolean> GetDistritosFromWeb(String filtrar)
        {

            try
            {
                using var httpclient = new HttpClient();
                httpclient.Timeout = TimeSpan.FromSeconds(30);
                httpclient.BaseAddress = new Uri(genericurl);
                httpclient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                var request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getListaAuxDistritos");
                // iso is always sent as an empty string, so the request is not narrowed to one
                // country.
                request.Content = new StringContent("{\"IdEmpresa\":\"" + WebCalls.IdEmpresa + "\",\"hashLogin\":\"" + WebCalls.Hash + "\",\"filtrar\":\"" + filtrar + "\",\"iso\":\"" + "\"}",
                                                    Encoding.UTF8,
                                                    "application/json");
                httpclient.DefaultRequestHeaders.Add("Accept", "application/json");

                using HttpResponseMessage response = await httpclient.SendAsync(request);

                string jsonString = await response.Content.ReadAsStringAsync();
                string result;
                var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonString);
                dict.TryGetValue("d", out result);

                var results = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(result);
                List<DistritoCache> list_distritos = new List<DistritoCache>();
                for (var i = 0; i < results.Count; i++)
                {
                    var item = results[i];
                    DistritoCache dt = new DistritoCache();

                    string idDistrito; item.TryGetValue("idDistrito", out idDistrito);
                    string iso; item.TryGetValue("iso", out iso);
                    string nome; item.TryGetValue("nome", out nome);

                    // idDistrito is stored in DD and the country iso in PD. Municipality and
                    // parish records also store idDistrito in DD, which is how they match their
                    // district.
                    dt.DD = idDistrito;
                    dt.PD = iso;
                    dt.Nome = nome;

                    string nome_pt; string nome_en; string nome_es; string nome_fr;
                    item.TryGetValue("nome_pt", out nome_pt);
                    item.TryGetValue("nome_en", out nome_en);
                    item.TryGetValue("nome_es", out nome_es);
                    item.TryGetValue("nome_fr", out nome_fr);
                    dt.NomePT = nome_pt;
                    dt.NomeEN = nome_en;
                    dt.NomeES = nome_es;
                    dt.NomeFR = nome_fr;

                    list_distritos.Add(dt);
                }
                // Only the exact string "1" selects the in-memory path. For example, filtrar "1"
                // replaces Global.distritos, while "0", "" or null all write to the database
                // instead.
                if (filtrar != "1")
                {
                    Global.database.AddAllDistritos(list_distritos);
                }
                else
                {
                    Global.distritos = list_distritos;
                }
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Fetches municipalities. With filtrar "1" it replaces ImoveisSearchPage.concelhos; with
        /// any other value it calls Global.database.AddAllConcelhos.
        /// </summary>
        public async Task<Boolean> GetConcelhosFromWeb(String filtrar)
        {

            try
            {
                using var httpclient = new HttpClient();
                httpclient.Timeout = TimeSpan.FromSeconds(30);
                httpclient.BaseAddress = new Uri(genericurl);
                httpclient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                var request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getListaAuxConcelhos");
                // idDistrito is sent empty, so the service is asked for municipalities without
                // naming a district.
                request.Content = new StringContent("{\"IdEmpresa\":\"" + WebCalls.IdEmpresa + "\",\"hashLogin\":\"" + WebCalls.Hash + "\",\"idDistrito\":\"" + "\",\"filtrar\":\"" + filtrar + "\"}",
                                                    Encoding.UTF8,
                                                    "application/json");
                httpclient.DefaultRequestHeaders.Add("Accept", "application/json");

                using HttpResponseMessage response = await httpclient.SendAsync(request);

                string jsonString = await response.Content.ReadAsStringAsync();
                string result;
                var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonString);
                dict.TryGetValue("d", out result);

                var results = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(result);
                List<ConcelhoCache> list_concelho = new List<ConcelhoCache>();
                for (var i = 0; i < results.Count; i++)
                {
                    var item = results[i];
                    ConcelhoCache dt = new ConcelhoCache();

                    string idConcelho; item.TryGetValue("idConcelho", out idConcelho);
                    string nome; item.TryGetValue("nome", out nome);
                    string idDistrito; item.TryGetValue("idDistrito", out idDistrito);

                    // DD receives the parent district id and CC the municipality's own id. Parish
                    // records reuse CC for their parent municipality.
                    dt.DD = idDistrito;
                    dt.CC = idConcelho;
                    dt.Nome = nome;

                    string nome_pt; string nome_en; string nome_es; string nome_fr;
                    item.TryGetValue("nome_pt", out nome_pt);
                    item.TryGetValue("nome_en", out nome_en);
                    item.TryGetValue("nome_es", out nome_es);
                    item.TryGetValue("nome_fr", out nome_fr);
                    dt.NomePT = nome_pt;
                    dt.NomeEN = nome_en;
                    dt.NomeES = nome_es;
                    dt.NomeFR = nome_fr;

                    list_concelho.Add(dt);
                }
                if (filtrar != "1")
                {
                    Global.database.AddAllConcelhos(list_concelho);
                }
                else
                {
                    // The list is assigned as a static field of the page, and the previous list is
                    // discarded rather than merged.
                    ImoveisSearchPage.concelhos = list_concelho;
                }
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Fetches parishes with both parent ids sent empty. With filtrar "1" it replaces
        /// ImoveisSearchPage.freguesias; otherwise it calls Global.database.AddAllFreguesias.
        /// </summary>
        public async Task<Boolean> GetFreguesiasFromWeb(String filtrar)
        {

            try
            {
                using var httpclient = new HttpClient();
                httpclient.Timeout = TimeSpan.FromSeconds(30);
                httpclient.BaseAddress = new Uri(genericurl);
                httpclient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                var request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getListaAuxFreguesias");
                // The body contains empty idDistrito and idConcelho values followed by filtrar, so
                // it is valid JSON only if filtrar adds no quote characters.
                request.Content = new StringContent("{\"IdEmpresa\":\"" + WebCalls.IdEmpresa + "\",\"hashLogin\":\"" + WebCalls.Hash + "\",\"idDistrito\":\"" + "\"" + ",\"idConcelho\":\"" + "\",\"filtrar\":\"" + filtrar + "\"}",
                                                    Encoding.UTF8,
                                                    "application/json");
                httpclient.DefaultRequestHeaders.Add("Accept", "application/json");

                using HttpResponseMessage response = await httpclient.SendAsync(request);

                string jsonString = await response.Content.ReadAsStringAsync();
                string result;
                var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonString);
                dict.TryGetValue("d", out result);

                var results = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(result);
                List<FreguesiaCache> list_freguesia = new List<FreguesiaCache>();
                for (var i = 0; i < results.Count; i++)
                {
                    var item = results[i];
                    FreguesiaCache dt = new FreguesiaCache();

                    string idFreguesia; item.TryGetValue("idFreguesia", out idFreguesia);
                    string nome; item.TryGetValue("nome", out nome);
                    string idConcelho; string idDistrito; item.TryGetValue("idConcelho", out idConcelho); item.TryGetValue("idDistrito", out idDistrito);

                    // FF is the parish's own id, while DD and CC carry the district and
                    // municipality it belongs to.
                    dt.FF = idFreguesia;
                    dt.DD = idDistrito;
                    dt.CC = idConcelho;
                    dt.Nome = nome;

                    string nome_pt; string nome_en; string nome_es; string nome_fr;
                    item.TryGetValue("nome_pt", out nome_pt);
                    item.TryGetValue("nome_en", out nome_en);
                    item.TryGetValue("nome_es", out nome_es);
                    item.TryGetValue("nome_fr", out nome_fr);
                    dt.NomePT = nome_pt;
                    dt.NomeEN = nome_en;
                    dt.NomeES = nome_es;
                    dt.NomeFR = nome_fr;

                    list_freguesia.Add(dt);
                }
                // The same exact "1" test as for districts and municipalities decides between the
                // page's static list and the database.
                if (filtrar != "1")
                {
                    Global.database.AddAllFreguesias(list_freguesia);
                }
                else
                {
                    ImoveisSearchPage.freguesias = list_freguesia;
                }
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Fetches zones and keeps them only in Global.zonas; zones are never written to the
        /// database.
        /// </summary>
        public async Task<Boolean> GetZonasFromWeb(String filtrar)
        {

            try
            {
                using var httpclient = new HttpClient();
                httpclient.Timeout = TimeSpan.FromSeconds(30);
                httpclient.BaseAddress = new Uri(genericurl);
                httpclient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                var request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getListaAuxZonas");
                // filtrar, idDistrito and idConcelho are all sent as empty strings here, and the
                // filtrar argument is not placed in the body.
                request.Content = new StringContent("{\"IdEmpresa\":\"" + WebCalls.IdEmpresa + "\",\"hashLogin\":\"" + WebCalls.Hash + "\",\"idDistrito\":\"" + "\"" + ",\"idConcelho\":\"" + "\",\"filtrar\":\"" + "\"}",
                                                    Encoding.UTF8,
                                                    "application/json");
                httpclient.DefaultRequestHeaders.Add("Accept", "application/json");

                using HttpResponseMessage response = await httpclient.SendAsync(request);

                string jsonString = await response.Content.ReadAsStringAsync();
                string result;
                var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonString);
                dict.TryGetValue("d", out result);

                // Zone entries carry only idZona and nome, with no per-language names, so
                // ZonaCache receives only MyId and Nome.
                var results = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(result);
                List<ZonaCache> list_zona = new List<ZonaCache>();
                // Global.zonas is reset to an empty list before parsing. If a later row throws,
                // the catch returns false and zonas remains empty instead of keeping the previous
                // list.
                Global.zonas = new List<ZonaCache>();
                for (var i = 0; i < results.Count; i++)
                {
                    var item = results[i];
                    ZonaCache dt = new ZonaCache();

                    string idZona; item.TryGetValue("idZona", out idZona);
                    string nome; item.TryGetValue("nome", out nome);

                    dt.MyId = idZona;
                    dt.Nome = nome;

                    list_zona.Add(dt);
                }
                // Only a loop that finishes without an error publishes the new list. A successful
                // empty response leaves zonas as an empty list.
                Global.zonas = list_zona;
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }
    }
}
