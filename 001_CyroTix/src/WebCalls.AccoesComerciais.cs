/*
 * Calls a JSON web service for messages, commercial actions, and property and client searches.
 * Each method builds its own HttpClient and assembles a JSON body by hand from the class's
 * IdEmpresa and Hash values plus its arguments, each passed through JsonEscape. It posts the body
 * and reads the string stored under the reply's "d" key. The set calls compare that string with
 * "true", while the get calls parse it as a JSON array and rebuild a list in Global
 * (accoesComerciais, imoveis or entidades). Any exception, including a timeout or a malformed
 * reply, is caught and turns into false.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace CyroTix
{
    public partial class WebCalls
    {
        /// <summary>
        /// Produces the inside of a JSON string literal so that a value can be pasted between the
        /// literal quotes of the hand-built request bodies. Convert.ToString turns the value into
        /// text, and null ends up as the empty string. JsonConvert.ToString then quotes and escapes
        /// that text, and the Substring drops the outer quote characters. For example, the text
        /// ab"c becomes "ab\"c" with its quotes, and then ab\"c is returned. A null value gives ""
        /// and then an empty result.
        /// </summary>
        private static string JsonEscape(object value)
        {
            string quoted = JsonConvert.ToString(Convert.ToString(value) ?? string.Empty);
            return quoted.Substring(1, quoted.Length - 2);
        }

        /// <summary>
        /// Posts a message to the web service. The result is true only when the "d" entry of the
        /// response holds "true"; a refusal or a response without "d" gives false.
        /// </summary>
        public async Task<Boolean> setMensagem(string destinatarios, string imovel, string entidade, string assunto,
                                  string texto, string messageId)
        {
            // A new client is made on every call with a 30 second limit. When the limit is
            // reached, the send throws, the catch below handles it, and the result is false.
            HttpClient httpClient = new HttpClient();
            httpClient.Timeout = TimeSpan.FromSeconds(30);
            httpClient.BaseAddress = new Uri(genericurl);
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // The path begins with a slash, so it resolves against the root of the host in
            // genericurl rather than being appended to any path that genericurl carries.
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/setMensagem");
            // All eight fields, the company id and login hash included, are sent as JSON strings
            // whatever their content, because each value sits between literal quotes.
            request.Content = new StringContent("{\"IdEmpresa\":\"" + JsonEscape(IdEmpresa) + "\",\"hashLogin\":\"" + JsonEscape(Hash) + "\",\"idDestinatario\":\"" + JsonEscape(destinatarios) + "\",\"idImovel\":\"" + JsonEscape(imovel) + "\",\"idEntidade\":\"" + JsonEscape(entidade) + "\",\"assunto\":\"" + JsonEscape(assunto) + "\",\"texto\":\"" + JsonEscape(texto) + "\",\"idMsg\":\"" + JsonEscape(messageId) + "\"}", Encoding.UTF8, "application/json");
            httpClient.DefaultRequestHeaders.Add("Accept", "application/json");

            try
            {
                // The HTTP status code is never checked. Only the body decides the result, so an
                // error page that does not parse as a JSON object of strings makes the method
                // return false.
                HttpResponseMessage response = await httpClient.SendAsync(request);
                var content = await response.Content.ReadAsStringAsync();

                string content2;

                // The reply must be a JSON object whose values are strings. If "d" is absent,
                // content2 stays null and the Replace calls below throw, which gives false.
                Dictionary<string, string> jsons = JsonConvert.DeserializeObject<Dictionary<string, string>>(content);
                jsons.TryGetValue("d", out content2);

                // Turns escaped CR and LF sequences back into real characters, then strips every
                // remaining backslash. Only the exact text true passes after this, so a "d" of
                // True or 1 gives false.
                content2 = content2.Replace("\\r", "\r");
                content2 = content2.Replace("\\n", "\n");
                content2 = content2.Replace("\\", "");

                return content2 == "true";
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Fetches the commercial actions for the property, entity and language held in
        /// Global.accaoImovel, Global.accaoEntidade and Global.language, so those must be set
        /// before the call. On success it fills Global.accoesComerciais and returns true.
        /// </summary>
        public async Task<Boolean> getAccoesComerciaisLista()
        {
            HttpClient httpClient = new HttpClient();
            httpClient.Timeout = TimeSpan.FromSeconds(30);
            httpClient.BaseAddress = new Uri(genericurl);
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getAccoesComerciaisLista2Vs");
            // The filter values come from Global instead of parameters, so whatever the Global
            // fields hold at the time of the call is what the service receives.
            request.Content = new StringContent("{\"IdEmpresa\":\"" + JsonEscape(IdEmpresa) + "\",\"hashLogin\":\"" + JsonEscape(Hash) + "\",\"idImovel\":\"" + JsonEscape(Global.accaoImovel) + "\",\"idEntidade\":\"" + JsonEscape(Global.accaoEntidade) + "\",\"idioma\":\"" + JsonEscape(Global.language) + "\"}", Encoding.UTF8, "application/json"); 
            httpClient.DefaultRequestHeaders.Add("Accept", "application/json");

            try
            {
                HttpResponseMessage response = await httpClient.SendAsync(request);
                var content = await response.Content.ReadAsStringAsync();

                string content2;

                Dictionary<string, string> jsons = JsonConvert.DeserializeObject<Dictionary<string, string>>(content);
                // Here "d" carries a serialized array instead of a flag. It is parsed again as
                // JSON, and a missing "d" makes that second parse throw, which gives false.
                jsons.TryGetValue("d", out content2);


                // "d" must hold a JSON array of flat objects whose values are
                // all strings.
                List<Dictionary<string, string>> jsons2 = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(content2);
                // The old list is replaced before the loop runs. If a later entry throws,
                // Global.accoesComerciais keeps the entries built so far while the method returns
                // false.
                Global.accoesComerciais = new List<AccaoComercial>();

                for (var i = 0; i < jsons2.Count; i++)
                {
                    Dictionary<string, string> d = jsons2[i];
                    AccaoComercial accaoComercial = new AccaoComercial();
                    string aux;

                    // TryGetValue leaves its out variable null when a key is absent. Every one of
                    // these sixteen keys is later dereferenced with ToString, so each entry must
                    // carry all of them.
                    d.TryGetValue("id", out aux);
                    string aux2;
                    d.TryGetValue("tipoAccao", out aux2);
                    string aux3;
                    d.TryGetValue("nomeAngariador", out aux3);
                    string aux4;
                    d.TryGetValue("data", out aux4);
                    string aux5;
                    d.TryGetValue("tempo", out aux5);
                    string aux6;
                    d.TryGetValue("imovelRef", out aux6);
                    string aux7;
                    d.TryGetValue("imovelTitulo", out aux7);
                    string aux8;
                    d.TryGetValue("nomeEntidade", out aux8);
                    string aux9;
                    d.TryGetValue("assunto", out aux9);
                    string aux10;
                    d.TryGetValue("texto", out aux10);
                    string aux11;
                    d.TryGetValue("finalizado", out aux11);
                    string auxClientId;
                    d.TryGetValue("idEntidade", out auxClientId);
                    string auxPropId;
                    d.TryGetValue("idImovel", out auxPropId);
                    string nomeIdTipo;
                    d.TryGetValue("tipoEntidade", out nomeIdTipo);
                    string editEntidade;
                    d.TryGetValue("editEntidade", out editEntidade);
                    string editImovel;
                    d.TryGetValue("editImovel", out editImovel);

                    // ToString on a string returns that string. Its only effect here is that a
                    // missing or null field throws a NullReferenceException, which ends the whole
                    // load with false.
                    accaoComercial.Id = aux.ToString();
                    accaoComercial.Tipo = aux2.ToString();
                    accaoComercial.NomeAngariador = aux3.ToString();
                    accaoComercial.Data = aux4.ToString();
                    accaoComercial.Tempo = aux5.ToString();
                    accaoComercial.Ref = aux6.ToString();
                    accaoComercial.TituloImovel = aux7.ToString();
                    accaoComercial.NomeEntidade = aux8.ToString();
                    accaoComercial.Assunto = aux9.ToString();
                    accaoComercial.Texto = aux10.ToString();
                    accaoComercial.Finalizado = aux11.ToString();
                    accaoComercial.IdCliente = auxClientId.ToString();
                    accaoComercial.IdImovel = auxPropId.ToString();
                    // The flag read from "editEntidade" is stored as EditCliente, and
                    // "tipoEntidade" becomes TipoCliente, so the JSON keys and the property names
                    // differ for these fields.
                    accaoComercial.EditCliente = editEntidade.ToString();
                    accaoComercial.EditImovel = editImovel.ToString();
                    accaoComercial.TipoCliente = nomeIdTipo.ToString();
                    Global.accoesComerciais.Add(accaoComercial);
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        /// <summary>
        /// Records a commercial action. Every argument is sent as a JSON string, including the
        /// minutes and the flags, so the caller must pass them already in the form the service
        /// expects. Success means that the "d" entry came back as "true".
        /// </summary>
        public async Task<Boolean> setAccaoComercial(string idAccao, string idimovel, string identidade, string date, string horaini, string horafim, string tempo, string assunto, string texto, string addagend, string final)
        {
            HttpClient httpClient = new HttpClient();
            httpClient.Timeout = TimeSpan.FromSeconds(30);
            httpClient.BaseAddress = new Uri(genericurl);
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/setAccaoComercial");
            // The service expects the minutes and the agenda and finished flags in string form.
            // For example, passing "30" for tempo sends "minutos":"30" as a quoted string.
            request.Content = new StringContent("{\"IdEmpresa\":\"" + JsonEscape(IdEmpresa) + "\",\"hashLogin\":\"" + JsonEscape(Hash) + "\",\"idTipoAccao\":\"" + JsonEscape(idAccao) + "\",\"idImovel\":\"" + JsonEscape(idimovel) + "\",\"idEntidade\":\"" + JsonEscape(identidade) + "\",\"data\":\"" + JsonEscape(date) + "\",\"horaIni\":\"" + JsonEscape(horaini) + "\",\"horaFim\":\"" + JsonEscape(horafim) + "\",\"minutos\":\"" + JsonEscape(tempo) + "\",\"assunto\":\"" + JsonEscape(assunto) + "\",\"texto\":\"" + JsonEscape(texto) + "\",\"addAgenda\":\"" + JsonEscape(addagend) + "\",\"finalizado\":\"" + JsonEscape(final) + "\"}", Encoding.UTF8, "application/json"); 
            httpClient.DefaultRequestHeaders.Add("Accept", "application/json");

            try
            {
                HttpResponseMessage response = await httpClient.SendAsync(request);
                var content = await response.Content.ReadAsStringAsync();

                string content2;

                Dictionary<string, string> jsons = JsonConvert.DeserializeObject<Dictionary<string, string>>(content);
                // The reply is handled in the same way as in setMensagem: "d" is unescaped and
                // must then equal the text true.
                jsons.TryGetValue("d", out content2);

                content2 = content2.Replace("\\r", "\r");
                content2 = content2.Replace("\\n", "\n");
                content2 = content2.Replace("\\", "");

                return content2 == "true";
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Searches properties with the free text pesq. It rebuilds Global.imoveis from the array
        /// under "d" and returns true once every entry has been read.
        /// </summary>
        public async Task<Boolean> getImoveisListPesquisa(string pesq)
        {
            HttpClient httpClient = new HttpClient();
            httpClient.Timeout = TimeSpan.FromSeconds(30);
            httpClient.BaseAddress = new Uri(genericurl);
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getImoveisListPesquisa");
            // The search text is escaped like the other fields, so quotes or backslashes in pesq
            // cannot break the JSON body.
            request.Content = new StringContent("{\"IdEmpresa\":\"" + JsonEscape(IdEmpresa) + "\",\"hashLogin\":\"" + JsonEscape(Hash) + "\",\"pesquisa\":\"" + JsonEscape(pesq) + "\"}", Encoding.UTF8, "application/json"); 
            httpClient.DefaultRequestHeaders.Add("Accept", "application/json");

            try
            {
                HttpResponseMessage response = await httpClient.SendAsync(request);
                var content = await response.Content.ReadAsStringAsync();

                string content2;

                Dictionary<string, string> jsons = JsonConvert.DeserializeObject<Dictionary<string, string>>(content);
                jsons.TryGetValue("d", out content2);


                List<Dictionary<string, string>> jsons2 = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(content2);
                // The previous search results are discarded before parsing the entries. A failure
                // partway through leaves a partial list in Global.imoveis.
                Global.imoveis = new List<Imovel>();

                for (var i = 0; i < jsons2.Count; i++)
                {
                    Dictionary<string, string> d = jsons2[i];
                    Imovel imovel = new Imovel();
                    string aux;

                    // In this method the values are assigned directly without ToString, so a
                    // missing key leaves that Imovel property null instead of making the call
                    // fail.
                    d.TryGetValue("id", out aux);
                    string aux2;
                    d.TryGetValue("acedeFichaEdit", out aux2);
                    string aux3;
                    d.TryGetValue("ref", out aux3);
                    string aux4;
                    d.TryGetValue("urlFoto", out aux4);
                    string aux5;
                    d.TryGetValue("titulo", out aux5);
                    string aux6;
                    d.TryGetValue("objectivo", out aux6);
                    string aux7;
                    d.TryGetValue("estado", out aux7);
                    string aux8;
                    d.TryGetValue("localizacao", out aux8);
                    string aux9;
                    d.TryGetValue("estadoNegocio", out aux9);
                    string aux10;
                    d.TryGetValue("preco", out aux10);
                    d.TryGetValue("estadoNegocio", out aux9);
                    d.TryGetValue("preco", out aux10);
                    string aux11;
                    d.TryGetValue("latitude", out aux11);
                    string aux12;
                    d.TryGetValue("longitude", out aux12);

                    imovel.Id = aux;
                    imovel.AcedeFicha = aux2;
                    imovel.Ref = aux3;
                    imovel.Image = aux4;
                    imovel.Title = aux5;
                    imovel.Objectivo = aux6;
                    imovel.Estado = aux7;
                    imovel.Local = aux8;
                    imovel.EstadoNegocio = aux9;
                    imovel.Preco = aux10;
                    // The "longitude" and "latitude" values were read into aux12 and aux11
                    // respectively, so the two lines are paired on purpose even though the order
                    // looks swapped.
                    imovel.Longitude = aux12;
                    imovel.Latitude = aux11;

                    Global.imoveis.Add(imovel);
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Searches clients with the free text pesq and rebuilds Global.entidades from the reply.
        /// Unlike the other lists, each entry is read as string-to-object, so values may be
        /// numbers, nulls or nested JSON.
        /// </summary>
        public async Task<Boolean> getClientesListPesquisa(string pesq)
        {
            HttpClient httpClient = new HttpClient();
            httpClient.Timeout = TimeSpan.FromSeconds(30);
            httpClient.BaseAddress = new Uri(genericurl);
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getClientesListPesquisa");
            request.Content = new StringContent("{\"IdEmpresa\":\"" + JsonEscape(IdEmpresa) + "\",\"hashLogin\":\"" + JsonEscape(Hash) + "\",\"pesquisa\":\"" + JsonEscape(pesq) + "\"}", Encoding.UTF8, "application/json"); 
            httpClient.DefaultRequestHeaders.Add("Accept", "application/json");

            try
            {
                HttpResponseMessage response = await httpClient.SendAsync(request);
                var content = await response.Content.ReadAsStringAsync();

                string content2;

                Dictionary<string, string> jsons = JsonConvert.DeserializeObject<Dictionary<string, string>>(content);
                jsons.TryGetValue("d", out content2);


                // With object values, a JSON number such as 12 is read as a number and later
                // turned into the text "12" by ToString. A JSON null is read as a null object.
                List<Dictionary<string, object>> jsons2 = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(content2);
                // The old client list is replaced before the loop runs, so a failing entry leaves
                // the list partly filled while the method returns false.
                Global.entidades = new List<Entidade>();

                for (var i = 0; i < jsons2.Count; i++)
                {
                    Dictionary<string, object> d = jsons2[i];
                    Entidade entidade = new Entidade();
                    object aux;

                    d.TryGetValue("id", out aux);
                    object aux2;
                    d.TryGetValue("ref", out aux2);
                    object aux3;
                    d.TryGetValue("nome", out aux3);
                    object aux4;
                    d.TryGetValue("localidade", out aux4);
                    object aux5;
                    d.TryGetValue("estadoNome", out aux5);
                    object aux6;
                    d.TryGetValue("situacaoNome", out aux6);
                    object aux7;
                    d.TryGetValue("interessadoNome", out aux7);
                    object aux8;
                    d.TryGetValue("interesseNivel", out aux8);
                    object aux9;
                    d.TryGetValue("contactos", out aux9);

                    // The first six fields must be present and not null, because calling ToString
                    // on null throws and the whole search then returns false.
                    entidade.Id = aux.ToString();
                    entidade.Referencia = aux2.ToString();
                    entidade.Nome = aux3.ToString();
                    entidade.Localidade = aux4.ToString();
                    entidade.EstadoNome = aux5.ToString();
                    entidade.SituacaoNome = aux6.ToString();
                    // Only the interest fields use the null-conditional call, so a client without
                    // "interessadoNome" or "interesseNivel", or with null in them, still loads and
                    // those properties are left null.
                    entidade.InteressadoNome = aux7?.ToString();
                    entidade.InteresseNivel = aux8?.ToString();

                    Global.entidades.Add(entidade);
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Marks one commercial action as finished. As with the other set calls, true means that
        /// the "d" entry came back as "true".
        /// </summary>
        public async Task<Boolean> finalizarAccaoComercial(string idAccao)
        {
            HttpClient httpClient = new HttpClient();
            httpClient.Timeout = TimeSpan.FromSeconds(30);
            httpClient.BaseAddress = new Uri(genericurl);
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/finalizarAccaoComercial");
            request.Content = new StringContent("{\"IdEmpresa\":\"" + JsonEscape(IdEmpresa) + "\",\"hashLogin\":\"" + JsonEscape(Hash) + "\",\"idAccao\":\"" + JsonEscape(idAccao) + "\"}", Encoding.UTF8, "application/json"); 
            httpClient.DefaultRequestHeaders.Add("Accept", "application/json");

            try
            {
                HttpResponseMessage response = await httpClient.SendAsync(request);
                var content = await response.Content.ReadAsStringAsync();

                string content2;

                Dictionary<string, string> jsons = JsonConvert.DeserializeObject<Dictionary<string, string>>(content);
                // As in the other set calls, a reply without "d" reaches Replace with null and the
                // method returns false instead of throwing.
                jsons.TryGetValue("d", out content2);

                content2 = content2.Replace("\\r", "\r");
                content2 = content2.Replace("\\n", "\n");
                content2 = content2.Replace("\\", "");

                return content2 == "true";
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
