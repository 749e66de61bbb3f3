/*
 * Wraps POST calls to one JSON web service that list and load entities (clients, promoters and
 * owners), fetch an automatic reference and save a client. Each method builds its request body by
 * joining keys with values escaped by JsonString, sends it with a new HttpClient, parses the outer
 * object, and then parses the string in its "d" property a second time. The list methods replace
 * or extend Global.entidades page by page and set Global.haMais from a trailing row. The detail
 * loaders build one Entidade, pass the first row to Detalhes for the shared fields, and store the
 * result in Global.entidade. Apart from setClienteDataService, results reach callers through
 * Global fields, and the returned Boolean only signals whether the call got that far.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using XLabs.Cryptography;
namespace CyroTix
{
public partial class WebCalls
{
    /// <summary>
    /// Turns any value into a quoted, escaped JSON string literal so it can be spliced into the
    /// hand-built request bodies. A null value becomes "", and anything that is not a string goes
    /// through ToString first, so numbers are sent as strings. For example, an IdEmpresa of 42 is
    /// written as "42" with its quotes, and a quote inside a name comes out backslash-escaped.
    /// </summary>
    private static String JsonString(Object value)
    {
        return JsonConvert.ToString(value == null ? String.Empty : value.ToString());
    }
    /// <summary>
    /// The detail page also reads the locality, the postal code, the manager's phone and photo and
    /// the contact list (Id "1"/"2" dial, "4" e-mail) from Global.entidade.
    /// </summary>
    private static void Detalhes(Entidade ent, Dictionary<String, Object> r)
    {
        // Unlike the TryGetValue reads in the callers, the indexer throws KeyNotFoundException
        // when a key is absent, so every detail response must carry these five keys. A JSON null
        // value instead makes ToString throw NullReferenceException.
        ent.Localidade = r["localidade"].ToString();
        ent.CP = r["cp"].ToString();
        ent.GestorNumero = r["gerenteTelefone"].ToString();
        ent.GestorFoto = r["gerenteFoto"].ToString();
        // Json.NET returns nested arrays inside a Dictionary<String, Object> as JArray, which is
        // why this cast works. A "contactos" that is an object fails the cast, and a null one
        // fails inside Contactos.
        ent.Contactos = Contactos((JArray)r["contactos"]);
    }
    // The contact row shows Tipo and acts on Id: "1"/"2" dial, "4" e-mail.
    private static List<Contacto> Contactos(JToken contactos)
    {
        // Builds one Contacto per array element, in order, from tipo, contacto and tipoContactoId.
        // A key missing from an element gives a null string through the explicit JToken-to-string
        // cast, not an exception. An empty array gives an empty list.
        return contactos.Select(t => new Contacto((string)t["tipo"], (string)t["contacto"], (string)t["tipoContactoId"])).ToList();
    }
    /// <summary>
    /// Fetches one page of clients matching the filters into Global.entidades. It returns true on
    /// success and false on any exception, such as a timeout after 30 seconds, a body that is not
    /// JSON, a missing "d", or a row that lacks one of the keys read below.
    /// </summary>
    public async Task<Boolean> getClientesLista2VSdataService(String refer, String nome, String bi, String cont, String contact, String tipo, String pagina)
    {
        try
        {
            // A new HttpClient is made for each call. Because the request path starts with a
            // slash, it resolves against the host root of genericurl, so any path segment in
            // genericurl is not kept.
            HttpClient client = new HttpClient();
            client.Timeout = TimeSpan.FromSeconds(30);
            client.BaseAddress = new Uri(genericurl);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getClientesLista2VS");
            // Every value, including pagina and each filter, is sent as a JSON string. Empty
            // filters go out as "" rather than being left out, and Global.language is sent as
            // idioma.
            request.Content = new StringContent("{\"IdEmpresa\":" + JsonString(IdEmpresa) + ",\"hashLogin\":" + JsonString(Hash) + ",\"referencia\":" + JsonString(refer) + ",\"nome\":" + JsonString(nome) + ",\"bi\":" + JsonString(bi) + ",\"contribuinte\":" + JsonString(cont) + ",\"contacto\":" + JsonString(contact) + ",\"tipo\":" + JsonString(tipo) + ",\"idioma\":" + JsonString(Global.language) + ",\"pagina\":" + JsonString(pagina) + "}", Encoding.UTF8, "application/json");
            client.DefaultRequestHeaders.Add("Accept", "application/json");
            // The body goes to the parser whatever the status code. Anything that is not a JSON
            // object with string values throws there and ends in the catch.
            HttpResponseMessage response = await client.SendAsync(request);
            String content = await response.Content.ReadAsStringAsync();
            String box;
            Dictionary<String, String> jsonValues = JsonConvert.DeserializeObject<Dictionary<String, String>>(content);
            // If "d" is absent, box stays null and the next DeserializeObject throws, which the
            // catch turns into false.
            jsonValues.TryGetValue("d", out box);
            // The service returns its payload as a JSON string inside the "d" property, already
            // unescaped by the parse above, so it is parsed as it stands.
            List<Dictionary<String, Object>> _json = JsonConvert.DeserializeObject<List<Dictionary<String, Object>>>(box);
            // Pages "0" and "1" both start a new list, and any other page appends to the list left
            // by earlier calls. If Global.entidades is still null when page "2" arrives, Add
            // throws and the call returns false. The reset happens before any row is read, so a
            // failure partway through leaves only the rows added up to that point.
            if (pagina == "0" || pagina == "1")
                Global.entidades = new List<Entidade>();
            // The last array element is a trailer that holds showNextPage, not an entity, hence
            // Count - 1. A response of 21 elements yields 20 entities and reads the flag from
            // index 20. An empty array skips the loop and then fails on index -1, so the call
            // returns false.
            for (int i = 0; i < _json.Count - 1; i++)
            {
                Dictionary<String, Object> top = _json[i];
                Entidade ent = new Entidade();
                // TryGetValue leaves a missing key as null, so each ToString below throws for any
                // absent or JSON-null field. The whole page then fails, not just that row.
                Object id, edit, erefer, name, local, estado, situacao, interessado, nivel, contactoss;
                top.TryGetValue("id", out id);
                top.TryGetValue("acedeFichaEdit", out edit);
                top.TryGetValue("ref", out erefer);
                top.TryGetValue("nome", out name);
                top.TryGetValue("localidade", out local);
                top.TryGetValue("estadoNome", out estado);
                top.TryGetValue("situacaoNome", out situacao);
                top.TryGetValue("interessadoNome", out interessado);
                top.TryGetValue("interesseNivel", out nivel);
                top.TryGetValue("contactos", out contactoss);
                ent.Id = id.ToString();
                ent.Edit = edit.ToString();
                ent.Referencia = erefer.ToString();
                ent.Nome = name.ToString();
                ent.Localidade = local.ToString();
                ent.EstadoNome = estado.ToString();
                ent.SituacaoNome = situacao.ToString();
                ent.InteressadoNome = interessado.ToString();
                ent.InteresseNivel = nivel.ToString();
                Global.entidades.Add(ent);
            }
            Object showNextPage;
            // Only a flag whose text is "1" sets haMais, so a JSON number 1 and a string "1" both
            // count, but true, which prints as "True", does not. A missing flag throws, which
            // leaves haMais at its previous value.
            _json[_json.Count - 1].TryGetValue("showNextPage", out showNextPage);
            if (showNextPage.ToString().Equals("1"))
                Global.haMais = true;
            else
                Global.haMais = false;
            return true;
        }
        catch (Exception ex)
        {
            // Every failure becomes false and the exception is discarded. By then Global.entidades
            // may already have been replaced or extended.
            return false;
        }
    }
    /// <summary>
    /// Uses the same request, paging and trailer rules as the client list, against the promoter
    /// endpoint. Rows carry only identity, locality and codCertidaoComercial, which fills
    /// CodCertificadoComercial.
    /// </summary>
    public async Task<Boolean> getPromotoresLista2VSdataService(String refer, String nome, String bi, String cont, String contact, String tipo, String pagina)
    {
        try
        {
            HttpClient client = new HttpClient();
            client.Timeout = TimeSpan.FromSeconds(30);
            client.BaseAddress = new Uri(genericurl);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getPromotoresLista2VS");
            request.Content = new StringContent("{\"IdEmpresa\":" + JsonString(IdEmpresa) + ",\"hashLogin\":" + JsonString(Hash) + ",\"referencia\":" + JsonString(refer) + ",\"nome\":" + JsonString(nome) + ",\"bi\":" + JsonString(bi) + ",\"contribuinte\":" + JsonString(cont) + ",\"contacto\":" + JsonString(contact) + ",\"tipo\":" + JsonString(tipo) + ",\"idioma\":" + JsonString(Global.language) + ",\"pagina\":" + JsonString(pagina) + "}", Encoding.UTF8, "application/json");
            client.DefaultRequestHeaders.Add("Accept", "application/json");
            HttpResponseMessage response = await client.SendAsync(request);
            String content = await response.Content.ReadAsStringAsync();
            String box;
            Dictionary<String, String> jsonValues = JsonConvert.DeserializeObject<Dictionary<String, String>>(content);
            jsonValues.TryGetValue("d", out box);
            List<Dictionary<String, Object>> _json = JsonConvert.DeserializeObject<List<Dictionary<String, Object>>>(box);
            // Promoters share Global.entidades with clients and owners. A first page of any list
            // replaces whatever another list left there, and a later page appends promoters to it.
            if (pagina == "0" || pagina == "1")
                Global.entidades = new List<Entidade>();
            for (int i = 0; i < _json.Count - 1; i++)
            {
                Dictionary<String, Object> top = _json[i];
                Entidade ent = new Entidade();
                Object id, edit, erefer, name, local, codCertidao, contactoss;
                top.TryGetValue("id", out id);
                top.TryGetValue("acedeFichaEdit", out edit);
                top.TryGetValue("ref", out erefer);
                top.TryGetValue("nome", out name);
                top.TryGetValue("localidade", out local);
                // The key is lower camel case here, while the promoter detail reads
                // "CodCertidaoComercial". Dictionary lookups match case exactly, so each spelling
                // must match what its own endpoint sends.
                top.TryGetValue("codCertidaoComercial", out codCertidao);
                top.TryGetValue("contactos", out contactoss);
                ent.Id = id.ToString();
                ent.Edit = edit.ToString();
                ent.Referencia = erefer.ToString();
                ent.Nome = name.ToString();
                ent.Localidade = local.ToString();
                ent.CodCertificadoComercial = codCertidao.ToString();
                Global.entidades.Add(ent);
            }
            Object showNextPage;
            // The same rule applies here: only a trailer flag whose text is "1" sets
            // Global.haMais.
            _json[_json.Count - 1].TryGetValue("showNextPage", out showNextPage);
            if (showNextPage.ToString().Equals("1"))
                Global.haMais = true;
            else
                Global.haMais = false;
            return true;
        }
        catch (Exception ex)
        {
            return false;
        }
    }
    /// <summary>
    /// Owner list, with the same paging and trailer as the other lists. Each row is required to
    /// have id, acedeFichaEdit, ref, nome and localidade, since any of them missing makes the page
    /// fail.
    /// </summary>
    public async Task<Boolean> getProprietariosLista2VSdataService(String refer, String nome, String bi, String cont, String contact, String tipo, String pagina)
    {
        try
        {
            HttpClient client = new HttpClient();
            client.Timeout = TimeSpan.FromSeconds(30);
            client.BaseAddress = new Uri(genericurl);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getProprietariosLista2VS");
            request.Content = new StringContent("{\"IdEmpresa\":" + JsonString(IdEmpresa) + ",\"hashLogin\":" + JsonString(Hash) + ",\"referencia\":" + JsonString(refer) + ",\"nome\":" + JsonString(nome) + ",\"bi\":" + JsonString(bi) + ",\"contribuinte\":" + JsonString(cont) + ",\"contacto\":" + JsonString(contact) + ",\"tipo\":" + JsonString(tipo) + ",\"idioma\":" + JsonString(Global.language) + ",\"pagina\":" + JsonString(pagina) + "}", Encoding.UTF8, "application/json");
            client.DefaultRequestHeaders.Add("Accept", "application/json");
            HttpResponseMessage response = await client.SendAsync(request);
            String content = await response.Content.ReadAsStringAsync();
            String box;
            Dictionary<String, String> jsonValues = JsonConvert.DeserializeObject<Dictionary<String, String>>(content);
            jsonValues.TryGetValue("d", out box);
            List<Dictionary<String, Object>> _json = JsonConvert.DeserializeObject<List<Dictionary<String, Object>>>(box);
            if (pagina == "0" || pagina == "1")
                Global.entidades = new List<Entidade>();
            // Every row but the last becomes an owner, and the last element supplies showNextPage.
            for (int i = 0; i < _json.Count - 1; i++)
            {
                Dictionary<String, Object> top = _json[i];
                Entidade ent = new Entidade();
                Object id, edit, Reference, name, local, contactoss;
                top.TryGetValue("id", out id);
                top.TryGetValue("acedeFichaEdit", out edit);
                top.TryGetValue("ref", out Reference);
                top.TryGetValue("nome", out name);
                top.TryGetValue("localidade", out local);
                top.TryGetValue("contactos", out contactoss);
                ent.Id = id.ToString();
                ent.Edit = edit.ToString();
                ent.Referencia = Reference.ToString();
                ent.Nome = name.ToString();
                ent.Localidade = local.ToString();
                Global.entidades.Add(ent);
            }
            Object showNextPage;
            _json[_json.Count - 1].TryGetValue("showNextPage", out showNextPage);
            if (showNextPage.ToString().Equals("1"))
                Global.haMais = true;
            else
                Global.haMais = false;
            return true;
        }
        catch (Exception ex)
        {
            return false;
        }
    }
    /// <summary>
    /// Loads the single client record identified by id and stores it in Global.entidade. There is no try
    /// block, so network errors, a missing "d" property, an empty array or any absent field
    /// propagate to the caller as exceptions rather than a false result; the method only ever
    /// returns true.
    /// </summary>
    public async Task<Boolean> cNomecliService(String id, String edit)
    {
        HttpClient client = new HttpClient();
        client.Timeout = TimeSpan.FromSeconds(30);
        client.BaseAddress = new Uri(genericurl);
        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getCliente");
        // The detail body carries the entity id and the edit flag instead of filters and paging.
        // Both pass through JsonString, so they are sent as strings.
        request.Content = new StringContent("{\"IdEmpresa\":" + JsonString(IdEmpresa) + ",\"hashLogin\":" + JsonString(Hash) + ",\"idEntidade\":" + JsonString(id) + ",\"acedeFichaEdit\":" + JsonString(edit) + ",\"idioma\":" + JsonString(Global.language) + "}", Encoding.UTF8, "application/json");
        client.DefaultRequestHeaders.Add("Accept", "application/json");
        HttpResponseMessage response = await client.SendAsync(request);
        String content = await response.Content.ReadAsStringAsync();
        String _json;
        Dictionary<String, String> jsonValues = JsonConvert.DeserializeObject<Dictionary<String, String>>(content);
        jsonValues.TryGetValue("d", out _json);
        // The payload is an array and only its first element is read, so box[0] on an empty array
        // throws ArgumentOutOfRangeException.
        List<Dictionary<String, Object>> box = JsonConvert.DeserializeObject<List<Dictionary<String, Object>>>(_json);
        Entidade ent = new Entidade();
        // All twenty keys read below must be present and non-null, because each is passed to
        // ToString with no check.
        Object tipoCLi, refer, nome, nomefiscal, morada, dist, conc, email, tel, tlm, fax, nib, contribuinte, pais, gerente, estado, situacao, interessadoem, nivelint, obs;
        box[0].TryGetValue("tipo", out tipoCLi);
        box[0].TryGetValue("referencia", out refer);
        box[0].TryGetValue("nome", out nome);
        box[0].TryGetValue("nomeFiscal", out nomefiscal);
        box[0].TryGetValue("morada", out morada);
        box[0].TryGetValue("distritoNome", out dist);
        box[0].TryGetValue("concelhoNome", out conc);
        box[0].TryGetValue("email", out email);
        box[0].TryGetValue("tlmv", out tlm);
        box[0].TryGetValue("telefone", out tel);
        box[0].TryGetValue("fax", out fax);
        box[0].TryGetValue("nib", out nib);
        box[0].TryGetValue("contribuinte", out contribuinte);
        box[0].TryGetValue("paisNome", out pais);
        box[0].TryGetValue("gerenteNome", out gerente);
        box[0].TryGetValue("estadoNome", out estado);
        box[0].TryGetValue("situacaoNome", out situacao);
        box[0].TryGetValue("interessadoNome", out interessadoem);
        box[0].TryGetValue("interesseNivel", out nivelint);
        box[0].TryGetValue("observacoes", out obs);
        // Several keys map to differently named properties: distritoNome to Distrito, concelhoNome
        // to Concelho, tlmv to Telemovel, fax to Telefax, paisNome to Pais and gerenteNome to
        // Gestor.
        ent.TipoCliente = tipoCLi.ToString();
        ent.Referencia = refer.ToString();
        ent.Nome = nome.ToString();
        ent.NomeFiscal = nomefiscal.ToString();
        ent.Morada = morada.ToString();
        ent.Distrito = dist.ToString();
        ent.Concelho = conc.ToString();
        ent.Email = email.ToString();
        ent.Telemovel = tlm.ToString();
        ent.Telefone = tel.ToString();
        ent.Telefax = fax.ToString();
        ent.Nib = nib.ToString();
        ent.Contribuinte = contribuinte.ToString();
        ent.Pais = pais.ToString();
        ent.Gestor = gerente.ToString();
        ent.EstadoNome = estado.ToString();
        ent.SituacaoNome = situacao.ToString();
        ent.InteressadoNome = interessadoem.ToString();
        ent.InteresseNivel = nivelint.ToString();
        ent.Observacoes = obs.ToString();
        // Detalhes adds locality, postal code, manager phone and photo, and contacts. It reads
        // them with the throwing indexer, so those keys are required as well.
        Detalhes(ent, box[0]);
        // Global.entidade is replaced only after every field has been read, so a failure leaves
        // the previously loaded entity in place.
        Global.entidade = ent;
        return true;
    }
    /// <summary>
    /// Loads one promoter record into Global.entidade. Like the client detail, failures propagate as
    /// exceptions and the result is true whenever it returns.
    /// </summary>
    public async Task<Boolean> cNomecliPromService(String id, String edit)
    {
        HttpClient client = new HttpClient();
        client.Timeout = TimeSpan.FromSeconds(30);
        client.BaseAddress = new Uri(genericurl);
        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getPromotor");
        // Same body as the client detail, sent to the promoter endpoint.
        request.Content = new StringContent("{\"IdEmpresa\":" + JsonString(IdEmpresa) + ",\"hashLogin\":" + JsonString(Hash) + ",\"idEntidade\":" + JsonString(id) + ",\"acedeFichaEdit\":" + JsonString(edit) + ",\"idioma\":" + JsonString(Global.language) + "}", Encoding.UTF8, "application/json");
        client.DefaultRequestHeaders.Add("Accept", "application/json");
        HttpResponseMessage response = await client.SendAsync(request);
        String content = await response.Content.ReadAsStringAsync();
        String _json;
        Dictionary<String, String> jsonValues = JsonConvert.DeserializeObject<Dictionary<String, String>>(content);
        jsonValues.TryGetValue("d", out _json);
        List<Dictionary<String, Object>> box = JsonConvert.DeserializeObject<List<Dictionary<String, Object>>>(_json);
        Entidade ent = new Entidade();
        Object tipoCLi, refer, nome, nomefiscal, morada, dist, conc, email, tel, tlm, fax, nib, contribuinte, pais, gerente, certidao, datapartida;
        // These two keys start with a capital letter, unlike the rest, and the lookup is
        // case-sensitive. The promoter detail reads no status, situation, interest or observation
        // keys, so those Entidade properties are not set by this method.
        box[0].TryGetValue("CodCertidaoComercial", out certidao);
        box[0].TryGetValue("DataPartida", out datapartida);
        box[0].TryGetValue("tipo", out tipoCLi);
        box[0].TryGetValue("referencia", out refer);
        box[0].TryGetValue("nome", out nome);
        box[0].TryGetValue("nomeFiscal", out nomefiscal);
        box[0].TryGetValue("morada", out morada);
        box[0].TryGetValue("distritoNome", out dist);
        box[0].TryGetValue("concelhoNome", out conc);
        box[0].TryGetValue("email", out email);
        box[0].TryGetValue("tlmv", out tlm);
        box[0].TryGetValue("telefone", out tel);
        box[0].TryGetValue("fax", out fax);
        box[0].TryGetValue("nib", out nib);
        box[0].TryGetValue("contribuinte", out contribuinte);
        box[0].TryGetValue("paisNome", out pais);
        box[0].TryGetValue("gerenteNome", out gerente);
        ent.CodCertificadoComercial = certidao.ToString();
        // If DataPartida arrives as an ISO 8601 date string, Json.NET's default date handling
        // turns it into a DateTime. ToString then formats it in the current culture, not as the
        // text the server sent.
        ent.DataPartida = datapartida.ToString();
        ent.TipoCliente = tipoCLi.ToString();
        ent.Referencia = refer.ToString();
        ent.Nome = nome.ToString();
        ent.NomeFiscal = nomefiscal.ToString();
        ent.Morada = morada.ToString();
        ent.Distrito = dist.ToString();
        ent.Concelho = conc.ToString();
        ent.Email = email.ToString();
        ent.Telemovel = tlm.ToString();
        ent.Telefone = tel.ToString();
        ent.Telefax = fax.ToString();
        ent.Nib = nib.ToString();
        ent.Contribuinte = contribuinte.ToString();
        ent.Pais = pais.ToString();
        ent.Gestor = gerente.ToString();
        // Detalhes is called after the promoter fields are set, with the same five required keys.
        Detalhes(ent, box[0]);
        // The promoter is published only after every read has succeeded.
        Global.entidade = ent;
        return true;
    }
    /// <summary>
    /// Loads one owner record into Global.entidade. The owner-specific keys TipoProprietario and
    /// OrigemPreenchimento must be present in the response, or reading them throws. Failures
    /// propagate as exceptions.
    /// </summary>
    public async Task<Boolean> cNomecliProprDataService(String id, String edit)
    {
        HttpClient client = new HttpClient();
        client.Timeout = TimeSpan.FromSeconds(30);
        client.BaseAddress = new Uri(genericurl);
        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        // The owner's own endpoint, with the same body that the client and promoter details send.
        HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getProprietario");
        // The body holds the same five fields the client and promoter details send, all as
        // strings.
        request.Content = new StringContent("{\"IdEmpresa\":" + JsonString(IdEmpresa) + ",\"hashLogin\":" + JsonString(Hash) + ",\"idEntidade\":" + JsonString(id) + ",\"acedeFichaEdit\":" + JsonString(edit) + ",\"idioma\":" + JsonString(Global.language) + "}", Encoding.UTF8, "application/json");
        client.DefaultRequestHeaders.Add("Accept", "application/json");
        HttpResponseMessage response = await client.SendAsync(request);
        String content = await response.Content.ReadAsStringAsync();
        String _json;
        Dictionary<String, String> jsonValues = JsonConvert.DeserializeObject<Dictionary<String, String>>(content);
        jsonValues.TryGetValue("d", out _json);
        // As with the other details, only the first array element is used, and an empty array
        // throws.
        List<Dictionary<String, Object>> box = JsonConvert.DeserializeObject<List<Dictionary<String, Object>>>(_json);
        Entidade ent = new Entidade();
        Object tipoCLi, refer, nome, nomefiscal, morada, dist, conc, email, tel, tlm, fax, nib, contribuinte, pais, gerente, tipoProp, estadoPreenc, obs;
        // TipoProprietario fills TipoPropriedade and OrigemPreenchimento fills the property of the
        // same name. Both keys start with a capital letter and must match that case exactly.
        box[0].TryGetValue("TipoProprietario", out tipoProp);
        box[0].TryGetValue("OrigemPreenchimento", out estadoPreenc);
        box[0].TryGetValue("OrigemPreenchimento", out estadoPreenc);
        box[0].TryGetValue("tipo", out tipoCLi);
        box[0].TryGetValue("referencia", out refer);
        box[0].TryGetValue("nome", out nome);
        box[0].TryGetValue("nomeFiscal", out nomefiscal);
        box[0].TryGetValue("morada", out morada);
        box[0].TryGetValue("distritoNome", out dist);
        box[0].TryGetValue("concelhoNome", out conc);
        box[0].TryGetValue("email", out email);
        box[0].TryGetValue("tlmv", out tlm);
        box[0].TryGetValue("telefone", out tel);
        box[0].TryGetValue("fax", out fax);
        box[0].TryGetValue("nib", out nib);
        box[0].TryGetValue("contribuinte", out contribuinte);
        box[0].TryGetValue("paisNome", out pais);
        box[0].TryGetValue("gerenteNome", out gerente);
        // Each assignment throws NullReferenceException if its key was missing, so the
        // owner-specific keys are checked before the shared ones.
        ent.OrigemPreenchimento = estadoPreenc.ToString();
        ent.TipoPropriedade = tipoProp.ToString();
        ent.TipoCliente = tipoCLi.ToString();
        ent.Referencia = refer.ToString();
        ent.Nome = nome.ToString();
        ent.NomeFiscal = nomefiscal.ToString();
        ent.Morada = morada.ToString();
        ent.Distrito = dist.ToString();
        ent.Concelho = conc.ToString();
        ent.Email = email.ToString();
        ent.Telemovel = tlm.ToString();
        ent.Telefone = tel.ToString();
        ent.Telefax = fax.ToString();
        ent.Nib = nib.ToString();
        ent.Contribuinte = contribuinte.ToString();
        ent.Pais = pais.ToString();
        ent.Gestor = gerente.ToString();
        // The shared locality, postal code, manager and contact fields come from Detalhes, with
        // the same required keys.
        Detalhes(ent, box[0]);
        // The owner is stored only after every field has been read.
        Global.entidade = ent;
        return true;
    }
    /// <summary>
    /// Asks for the next automatic reference for the given client type and stores the reference and
    /// the "auto" flag in Global.refAuto and Global.autoAuth. The payload here is a single object,
    /// not an array.
    /// </summary>
    public async Task<Boolean> getEntidadeRefAutomaticaDataService(String id)
    {
        try
        {
            HttpClient client = new HttpClient();
            client.Timeout = TimeSpan.FromSeconds(30);
            client.BaseAddress = new Uri(genericurl);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getEntidadeRefAutomatica");
            // Only the company, the login hash and the client type are sent; this request has no
            // language or paging field.
            request.Content = new StringContent("{\"IdEmpresa\":" + JsonString(IdEmpresa) + ",\"hashLogin\":" + JsonString(Hash) + ",\"tipoCliente\":" + JsonString(id) + "}", Encoding.UTF8, "application/json");
            client.DefaultRequestHeaders.Add("Accept", "application/json");
            HttpResponseMessage response = await client.SendAsync(request);
            String content = await response.Content.ReadAsStringAsync();
            String box;
            Dictionary<String, String> jsonValues = JsonConvert.DeserializeObject<Dictionary<String, String>>(content);
            jsonValues.TryGetValue("d", out box);
            // The payload is parsed as a single object, so an array here throws and the call
            // returns false.
            Dictionary<String, Object> _json = JsonConvert.DeserializeObject<Dictionary<String, Object>>(box);
            Object refer, auto;
            _json.TryGetValue("ref", out refer);
            _json.TryGetValue("auto", out auto);
            // Both values are stored as text, so a JSON boolean auto becomes "True" or "False". A
            // missing ref leaves both Global fields unchanged. A missing auto still updates
            // refAuto before the next line throws.
            Global.refAuto = refer.ToString();
            Global.autoAuth = auto.ToString();
            return true;
        }
        catch (Exception ex)
        {
            return false;
        }
    }
    /// <summary>
    /// Sends a new or edited client with every field as a JSON string. It returns true only when
    /// the reply text contains "true", and false on any other reply or exception.
    /// </summary>
    public async Task<Boolean> setClienteDataService(String autoRef, String referencia, String nome, String email, String telefone, String telemovel, String isoPais, String idDistrito, String idConcelho, String idFreguesia, String idEstado, String idInteressadoEm, String idSituacao, String idInteresseNivel, String obs, String proximaAccaoData, String proximaAccaoResumo)
    {
        try
        {
            HttpClient client = new HttpClient();
            client.Timeout = TimeSpan.FromSeconds(30);
            client.BaseAddress = new Uri(genericurl);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/setCliente");
            // The body has nineteen keys in the same order as the parameters. Dates and ids are
            // sent exactly as the caller formatted them, with no conversion here.
            request.Content = new StringContent("{\"IdEmpresa\":" + JsonString(IdEmpresa) + ",\"hashLogin\":" + JsonString(Hash) + ",\"autoRef\":" + JsonString(autoRef) + ",\"referencia\":" + JsonString(referencia) + ",\"nome\":" + JsonString(nome) + ",\"email\":" + JsonString(email) + ",\"telefone\":" + JsonString(telefone) + ",\"telemovel\":" + JsonString(telemovel) + ",\"isoPais\":" + JsonString(isoPais) + ",\"idDistrito\":" + JsonString(idDistrito) + ",\"idConcelho\":" + JsonString(idConcelho) + ",\"idFreguesia\":" + JsonString(idFreguesia) + ",\"idEstado\":" + JsonString(idEstado) + ",\"idInteressadoEm\":" + JsonString(idInteressadoEm) + ",\"idSituacao\":" + JsonString(idSituacao) + ",\"idInteresseNivel\":" + JsonString(idInteresseNivel) + ",\"obs\":" + JsonString(obs) + ",\"proximaAccaoData\":" + JsonString(proximaAccaoData) + ",\"proximaAccaoResumo\":" + JsonString(proximaAccaoResumo) + "}", Encoding.UTF8, "application/json");
            client.DefaultRequestHeaders.Add("Accept", "application/json");
            HttpResponseMessage response = await client.SendAsync(request);
            String content = await response.Content.ReadAsStringAsync();
            String box;
            Dictionary<String, String> jsonValues = JsonConvert.DeserializeObject<Dictionary<String, String>>(content);
            jsonValues.TryGetValue("d", out box);
            // The outer parse has already unescaped "d" once. These steps turn any remaining
            // literal \r and \n sequences into control characters and then remove every backslash
            // left, so the text {\"ok\":true} becomes {"ok":true}. The order matters: removing
            // backslashes first would leave stray r and n letters. A null "d" throws at the first
            // Replace, so the call returns false.
            box = box.Replace("\\r", "\r");
            box = box.Replace("\\n", "\n");
            box = box.Replace("\\", "");
            // This is a plain, case-sensitive substring test. Any occurrence of "true" anywhere,
            // even inside a message, gives true, while "True" does not.
            if (box.Contains("true"))
                return true;
            else
                return false;
        }
        catch (Exception ex)
        {
            // A timeout, a body that is not JSON, or a missing "d" all end here as false, with no
            // detail kept.
            return false;
        }
    }
}
}
