/*
 * Sends POST calls to a JSON web service about property matches, contacts, property listings and
 * entities, and turns each reply into objects kept in shared static state on Global. Every method
 * builds its own HttpClient and sends a hand-built JSON body with the company id and login hash.
 * It then unwraps the reply's "d" property, parses that text again, and reports success as a bool
 * instead of throwing. getImoveisCombinacoesShow replaces Global.combo, and getEntidadesContactos
 * then adds e-mail contacts to that same object, so it depends on Show having run first. The two
 * list methods append to Global.imoveis or Global.entidades and set Global.haMais from a trailing
 * paging element, so repeated calls with successive page values build up their results.
 */
using System;
using CyroTix;
using System.Text;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http.Headers;

namespace CyroTix
{
    public partial class WebCalls
    {

        /// <summary>
        /// Turns any value into a quoted, escaped JSON string literal, mapping null to an empty
        /// string first. The request bodies rely on this because they insert each value without
        /// adding quotes themselves. Example: 42 becomes "42" with its quotes, a"b becomes "a\"b",
        /// and null becomes "". So every field, numbers included, reaches the service as a JSON
        /// string.
        /// </summary>
        private static string JsonTexto(object valor)
        {
            return JsonConvert.ToString(valor == null ? "" : valor.ToString());
        }

        /// <summary>
        /// Loads one match (idCombina) and rebuilds Global.combo from it: property data, client and
        /// agent names, the client's search preferences and the permission flags. Returns true only
        /// when every expected key was present, and false on any network, parse or missing-key
        /// failure.
        /// </summary>
        async public Task<bool> getImoveisCombinacoesShow(string idCombina)
        {
                try
                {
                    HttpClient client = new HttpClient();
                    // A request running longer than 30 seconds is cancelled, and the resulting
                    // exception lands in the catch and yields false.
                    client.Timeout = TimeSpan.FromSeconds(30);

                    // The request path below starts with a slash, so it resolves against the root
                    // of genericurl's host and any path part of genericurl is dropped.
                    client.BaseAddress = new Uri(genericurl);
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    var request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getImoveisCombinacoesShow");
                    // The key names are literal text here, and the values pass through JsonTexto,
                    // so quotes or backslashes inside an id or the hash keep the body valid JSON.
                    request.Content = new StringContent("{\"IdEmpresa\":" + JsonTexto(IdEmpresa) + ",\"hashLogin\":" + JsonTexto(Hash) + ",\"idioma\":" + JsonTexto(Global.language) + ",\"idCombina\":" + JsonTexto(idCombina) + "}",
                                                        Encoding.UTF8,
                                                        "application/json");
                    client.DefaultRequestHeaders.Add("Accept", "application/json");
                    // SendAsync does not throw on an error status; the body is read regardless,
                    // and a body that is not the expected JSON fails the parse and returns false.
                    string result = await (await client.SendAsync(request)).Content.ReadAsStringAsync();

                    string auxiliar;
                    // The web service wraps its result in a "d" property whose value is itself a
                    // JSON text, so the payload is parsed twice. If "d" is absent, auxiliar stays
                    // null and the second parse throws, which returns false.
                    Dictionary<string, string> jsonValues = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);
                    jsonValues.TryGetValue("d", out auxiliar);

                    Dictionary<string, object> dados = JsonConvert.DeserializeObject<Dictionary<string, object>>(auxiliar);

                    // Global.combo is replaced before any field is read. A failure further down
                    // therefore leaves a new, partly filled object in place while false is
                    // returned.
                    Global.combo = new Combinacao();
                    Global.combo.angariadores = new List<Angariador>();

                    object urlFoto;
                    object idCombinacao;
                    object idImovel;
                    object idEntidade;
                    object nomeCliente;
                    object nomeAngariadorCliente;
                    object refe;
                    object titulo;
                    object objectivo;
                    object estado;
                    object estadoNegocio;
                    object preco;
                    object nomeAngariadorImovel;
                    object prefNomeTipos;
                    object prefNomeTipologias;
                    object prefNomeObjectivos;
                    object prefNomeEstados;
                    object prefNQuartosMin;
                    object prefNQuartosMax;
                    object prefPrecoMin;
                    object prefPrecoMax;
                    object prefNomePais;
                    object prefNomeDistrito;
                    object prefNomeConcelho;
                    object prefNomeFreguesias;
                    object editaCliente;
                    object editaImovel;
                    object difundirImovelEmail;
                    object difundirImovelAlterarRemetente;
                    object remetenteEmail;
                    object alterarAssinatura;

                    // TryGetValue leaves the variable null for a missing key, and the ToString
                    // calls below then throw. Every key in this list is therefore required for a
                    // true result.
                    dados.TryGetValue("urlFoto", out urlFoto);
                    dados.TryGetValue("idCombinacao", out idCombinacao);
                    dados.TryGetValue("idImovel", out idImovel);
                    dados.TryGetValue("idEntidade", out idEntidade);
                    dados.TryGetValue("nomeCliente", out nomeCliente);
                    dados.TryGetValue("nomeAngariadorCliente", out nomeAngariadorCliente);
                    dados.TryGetValue("ref", out refe);
                    dados.TryGetValue("titulo", out titulo);
                    dados.TryGetValue("objectivo", out objectivo);
                    dados.TryGetValue("estado", out estado);
                    dados.TryGetValue("estadoNegocio", out estadoNegocio);
                    dados.TryGetValue("preco", out preco);
                    dados.TryGetValue("nomeAngariadorImovel", out nomeAngariadorImovel);
                    dados.TryGetValue("prefNomeTipos", out prefNomeTipos);
                    dados.TryGetValue("prefNomeTipologias", out prefNomeTipologias);
                    dados.TryGetValue("prefNomeObjectivos", out prefNomeObjectivos);
                    dados.TryGetValue("prefNomeEstados", out prefNomeEstados);
                    dados.TryGetValue("prefNQuartosMin", out prefNQuartosMin);
                    dados.TryGetValue("prefNQuartosMax", out prefNQuartosMax);
                    dados.TryGetValue("prefPrecoMin", out prefPrecoMin);
                    dados.TryGetValue("prefPrecoMax", out prefPrecoMax);
                    dados.TryGetValue("prefNomePais", out prefNomePais);
                    dados.TryGetValue("prefNomeDistrito", out prefNomeDistrito);
                    dados.TryGetValue("prefNomeConcelho", out prefNomeConcelho);
                    dados.TryGetValue("prefNomeFreguesias", out prefNomeFreguesias);
                    dados.TryGetValue("editaCliente", out editaCliente);
                    dados.TryGetValue("editaImovel", out editaImovel);
                    dados.TryGetValue("difundirImovelEmail", out difundirImovelEmail);
                    dados.TryGetValue("difundirImovelAlterarRemetente", out difundirImovelAlterarRemetente);
                    dados.TryGetValue("remetenteEmail", out remetenteEmail);
                    dados.TryGetValue("alterarAssinatura", out alterarAssinatura);

                    Global.combo.UrlFoto = urlFoto.ToString();
                    Global.combo.Id = idCombinacao.ToString();
                    Global.combo.IdImovel = idImovel.ToString();
                    Global.combo.IdEntidade = idEntidade.ToString();
                    Global.combo.NomeCliente = nomeCliente.ToString();
                    Global.combo.NomeAngariadorCliente = nomeAngariadorCliente.ToString();
                    Global.combo.NomeAngariadorImovel = nomeAngariadorImovel.ToString();
                    // Strips the euro sign and keeps every other character, spaces included. For
                    // example, "150000€" becomes "150000".
                    Global.combo.Preco = preco.ToString().Replace("€", "");
                    Global.combo.Ref = refe.ToString();
                    Global.combo.Titulo = titulo.ToString();
                    Global.combo.Objectivo = objectivo.ToString();
                    Global.combo.Estado = estado.ToString();
                    Global.combo.EstadoNegocio = estadoNegocio.ToString();

                    // The preference values are copied as text with no number or range check, so
                    // the min and max limits arrive exactly as the service formats them.
                    Global.combo.PrefNomeTipo = prefNomeTipos.ToString();
                    Global.combo.PrefNomeTipologia = prefNomeTipologias.ToString();
                    Global.combo.PrefNomeObjectivos = prefNomeObjectivos.ToString();
                    Global.combo.PrefNomeEstados = prefNomeEstados.ToString();
                    Global.combo.PrefNQuartosMin = prefNQuartosMin.ToString();
                    Global.combo.PrefNQuartosMax = prefNQuartosMax.ToString();
                    Global.combo.PrefPrecoMin = prefPrecoMin.ToString();
                    Global.combo.PrefPrecoMax = prefPrecoMax.ToString();
                    Global.combo.PrefNomePais = prefNomePais.ToString();
                    Global.combo.PrefNomeDistrito = prefNomeDistrito.ToString();
                    Global.combo.PrefNomeConcelho = prefNomeConcelho.ToString();
                    Global.combo.PrefNomeFreguesias = prefNomeFreguesias.ToString();
                    // EditaCliente, EditaImovel and DifundirImovelEmail stay as strings, while the
                    // two flags below are turned into bools.
                    Global.combo.EditaCliente = editaCliente.ToString();
                    Global.combo.EditaImovel = editaImovel.ToString();
                    Global.combo.DifundirImovelEmail = difundirImovelEmail.ToString();
                    Global.combo.RemetenteEmail = remetenteEmail.ToString();

                    // Only a value whose text is exactly "1" counts as set, and a JSON number 1
                    // also prints as "1". The values "0" and "true", or a JSON true (which prints
                    // "True"), all give false.
                    if (difundirImovelAlterarRemetente.ToString() == "1")
                        Global.combo.EditaRemetente = true;
                    else
                        Global.combo.EditaRemetente = false;

                    if (alterarAssinatura.ToString() == "1")
                        Global.combo.AlterarAssinatura = true;
                    else
                        Global.combo.AlterarAssinatura = false;
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
        }
        

        /// <summary>
        /// Fetches the contacts of one entity (identidade), adds those of type "4" to
        /// Global.combo.Emails, then sets Global.haMais from the reply. It writes into the object
        /// built by getImoveisCombinacoesShow; if Global.combo or its Emails member is null, the
        /// exception is caught and false is returned.
        /// </summary>
        async public Task<bool> getEntidadesContactos(string identidade)
        {
                try
                {
                    HttpClient client = new HttpClient();
                    client.Timeout = TimeSpan.FromSeconds(30);

                    client.BaseAddress = new Uri(genericurl);
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    var request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getEntidadesContactosList");
                    request.Content = new StringContent("{\"IdEmpresa\":" + JsonTexto(IdEmpresa) + ",\"hashLogin\":" + JsonTexto(Hash) + ",\"idEntidade\":" + JsonTexto(identidade) + ",\"idioma\":" + JsonTexto(Global.language) + "}",
                                                        Encoding.UTF8,
                                                        "application/json");
                    client.DefaultRequestHeaders.Add("Accept", "application/json");
                    string result = await (await client.SendAsync(request)).Content.ReadAsStringAsync();

                    string auxiliar;
                    // Same double parse as in getImoveisCombinacoesShow: the outer object's "d"
                    // holds the JSON text of the contact array.
                    Dictionary<string, string> jsonValues = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);
                    jsonValues.TryGetValue("d", out auxiliar);

                    // The unwrapped text must be a JSON array of objects, and each object becomes
                    // a string-to-string dictionary.
                    List<Dictionary<string, string>> jsonValuesNew = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(auxiliar);

                    // Unlike the listing methods further down, this loop visits every element
                    // including the last, and that last element is also read below for the paging
                    // flag.
                    for(int i = 0; i<jsonValuesNew.Count;i++)
                    {
                        var kvp = jsonValuesNew[i];

                        Contacto aux;
                        // These empty-string starting values do not survive a missing key, because
                        // TryGetValue always assigns its out argument and sets it to null when the
                        // key is absent.
                        string id = "";
                        string tipo = "";
                        string contacto = "";
                        kvp.TryGetValue("id", out id);
                        kvp.TryGetValue("tipoContactoId", out tipo);
                        kvp.TryGetValue("contacto", out contacto);
                        aux = new Contacto(tipo, contacto, id);
                        // Only contacts whose type id is the text "4" are kept; contacts of any
                        // other type are read and then dropped.
                        if (aux.Tipo == "4")
                            Global.combo.Emails.Add(aux);
                    }

                    string showNextPage;
                    // The paging flag comes from the last array element. An empty array makes this
                    // index -1, which throws, so false is returned. A missing or non-"1" flag sets
                    // Global.haMais to false.
                    jsonValuesNew[jsonValuesNew.Count - 1].TryGetValue("showNextPage", out showNextPage);
                    if (showNextPage == "1")
                        Global.haMais = true;
                    else
                        Global.haMais = false;

                    return true;
                }
                catch (Exception)
                {
                    return false;
                }

            
        }


        /// <summary>
        /// Posts the match id and returns true once the reply has been read, unwrapped and cleaned
        /// without an exception; the text in "d" does not affect the result. If "d" is absent,
        /// auxiliar is null and the first Replace throws, giving false.
        /// </summary>
        async public Task<bool> getImoveisCombinacoesAddSelecao(string idcombo)
        {
                try
                {
                    HttpClient client = new HttpClient();
                    client.Timeout = TimeSpan.FromSeconds(30);

                    client.BaseAddress = new Uri(genericurl);
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    var request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getImoveisCombinacoesAddSelecao");
                    request.Content = new StringContent("{\"IdEmpresa\":" + JsonTexto(IdEmpresa) + ",\"hashLogin\":" + JsonTexto(Hash) + ",\"idCombinacao\":" + JsonTexto(idcombo) + "}",
                                                        Encoding.UTF8,
                                                        "application/json");
                    client.DefaultRequestHeaders.Add("Accept", "application/json");
                    string result = await (await client.SendAsync(request)).Content.ReadAsStringAsync();

                    string auxiliar;
                    Dictionary<string, string> jsonValues = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);
                    jsonValues.TryGetValue("d", out auxiliar);
                    // The order of these three replacements matters. The two-character escapes
                    // backslash-r and backslash-n first become a real carriage return and line
                    // feed, and only then are all remaining backslashes stripped. Done the other
                    // way round, backslash-n would turn into a plain n. Example: ok\n\"x\" becomes
                    // ok, a line break, then "x" with its quotes.
                    auxiliar = auxiliar.Replace("\\r", "\r");
                    auxiliar = auxiliar.Replace("\\n", "\n");
                    auxiliar = auxiliar.Replace("\\", "");

                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
        }

        /// <summary>
        /// Asks the service to send a property e-mail to a client contact, passing sender, copy,
        /// subject, body, language and a signature choice. Unlike the other calls here that send a
        /// language, this one takes it from the idioma argument and not from Global.language.
        /// Returns true when the cleaned reply contains the character 1.
        /// </summary>
        async public Task<bool> sendImoveisCombinacoesEmail(string idcliente, string idcontacto, string idimovel, string novoEmail, string remetente, string cc, string assunto, string texto, string idioma, string usaAssinatura)
        {

                try
                {
                    HttpClient client = new HttpClient();
                    client.Timeout = TimeSpan.FromSeconds(30);

                    client.BaseAddress = new Uri(genericurl);
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    var request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/sendImoveisCombinacoesEmail");
                    request.Content = new StringContent("{\"IdEmpresa\":" + JsonTexto(IdEmpresa) + ",\"hashLogin\":" + JsonTexto(Hash) + ",\"idCliente\":" + JsonTexto(idcliente)
                                                        + ",\"idContacto\":" + JsonTexto(idcontacto) + ",\"idImovel\":" + JsonTexto(idimovel) + ",\"novoEmail\":" + JsonTexto(novoEmail)
                                                        + ",\"remetente\":" + JsonTexto(remetente) + ",\"cc\":" + JsonTexto(cc) + ",\"assunto\":" + JsonTexto(assunto)
                                                        + ",\"texto\":" + JsonTexto(texto) + ",\"idioma\":" + JsonTexto(idioma) + ",\"usaAssinaturaAng\":" + JsonTexto(usaAssinatura) +
                                                        "}",
                                                        Encoding.UTF8,
                                                        "application/json");
                    client.DefaultRequestHeaders.Add("Accept", "application/json");
                    string result = await (await client.SendAsync(request)).Content.ReadAsStringAsync();

                    string auxiliar;
                    Dictionary<string, string> jsonValues = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);
                    jsonValues.TryGetValue("d", out auxiliar);
                    // Same unescaping as in getImoveisCombinacoesAddSelecao, with the same need to
                    // replace the escapes before stripping backslashes.
                    auxiliar = auxiliar.Replace("\\r", "\r");
                    auxiliar = auxiliar.Replace("\\n", "\n");
                    auxiliar = auxiliar.Replace("\\", "");

                // This is a substring test, not an equality test. "1" gives true and "0" gives
                // false, but any text with a 1 anywhere, such as "10", also gives true.
                if (auxiliar.Contains("1"))
                    return true;
                else
                    return false;
                }
                catch (Exception)
                {
                    return false;
                }

            
        }

        /// <summary>
        /// Runs a property search with the given filters and page number and appends each result to
        /// Global.imoveis as an Imovel. Global.haMais then tells whether the service reported
        /// another page. Every filter is sent as a JSON string, and a null one is sent as "".
        /// </summary>
        async public Task<bool> getImoveisLista2VS(string refer, string pais, string dist, string conc, string freg,
                                                    string objec, string estadoN, string tip, string nQMin, string nQMax, string estad,
                                                    string precMin, string precMax, string areaMin, string areaMax, string fot, string act, string order, string proprietario, string page)
        {

                try
                {
                    HttpClient client = new HttpClient();
                    client.Timeout = TimeSpan.FromSeconds(30);

                    client.BaseAddress = new Uri(genericurl);
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    var request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getImoveisLista2VS");
                    // Each value goes through JsonTexto, so a reference or place name containing
                    // quotes or backslashes still yields a well-formed body.
                    request.Content = new StringContent("{\"IdEmpresa\":" + JsonTexto(IdEmpresa) + ",\"hashLogin\":" + JsonTexto(Hash) + ",\"referencia\":" + JsonTexto(refer) + ",\"isoPais\":" + JsonTexto(pais)
                                                        + ",\"distrito\":" + JsonTexto(dist) + ",\"concelho\":" + JsonTexto(conc) + ",\"freguesia\":" + JsonTexto(freg)
                                                        + ",\"objectivo\":" + JsonTexto(objec) + ",\"estadoNegocio\":" + JsonTexto(estadoN) + ",\"tipo\":" + JsonTexto(tip)
                                                        + ",\"nQuartosMin\":" + JsonTexto(nQMin) + ",\"nQuartosMax\":" + JsonTexto(nQMax) + ",\"estado\":" + JsonTexto(estad)
                                                        + ",\"precoMin\":" + JsonTexto(precMin) + ",\"precoMax\":" + JsonTexto(precMax) + ",\"areaMin\":" + JsonTexto(areaMin) + ",\"areaMax\":" + JsonTexto(areaMax)
                                                        + ",\"fotos\":" + JsonTexto(fot) + ",\"activos\":" + JsonTexto(act) + ",\"ordenacao\":" + JsonTexto(order) + ",\"idioma\":" + JsonTexto(Global.language)
                                                        + ",\"proprietario\":" + JsonTexto(proprietario) + ",\"pagina\":" + JsonTexto(page) + "}",
                                                        Encoding.UTF8,
                                                        "application/json");
                    client.DefaultRequestHeaders.Add("Accept", "application/json");
                    string result = await (await client.SendAsync(request)).Content.ReadAsStringAsync();

                    string auxiliar;
                    Dictionary<string, string> jsonValues = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);
                    // If "d" is missing, auxiliar is null and the parse below throws, which
                    // returns false.
                    jsonValues.TryGetValue("d", out auxiliar);

                    // The reply is an array in which every element but the last is a property, and
                    // the last element is read only for the paging flag.
                    List<Dictionary<string, string>> jsonValuesNew = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(auxiliar);

                    // Count - 1 skips that last element. Results are appended and this method
                    // never clears Global.imoveis, so earlier results stay in the list ahead of
                    // the new ones.
                    for (int i = 0; i < jsonValuesNew.Count - 1; i++)
                    {
                        var kvp = jsonValuesNew[i];

                        var newImovel = new Imovel();

                        // Any key missing from an element leaves its variable null, and that null
                        // is stored on the Imovel as it is. Price, coordinates and the other
                        // values stay in the service's text form.
                        string id;
                        kvp.TryGetValue("id", out id);
                        string acedeFich;
                        kvp.TryGetValue("acedeFichaEdit", out acedeFich);
                        string refe;
                        kvp.TryGetValue("ref", out refe);
                        string urlFoto;
                        kvp.TryGetValue("urlFoto", out urlFoto);
                        string titulo;
                        kvp.TryGetValue("titulo", out titulo);
                        string objectivo;
                        kvp.TryGetValue("objectivo", out objectivo);
                        string estado;
                        kvp.TryGetValue("estado", out estado);
                        string local;
                        kvp.TryGetValue("localizacao", out local);
                        string estNegocio;
                        kvp.TryGetValue("estadoNegocio", out estNegocio);
                        string preco;
                        kvp.TryGetValue("preco", out preco);
                        kvp.TryGetValue("estadoNegocio", out estNegocio);
                        kvp.TryGetValue("preco", out preco);
                        string lat;
                        kvp.TryGetValue("latitude", out lat);
                        string lon;
                        kvp.TryGetValue("longitude", out lon);

                        newImovel.Id = id;
                        newImovel.AcedeFicha = acedeFich;
                        newImovel.Ref = refe;
                        newImovel.Image = urlFoto;
                        newImovel.Title = titulo;
                        newImovel.Objectivo = objectivo;
                        newImovel.Estado = estado;
                        newImovel.Local = local;
                        newImovel.EstadoNegocio = estNegocio;
                        newImovel.Preco = preco;
                        newImovel.Longitude = lon;
                        newImovel.Latitude = lat;


                        Global.imoveis.Add(newImovel);
                    }

                    string showNextPage;
                    // Same paging rule as above: only "1" sets Global.haMais, and a missing flag
                    // means false. An empty array throws on index -1 and returns false.
                    jsonValuesNew[jsonValuesNew.Count - 1].TryGetValue("showNextPage", out showNextPage);
                    if (showNextPage == "1")
                        Global.haMais = true;
                    else
                        Global.haMais = false;

                    return true;
                }
                catch (Exception)
                {
                    return false;
                }

            
        }

        /// <summary>
        /// Searches entities by reference, name, identity number, contact and type for one page.
        /// Each match is appended to Global.entidades, and Global.haMais is updated the same way as
        /// in the property search. No language is sent with this request.
        /// </summary>
        async public Task<bool> getEntidades(string refer, string nome, string bi, string cont, string contact, string tipo, string pagina)
        {

                try
                {
                    HttpClient client = new HttpClient();
                    client.Timeout = TimeSpan.FromSeconds(30);

                    client.BaseAddress = new Uri(genericurl);
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    var request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getEntidades");
                    request.Content = new StringContent("{\"IdEmpresa\":" + JsonTexto(IdEmpresa) + ",\"hashLogin\":" + JsonTexto(Hash)
                                                        + ",\"referencia\":" + JsonTexto(refer) + ",\"nomeEntidade\":" + JsonTexto(nome)
                                                        + ",\"nBI\":" + JsonTexto(bi) + ",\"contato\":" + JsonTexto(cont)
                                                        + ",\"nomeContacto\":" + JsonTexto(contact) + ",\"tipo\":" + JsonTexto(tipo)
                                                        + ",\"pagina\":" + JsonTexto(pagina) + "}",
                                                        Encoding.UTF8,
                                                        "application/json");
                    client.DefaultRequestHeaders.Add("Accept", "application/json");
                    string result = await (await client.SendAsync(request)).Content.ReadAsStringAsync();

                    string auxiliar;
                    Dictionary<string, string> jsonValues = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);
                    jsonValues.TryGetValue("d", out auxiliar);

                    // Same layout as the property list: result objects first, then the paging
                    // element last.
                    List<Dictionary<string, string>> jsonValuesNew = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(auxiliar);

                    // The loop stops before the last element, which only feeds the paging flag
                    // below. Global.entidades is only appended to here, never cleared.
                    for (int i = 0; i < jsonValuesNew.Count - 1; i++)
                    {
                        var kvp = jsonValuesNew[i];

                        var newEntidade = new Entidade();

                        string id;
                        kvp.TryGetValue("id", out id);
                        string refe;
                        kvp.TryGetValue("ref", out refe);
                        string name;
                        kvp.TryGetValue("nome", out name);
                        string tel;
                        kvp.TryGetValue("telemovel", out tel);
                        string mail;
                        kvp.TryGetValue("email", out mail);
                        string estado;
                        // The value read from estadoNegocio goes into EstadoNome; absent keys
                        // leave the fields null.
                        kvp.TryGetValue("estadoNegocio", out estado);

                        newEntidade.Id = id;
                        newEntidade.Referencia = refe;
                        newEntidade.Nome = name;
                        newEntidade.Telefone = tel;
                        newEntidade.Email = mail;
                        newEntidade.EstadoNome = estado;

                        // Entities from successive pages build up in Global.entidades in the order
                        // the service returned them.
                        Global.entidades.Add(newEntidade);
                    }

                    string showNextPage;
                    // An empty array makes this index -1; the exception is caught and false is
                    // returned with nothing added.
                    jsonValuesNew[jsonValuesNew.Count - 1].TryGetValue("showNextPage", out showNextPage);
                    if (showNextPage == "1")
                        Global.haMais = true;
                    else
                        Global.haMais = false;

                    return true;
                }
                catch (Exception)
                {
                    return false;
                }

            
        }
    }
}
