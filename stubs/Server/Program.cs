// Stand-in for the company's mobile API server: answers the app's WebCalls (POST /jalviroM.asmx/<op> and the GET pages) from the in-memory Store.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using static CyroTix.Server.Store;

namespace CyroTix.Server;

/// <summary>
/// Holds one request for a handler: P is the body's top-level fields as text, U the user row found
/// by the session check, Base the scheme and host used to make stored paths absolute. The indexer
/// gives "" for a missing key, so handlers compare fields with "" and never meet null.
/// </summary>
public class Q
{
    /// <summary>
    /// Keys use the default ordinal comparer, so field names must match their casing exactly,
    /// unlike op names.
    /// </summary>
    public Dictionary<string, string> P = new();
    /// <summary>
    /// Stays an empty object for the two ops that skip the session check, so Ang is then whatever S
    /// reads from an empty row.
    /// </summary>
    public JsonObject U = new();
    public string Base = "";
    public string this[string k] => P.TryGetValue(k, out var v) ? v : "";
    public string Lang => this["idioma"];
    public string Ang => S(U, "idAngariador");
    /// <summary>
    /// Only "1" or "true" in any casing counts as yes. For example "TRUE" gives true, while "yes"
    /// or a missing field gives false.
    /// </summary>
    public bool Sim(string k) => this[k] == "1" || this[k].Equals("true", StringComparison.OrdinalIgnoreCase);
}

/// <summary>
/// Serves the app's API from one in-memory Store. A POST route dispatches by op name to the
/// handlers that Ops builds, and a few GET routes serve the session check, a property sheet, the
/// objectives list and stored photos. Every route that reads or changes the store holds its lock,
/// so requests touch the data one at a time.
/// </summary>
public static class ServerApp
{
    public static readonly JsonSerializerOptions Json = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    /// <summary>
    /// Default page size for Pagina.
    /// </summary>
    const int Tamanho = 5;

    public static void Main(string[] args) => Create(args).Run();

    /// <summary>
    /// dataPath points the Store at another data file, otherwise data.json beside the binaries is
    /// used. The app is returned unstarted, so Main runs it and any other caller can start it its
    /// own way.
    /// </summary>
    public static WebApplication Create(string[] args, string? dataPath = null)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        // Only warnings and above are logged, except the hosting lifetime messages such as the
        // listening address.
        builder.Logging.SetMinimumLevel(LogLevel.Warning).AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
        var st = new Store(dataPath ?? Path.Combine(AppContext.BaseDirectory, "data.json"));
        builder.Services.AddSingleton(st);
        var app = builder.Build();
        // The op table is built once and shared by every request, and its handlers capture st.
        var ops = Ops(st);
        // These two ops run without a session because they are the ones that create a session or
        // do without one.
        var livres = new[] { "Login2VS", "recuperacaoPassword" };

        app.MapPost("/jalviroM.asmx/{op}", async (string op, HttpContext ctx) =>
        {
            // Base is taken from the incoming request, so URLs made by Abs point back at whatever
            // host and port the caller used.
            var q = new Q { Base = $"{ctx.Request.Scheme}://{ctx.Request.Host}" };
            var body = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
            // A body that is not valid JSON is refused.
            try
            {
                // Only a top-level object fills P. Each value becomes its text form: a string
                // without quotes, a number such as 5 as "5", a nested object or array as JSON
                // text, and null as "". Any other valid JSON, such as an array, leaves P empty. An
                // empty body does not parse and gets a 400.
                if (JsonNode.Parse(body) is JsonObject o)
                    foreach (var kv in o) q.P[kv.Key] = kv.Value?.ToString() ?? "";
            }
            catch (JsonException)
            {
                return Results.BadRequest();
            }
            // The body is parsed before the op is looked up, so bad JSON gives 400 even for an
            // unknown op. Names match in any casing because the table uses OrdinalIgnoreCase.
            if (!ops.TryGetValue(op, out var h)) return Results.NotFound();
            object r;
            // One lock covers the failure hook, the session lookup and the handler, so no other
            // request can change the store between the check and the work.
            lock (st)
            {
                // A request that the store's Falha picks fails once.
                if (st.Falha?.Invoke(op, q) == true) { st.Falha = null; return Results.StatusCode(503); }
                // Falha is cleared before the 503 is sent, so the retry, even of the same op, goes
                // through. Every op outside livres then needs IdEmpresa and hashLogin to match a
                // session, and the matched user row becomes q.U.
                if (!livres.Contains(op))
                {
                    if (st.Sessao(q["IdEmpresa"], q["hashLogin"]) is not JsonObject u)
                        // No "d": the app's unwrap fails and the call returns false.
                        return Results.Text("{\"d\":null}", "application/json; charset=utf-8", null, 401);
                    q.U = u;
                }
                // Handlers answer with a string, sent as is (so "true" or "null" reach the app as
                // those texts), or with a JsonNode that is serialized below.
                r = h(q);
            }
            var d = r as string ?? ((JsonNode)r).ToJsonString(Json);
            // The text is wrapped as {"d":"<text>"}, the ASMX JSON answer shape. A list therefore
            // arrives as a JSON string inside d and must be parsed a second time by the receiver.
            return Results.Text(JsonSerializer.Serialize(new JsonObject { ["d"] = d }, Json), "application/json; charset=utf-8");
        });

        // Session check: "OK" when the credentials are valid, else a refusal text, both with a 200 as an .aspx page answers (the app then logs out).
        app.MapGet("/MobileLoginGet.aspx", (string? Entidade, string? Email, string? PassWord) =>
        {
            // Missing query values become "", so the store is never asked with null.
            lock (st) return Results.Text(st.User(Entidade ?? "", Email ?? "", PassWord ?? "") != null ? "OK" : "ERRO");
        });
        // Property sheet by GET. User carries the credentials, and a failed login or a lookup that
        // gives null both answer 204 with no body.
        app.MapGet("/MobileImovelGetDetalhe", (HttpContext ctx, string? User, string? idimovel) =>
        {
            lock (st)
            {
                var u = Credenciais(st, User);
                var i = st.Find("imoveis", idimovel ?? "");
                if (u == null || i == null) return Results.NoContent();
                // The Q is built by hand because this route has no body. U drives the edit flag
                // inside Detalhe. Lang stays "", which does not matter because Detalhe names
                // everything in PT.
                var q = new Q { U = u, Base = $"{ctx.Request.Scheme}://{ctx.Request.Host}" };
                return Results.Text(Detalhe(st, q, i).ToJsonString(Json), "application/json; charset=utf-8");
            }
        });
        app.MapGet("/MobileDomainsGetObjectivos", (string? User) =>
        {
            lock (st)
            {
                if (Credenciais(st, User) == null) return Results.NoContent();
                // Nome is filled with the PT name and repeated in NomePT, beside the names in the
                // other three languages.
                var a = Arr(st.R("objectivos").Select(o => new JsonObject
                { ["MyId"] = S(o, "id"), ["Nome"] = Nome(o, "PT"), ["NomePT"] = Nome(o, "PT"), ["NomeEN"] = Nome(o, "EN"), ["NomeES"] = Nome(o, "ES"), ["NomeFR"] = Nome(o, "FR") }));
                return Results.Text(a.ToJsonString(Json), "application/json; charset=utf-8");
            }
        });
        // Photos sent by the app (setEditImagem).
        app.MapGet("/img/{nome}", (string nome) => { lock (st) return st.Ficheiros.TryGetValue(nome, out var b) ? Results.File(b, "image/jpeg") : Results.NotFound(); });
        // Routes are only mapped here. The returned app has not started listening.
        return app;
    }

    // GET pages carry User=empresa&user&md5.
    static JsonObject? Credenciais(Store st, string? user)
    {
        // Anything but exactly three parts gives null without asking the store. For example
        // "7&u1&abc" asks st.User("7", "u1", "abc"), while "7&u1" fails at once.
        var p = (user ?? "").Split('&');
        return p.Length == 3 ? st.User(p[0], p[1], p[2]) : null;
    }

    static string Abs(Q q, string url) => url.StartsWith("/") ? q.Base + url : url;
    /// <summary>
    /// Takes the first image whose tipo is "foto", made absolute. The filters and lists below treat
    /// a result of "" as no photo.
    /// </summary>
    static string Foto(Q q, JsonObject i) => Abs(q, S(i["imagens"]?.AsArray().OfType<JsonObject>().FirstOrDefault(m => S(m, "tipo") == "foto"), "url"));
    /// <summary>
    /// A property is editable only by an agent in its angariadores list. The flag is the text "1"
    /// or "0", like the other flags in the answers.
    /// </summary>
    static string Edita(Q q, JsonObject? i) => L(i, "angariadores").Contains(q.Ang) ? "1" : "0";
    /// <summary>
    /// An entity is editable only by its gestor, and a null entity gives "0".
    /// </summary>
    static string EditaEnt(Q q, JsonObject? e) => e != null && S(e, "gestor") == q.Ang ? "1" : "0";
    /// <summary>
    /// The parish and municipality names are joined by ", ", and empty names are skipped. Both
    /// found gives "Parish, Municipality", one alone gives just that one, and neither gives "".
    /// </summary>
    static string Local(Store st, JsonObject i) =>
        string.Join(", ", new[] { st.Nome("freguesias", S(i, "idFreguesia"), "", "idFreguesia"), st.Nome("concelhos", S(i, "idConcelho"), "", "idConcelho") }.Where(s => s != ""));
    static string RefOuTitulo(JsonObject? i) => S(i, "ref") != "" ? S(i, "ref") : S(i, "titulo");

    static JsonArray Arr(IEnumerable<JsonObject> rows) => new(rows.Select(r => (JsonNode)r).ToArray());

    // Puts the id in the row's id list when tem, takes it out otherwise.
    static void Marca(JsonObject r, string lista, string id, bool tem)
    {
        // Every copy of the id is removed first, so marking twice leaves one entry and unmarking
        // an absent id leaves the list as it was, though the array is rebuilt.
        var l = L(r, lista).Where(x => x != id).ToList();
        if (tem) l.Add(id);
        r[lista] = new JsonArray(l.Select(x => (JsonNode)x).ToArray());
    }

    // Paged list: one page of records, then the {"showNextPage":"0|1"} marker.
    static JsonArray Pagina(IEnumerable<JsonObject> rows, string pagina, int tamanho = Tamanho)
    {
        // Pages start at 1, and a missing, non-numeric, zero or negative page becomes 1. With 12
        // rows and size 5, page 2 gives rows 6-10 and showNextPage "1", and page 3 gives rows
        // 11-12 and "0".
        var p = Math.Max(1, int.TryParse(pagina, out var n) ? n : 1);
        // The rows are listed once, so the slice and the count for the next-page flag come from
        // the same enumeration.
        var todos = rows.ToList();
        var a = Arr(todos.Skip((p - 1) * tamanho).Take(tamanho));
        a.Add(new JsonObject { ["showNextPage"] = todos.Count > p * tamanho ? "1" : "0" });
        return a;
    }

    /// <summary>
    /// Every requested key is written whether or not the row holds it, so each output row has the
    /// same keys.
    /// </summary>
    static JsonObject Copia(JsonObject? r, params string[] chaves)
    {
        var o = new JsonObject();
        foreach (var k in chaves) o[k] = S(r, k);
        return o;
    }
    // The row's keys with its name in every language (nome, nome_pt, nome_en, nome_es, nome_fr).
    static JsonObject Linha(JsonObject r, params string[] chaves)
    {
        var o = Copia(r, chaves);
        o["nome"] = Nome(r, "PT");
        // The loop gives the keys nome_pt, nome_en, nome_es and nome_fr.
        foreach (var l in new[] { "PT", "EN", "ES", "FR" }) o["nome_" + l.ToLowerInvariant()] = Nome(r, l);
        return o;
    }
    /// <summary>
    /// Used for the plain lookup tables: each row's id with its names.
    /// </summary>
    static JsonArray Lookup(Store st, string tabela) => Arr(st.R(tabela).Select(r => Linha(r, "id")));

    /// <summary>
    /// One row of a property list. Objective, state and business-state names follow the request's
    /// idioma, while place names use the language-free lookup in Local.
    /// </summary>
    static JsonObject ImovelLinha(Store st, Q q, JsonObject i) => new()
    {
        ["id"] = S(i, "id"), ["acedeFichaEdit"] = Edita(q, i), ["ref"] = S(i, "ref"), ["urlFoto"] = Foto(q, i), ["titulo"] = S(i, "titulo"),
        ["objectivo"] = st.Nome("objectivos", S(i, "idObjectivo"), q.Lang), ["estado"] = st.Nome("estados", S(i, "idEstado"), q.Lang),
        ["localizacao"] = Local(st, i), ["estadoNegocio"] = st.Nome("estadosNegocio", S(i, "idEstadoNegocio"), q.Lang),
        ["preco"] = Preco(S(i, "preco")), ["latitude"] = S(i, "latitude"), ["longitude"] = S(i, "longitude")
    };

    /// <summary>
    /// "1" sorts by price ascending, "2" by price descending, "4" by date oldest first, and any
    /// other value, "" included, by date newest first. Dates compare as text, which matches date
    /// order for the yyyy-MM-dd form this server writes.
    /// </summary>
    static IEnumerable<JsonObject> Ordena(IEnumerable<JsonObject> l, string ordem) => ordem switch
    {
        "1" => l.OrderBy(i => Num(S(i, "preco"))),
        "2" => l.OrderByDescending(i => Num(S(i, "preco"))),
        "4" => l.OrderBy(i => S(i, "data")),
        _ => l.OrderByDescending(i => S(i, "data"))
    };

    /// <summary>
    /// An empty filter matches every value.
    /// </summary>
    static bool Igual(string filtro, string valor) => filtro == "" || filtro == valor;
    /// <summary>
    /// Each empty bound is left open. For example min "2" with max "" keeps every value whose Num
    /// is 2 or more.
    /// </summary>
    static bool Entre(string min, string max, string valor) =>
        (min == "" || Num(valor) >= Num(min)) && (max == "" || Num(valor) <= Num(max));

    // Contacts of an entity by kind: 1 phone, 2 mobile, 3 fax, 4 e-mail, 5 other.
    static string Grupo(Store st, JsonObject c) => S(st.Find("tiposContacto", S(c, "tipoContacto")), "grupo");
    /// <summary>
    /// Gives the first of the entity's contacts whose type is in grupo. Callers test the result
    /// against "" to fall back, as the phone fields do from mobile to landline.
    /// </summary>
    static string Contacto(Store st, JsonObject? e, string grupo) =>
        S(e?["contactos"]?.AsArray().OfType<JsonObject>().FirstOrDefault(c => Grupo(st, c) == grupo), "contacto");
    /// <summary>
    /// Blank values are skipped, so the empty optional fields of a form add no contact. The stored
    /// value is trimmed and gets a fresh id.
    /// </summary>
    static void AddContacto(Store st, JsonObject e, string tipo, string valor)
    {
        if (valor.Trim() == "") return;
        // An entity without a contactos array gets one here, before the first add.
        if (e["contactos"] is not JsonArray a) e["contactos"] = a = new JsonArray();
        a.Add(new JsonObject { ["id"] = st.NextId(), ["tipoContacto"] = tipo, ["contacto"] = valor.Trim() });
    }

    /// <summary>
    /// One row of an entity list. The status names follow the request's language, and the edit flag
    /// follows gestor.
    /// </summary>
    static JsonObject EntLinha(Store st, Q q, JsonObject e) => new()
    {
        ["id"] = S(e, "id"), ["acedeFichaEdit"] = EditaEnt(q, e), ["ref"] = S(e, "ref"), ["nome"] = S(e, "nome"), ["localidade"] = S(e, "localidade"),
        ["estadoNome"] = st.Nome("clienteEstados", S(e, "idEstado"), q.Lang), ["situacaoNome"] = st.Nome("situacoes", S(e, "idSituacao"), q.Lang),
        ["interessadoNome"] = st.Nome("interesses", S(e, "idInteressadoEm"), q.Lang), ["interesseNivel"] = st.Nome("niveis", S(e, "idInteresseNivel"), q.Lang),
        ["codCertidaoComercial"] = S(e, "codCertidaoComercial")
    };

    /// <summary>
    /// Entities of one stored tipo, sorted by name. The reference is matched as a Norm-ed
    /// substring. Name, id card and tax number go through Tem. Contacts are checked only when the
    /// contacto filter is not blank, and then any one of them may match.
    /// </summary>
    static IEnumerable<JsonObject> Entidades(Store st, Q q, string tipo) => st.R("entidades").Where(e => S(e, "tipo") == tipo
        && (q["referencia"] == "" || Norm(S(e, "ref")).Contains(Norm(q["referencia"]))) && Tem(S(e, "nome"), q["nome"])
        && Tem(S(e, "bi"), q["bi"]) && Tem(S(e, "contribuinte"), q["contribuinte"])
        && (q["contacto"].Trim() == "" || (e["contactos"] as JsonArray ?? new()).Any(c => Tem(S(c, "contacto"), q["contacto"]))))
        .OrderBy(e => S(e, "nome"));

    // Entity types: the app's lists use 0 client, 1 owner, 2 promoter; creation pages send 1, 2, 3.
    static string TipoDe(string tipoCliente) => tipoCliente switch { "1" => "0", "2" => "1", "3" => "2", _ => "" };
    /// <summary>
    /// Reference prefixes by stored type. NovaEntidade indexes this directly, so it is only called
    /// with "0", "1" or "2".
    /// </summary>
    static readonly Dictionary<string, string> Prefixo = new() { ["0"] = "CLI-", ["1"] = "PRO-", ["2"] = "PRM-" };

    /// <summary>
    /// Creates an entity of the stored tipo and answers "false" for a blank name or a taken
    /// reference, otherwise "true". With autoRef "1" or no referencia, NovaRef builds one from the
    /// type's prefix; otherwise the trimmed referencia is used. The caller becomes gestor, so
    /// EditaEnt lets them edit the new record.
    /// </summary>
    static string NovaEntidade(Store st, Q q, string tipo)
    {
        if (q["nome"].Trim() == "") return "false";
        var refe = q["autoRef"] == "1" || q["referencia"].Trim() == "" ? st.NovaRef("entidades", Prefixo[tipo]) : q["referencia"].Trim();
        // The reference must be unique across every entity type, not just the new one's.
        if (st.R("entidades").Any(e => S(e, "ref") == refe)) return "false";
        // localidade starts as the municipality's name and nomeFiscal as the name, while address,
        // tax and id-card fields start empty.
        var e = new JsonObject
        {
            ["id"] = st.NextId(), ["tipo"] = tipo, ["ref"] = refe, ["nome"] = q["nome"].Trim(), ["nomeFiscal"] = q["nome"].Trim(), ["tipoPessoa"] = "Particular",
            ["morada"] = "", ["cp4"] = "", ["cp3"] = "", ["localidade"] = st.Nome("concelhos", q["idConcelho"], "", "idConcelho"),
            ["isoPais"] = q["isoPais"], ["idDistrito"] = q["idDistrito"], ["idConcelho"] = q["idConcelho"], ["idFreguesia"] = q["idFreguesia"],
            ["nib"] = "", ["contribuinte"] = "", ["bi"] = "", ["gestor"] = q.Ang, ["obs"] = q["obs"],
            ["idEstado"] = q["idEstado"], ["idSituacao"] = q["idSituacao"], ["idInteressadoEm"] = q["idInteressadoEm"], ["idInteresseNivel"] = q["idInteresseNivel"],
            ["contactos"] = new JsonArray()
        };
        // Phone, mobile and e-mail are stored as contact types 1, 2 and 10, and the blank ones are
        // skipped.
        AddContacto(st, e, "1", q["telefone"]);
        AddContacto(st, e, "2", q["telemovel"]);
        AddContacto(st, e, "10", q["email"]);
        // The entity is stored before the agenda entry below, which links to it by id.
        st.T("entidades").Add(e);
        // A client's next action goes to the agent's agenda.
        if (q["proximaAccaoResumo"].Trim() != "" && Data(q["proximaAccaoData"]) is DateTime dia)
            st.T("agenda").Add(new JsonObject
            {
                ["id"] = st.NextId(), ["idAngariador"] = q.Ang, ["idTipoAccao"] = "3", ["data"] = dia.ToString("yyyy-MM-dd"), ["horaIni"] = "09:00", ["horaFim"] = "09:30",
                ["assunto"] = q["proximaAccaoResumo"], ["texto"] = "", ["idEstado"] = "1", ["idEntidade"] = S(e, "id"), ["idImovel"] = ""
            });
        return "true";
    }

    /// <summary>
    /// Full property sheet, also used by the GET detail route. Every name is in PT whatever the
    /// request language. The owner's e-mail and phone come from contact groups 4, then 2 falling
    /// back to 1. Images and agents are made absolute through Abs, and agents missing from the
    /// table are dropped by OfType.
    /// </summary>
    static JsonObject Detalhe(Store st, Q q, JsonObject i)
    {
        // Gives null when the property has no owner, so the owner fields then hold what S gives
        // for a null row.
        var p = st.Find("entidades", S(i, "idProprietario"));
        return new JsonObject
        {
            ["Id"] = S(i, "id"), ["Ref"] = S(i, "ref"), ["Title"] = S(i, "titulo"), ["Nome"] = S(i, "titulo"), ["AcedeFicha"] = Edita(q, i),
            ["Tipo"] = st.Nome("tipos", S(i, "idTipo"), "PT"), ["Tipologia"] = st.Nome("tipologias", S(i, "idTipologia"), "PT"),
            ["Estado"] = st.Nome("estados", S(i, "idEstado"), "PT"), ["Objectivo"] = st.Nome("objectivos", S(i, "idObjectivo"), "PT"),
            ["EstadoNegocio"] = st.Nome("estadosNegocio", S(i, "idEstadoNegocio"), "PT"), ["Preco"] = Preco(S(i, "preco")),
            ["Local"] = Local(st, i), ["Localidade"] = S(i, "localidade"), ["Pais"] = st.Nome("paises", S(i, "isoPais"), "PT", "iso"),
            ["Distrito"] = st.Nome("distritos", S(i, "idDistrito"), "", "idDistrito"), ["Concelho"] = st.Nome("concelhos", S(i, "idConcelho"), "", "idConcelho"),
            ["Freguesia"] = st.Nome("freguesias", S(i, "idFreguesia"), "", "idFreguesia"), ["Zona"] = st.Nome("zonas", S(i, "idZona"), "", "idZona"),
            ["CP"] = S(i, "cp4") == "" ? "" : S(i, "cp4") + "-" + S(i, "cp3"), ["CP1"] = S(i, "cp4"), ["CP2"] = S(i, "cp3"), ["Morada"] = S(i, "morada"),
            ["Empreendimento"] = st.Nome("empreendimentos", S(i, "idEmpreendimento"), "PT"),
            ["AreaUtil"] = S(i, "areaUtil"), ["AreaBruta"] = S(i, "areaBruta"), ["AreaPrivada"] = S(i, "areaBrutaPrivativa"), ["AreaTerreno"] = S(i, "areaTerreno"),
            ["Descricao"] = S(i, "txtPublicidade"), ["Obs"] = "", ["ClasseEnergia"] = S(i, "classeEnergia"), ["ConstrucaoAno"] = S(i, "anoConstrucao"),
            ["CondominioTipo"] = S(i, "condominioTipo"), ["CondominioPreco"] = S(i, "condominioPreco"),
            ["UrlVR"] = Abs(q, S(i, "urlVR")), ["UrlShare"] = q.Base + "/imovel/" + S(i, "id"), ["Latitude"] = S(i, "latitude"), ["Longitude"] = S(i, "longitude"),
            ["ProspeccaoEstado"] = S(i, "estadoProspeccao"),
            ["DadosPropId"] = S(p, "id"), ["DadosProp"] = S(p, "nome"), ["PropEmail"] = Contacto(st, p, "4"),
            ["PropTelef"] = Contacto(st, p, "2") is var t && t != "" ? t : Contacto(st, p, "1"), ["PropFoto"] = "",
            ["imagens"] = Arr((i["imagens"] as JsonArray ?? new()).OfType<JsonObject>().Select(m => new JsonObject
            { ["Url"] = Abs(q, S(m, "url")), ["UrlIco"] = Abs(q, S(m, "urlIco")), ["Type"] = S(m, "tipo"), ["Nome"] = S(m, "tipo"), ["Id"] = S(m, "id") })),
            ["angariadores"] = Arr(L(i, "angariadores").Select(a => st.Find("angariadores", a)).OfType<JsonObject>().Select(a => new JsonObject
            { ["Id"] = S(a, "id"), ["Nome"] = S(a, "nome"), ["Email"] = S(a, "email"), ["Telef"] = S(a, "telef"), ["Foto"] = Abs(q, S(a, "foto")), ["Agencia"] = S(a, "agencia") })),
            ["divisoes"] = new JsonArray((i["divisoes"] as JsonArray ?? new()).OfType<JsonObject>().Select(d => (JsonNode)st.Nome("divisoes", S(d, "idDivisao"), "PT")).ToArray())
        };
    }

    /// <summary>
    /// Builds the op table. Each entry takes a Q and answers with a string or a JsonNode, as the
    /// POST route expects. The local functions here capture st and are shared by several ops, and
    /// local functions such as Combos can be called from handlers declared above them. All handlers
    /// run under the lock the route holds, so they read and change tables in place.
    /// </summary>
    static Dictionary<string, Func<Q, object>> Ops(Store st)
    {
        var ops = new Dictionary<string, Func<Q, object>>(StringComparer.OrdinalIgnoreCase);
        // Agent name by id, used for every "who" field in the answers.
        string Ang(string id) => S(st.Find("angariadores", id), "nome");

        // ---- session (WebCalls.LoginDashboard) ----
        ops["Login2VS"] = q =>
        {
            // An unknown company and wrong credentials both answer login "0" and nothing else.
            var u = st.Find("empresas", q["IdEmpresa"]) == null ? null : st.User(q["IdEmpresa"], q["Utilizador"], q["Password"]);
            if (u == null) return new JsonObject { ["login"] = "0" };
            var a = st.Find("angariadores", S(u, "idAngariador"));
            // hash holds what Hash gives for the user row, and later calls are checked through
            // st.Sessao against hashLogin. nImoveis counts acquired properties that list the
            // user's agent.
            var r = new JsonObject
            {
                ["login"] = "1", ["hash"] = Hash(u), ["nome"] = S(a, "nome"), ["nomeAgencia"] = S(a, "agencia"),
                ["urlFoto"] = Abs(q, S(a, "foto")), ["versaoJALVIRO"] = S(st.Find("empresas", q["IdEmpresa"]), "versaoJALVIRO"),
                ["nImoveis"] = st.R("imoveis").Count(i => S(i, "angariado") == "1" && L(i, "angariadores").Contains(S(u, "idAngariador"))).ToString()
            };
            // Each permission flag is "1" only when the user row holds exactly "1", and any other
            // or missing value gives "0".
            foreach (var k in new[] { "adicionarCliente", "adicionarProprietario", "adicionarPromotor", "adicionarProspeccao", "adicionarImoveis", "LeadsReatribuir",
                "showMenuImoveis", "showMenuClientes", "showMenuProprietarios", "showMenuPromotores", "showMenuProspeccao", "showMenuAgenda", "showMenuPedidos",
                "showMenuLeads", "showMenuCombinacoes", "DashboardGraficosVendas", "DashboardGraficosTotalizadores" })
                r[k] = S(u, k) == "1" ? "1" : "0";
            return r;
        };
        ops["recuperacaoPassword"] = q =>
        {
            // The e-mail may equal either the login name or the agent's e-mail, in any casing,
            // within the given company.
            var u = st.R("utilizadores").FirstOrDefault(u => S(u, "empresa") == q["IdEmpresa"]
                && (q["email"].Equals(S(u, "utilizador"), StringComparison.OrdinalIgnoreCase) || q["email"].Equals(S(st.Find("angariadores", S(u, "idAngariador")), "email"), StringComparison.OrdinalIgnoreCase)));
            if (u == null) return "false";
            // A match only queues an envios record addressed to the agent's e-mail and answers
            // "true". No password is changed.
            st.T("envios").Add(new JsonObject { ["id"] = st.NextId(), ["tipo"] = "recuperacaoPassword", ["para"] = S(st.Find("angariadores", S(u, "idAngariador")), "email") });
            return "true";
        };
        // Dashboard counts scoped to the caller's agent, each sent as text. Prospects count while
        // estadoProspeccao is not "3", and today's tasks are agenda entries dated today in state
        // "1". Leads, requests and matches reuse the filters of their list ops, so the counts
        // agree with those lists.
        ops["getDashboardContadores"] = q =>
        {
            var meus = st.R("imoveis").Where(i => L(i, "angariadores").Contains(q.Ang)).ToList();
            return new JsonObject
            {
                ["nImoveisActivos"] = meus.Count(i => S(i, "angariado") == "1" && S(i, "activo") == "1").ToString(),
                ["nImoveisProspeccao"] = meus.Count(i => S(i, "angariado") == "0" && S(i, "estadoProspeccao") != "3").ToString(),
                ["nClientes"] = st.R("entidades").Count(e => S(e, "tipo") == "0" && S(e, "gestor") == q.Ang).ToString(),
                ["nProprietarios"] = st.R("entidades").Count(e => S(e, "tipo") == "1" && S(e, "gestor") == q.Ang).ToString(),
                ["nLeads"] = Leads(q).Count(l => S(l, "lido") != "1").ToString(),
                ["nMensagensPorLer"] = st.R("mensagens").Count(m => S(m, "idDestinatario") == q.Ang && S(m, "lido") != "1").ToString(),
                ["nPedidosInfo"] = Pedidos(q).Count(p => S(p, "lido") != "1").ToString(),
                ["nTarefasHj"] = st.R("agenda").Count(a => S(a, "idAngariador") == q.Ang && S(a, "data") == DateTime.Today.ToString("yyyy-MM-dd") && S(a, "idEstado") == "1").ToString(),
                ["nCombinacoes"] = Combos(q).Count().ToString()
            };
        };

        // ---- matches (WebCalls.LoginDashboard, WebCalls.Combinacoes) ----
        IEnumerable<JsonObject> Combos(Q q) => st.R("combinacoes").Where(c =>
            S(st.Find("entidades", S(c, "idEntidade")), "gestor") == q.Ang || Edita(q, st.Find("imoveis", S(c, "idImovel"))) == "1")
            .OrderByDescending(c => S(c, "data"));
        // A match is the caller's when they manage its client or may edit its property, newest
        // first, then paged. A match whose property is gone still lists, with urlFoto "" and a
        // date of "" when it does not parse.
        ops["getImoveisCombinacoesLista"] = q => Pagina(Combos(q).Select(c =>
        {
            var i = st.Find("imoveis", S(c, "idImovel"));
            return new JsonObject
            {
                ["idCombinacao"] = S(c, "id"), ["idImovel"] = S(i, "id"), ["nomeCliente"] = S(st.Find("entidades", S(c, "idEntidade")), "nome"), ["ref"] = RefOuTitulo(i),
                ["urlFoto"] = i == null ? "" : Foto(q, i), ["titulo"] = S(i, "titulo"), ["preco"] = Preco(S(i, "preco")), ["data"] = Data(S(c, "data"))?.ToString("dd/MM/yyyy") ?? ""
            };
        }), q["pagina"]);
        // Answers the text "null" unless the match, its property and its client all exist. The
        // client's pref fields hold comma-separated ids, and Nomes turns them into names in the
        // request language, so tipos "3,5" becomes two names joined by ", ". Sender options come
        // from the user row.
        ops["getImoveisCombinacoesShow"] = q =>
        {
            var c = st.Find("combinacoes", q["idCombina"]);
            var i = st.Find("imoveis", S(c, "idImovel"));
            var e = st.Find("entidades", S(c, "idEntidade"));
            if (c == null || i == null || e == null) return "null";
            var pf = e["pref"] as JsonObject;
            string Nomes(string tabela, string ids, string chave = "id") =>
                string.Join(", ", (S(pf, ids)).Split(',', StringSplitOptions.RemoveEmptyEntries).Select(x => st.Nome(tabela, x, q.Lang, chave)));
            return new JsonObject
            {
                ["urlFoto"] = Foto(q, i), ["idCombinacao"] = S(c, "id"), ["idImovel"] = S(i, "id"), ["idEntidade"] = S(e, "id"), ["nomeCliente"] = S(e, "nome"),
                ["nomeAngariadorCliente"] = Ang(S(e, "gestor")), ["ref"] = RefOuTitulo(i), ["titulo"] = S(i, "titulo"),
                ["objectivo"] = st.Nome("objectivos", S(i, "idObjectivo"), q.Lang), ["estado"] = st.Nome("estados", S(i, "idEstado"), q.Lang),
                ["estadoNegocio"] = st.Nome("estadosNegocio", S(i, "idEstadoNegocio"), q.Lang), ["preco"] = Preco(S(i, "preco")),
                ["nomeAngariadorImovel"] = string.Join(", ", L(i, "angariadores").Select(Ang)),
                ["prefNomeTipos"] = Nomes("tipos", "tipos"), ["prefNomeTipologias"] = Nomes("tipologias", "tipologias"), ["prefNomeObjectivos"] = Nomes("objectivos", "objectivos"),
                ["prefNomeEstados"] = Nomes("estados", "estados"), ["prefNQuartosMin"] = S(pf, "quartosMin"), ["prefNQuartosMax"] = S(pf, "quartosMax"),
                ["prefPrecoMin"] = S(pf, "precoMin"), ["prefPrecoMax"] = S(pf, "precoMax"), ["prefNomePais"] = Nomes("paises", "iso", "iso"),
                ["prefNomeDistrito"] = Nomes("distritos", "distrito", "idDistrito"), ["prefNomeConcelho"] = Nomes("concelhos", "concelho", "idConcelho"),
                ["prefNomeFreguesias"] = Nomes("freguesias", "freguesias", "idFreguesia"),
                ["editaCliente"] = EditaEnt(q, e), ["editaImovel"] = Edita(q, i), ["difundirImovelEmail"] = S(q.U, "difundirImovelEmail"),
                ["difundirImovelAlterarRemetente"] = S(q.U, "difundirImovelAlterarRemetente"), ["remetenteEmail"] = S(st.Find("angariadores", q.Ang), "email"),
                ["alterarAssinatura"] = S(q.U, "alterarAssinatura")
            };
        };
        // One entity's contacts as a single unpaged list, ending with showNextPage "0" so it reads
        // like a Pagina result. An unknown entity gives only that marker.
        ops["getEntidadesContactosList"] = q =>
        {
            var a = Arr((st.Find("entidades", q["idEntidade"])?["contactos"] as JsonArray ?? new()).OfType<JsonObject>()
                .Select(c => new JsonObject { ["id"] = S(c, "id"), ["tipoContactoId"] = Grupo(st, c), ["tipo"] = st.Nome("tiposContacto", S(c, "tipoContacto"), q.Lang), ["contacto"] = S(c, "contacto") }));
            a.Add(new JsonObject { ["showNextPage"] = "0" });
            return a;
        };
        // Sets selecionado to "1" on a known match, and "false" means an unknown id.
        ops["getImoveisCombinacoesAddSelecao"] = q =>
        {
            if (st.Find("combinacoes", q["idCombinacao"]) is not JsonObject c) return "false";
            c["selecionado"] = "1";
            return "true";
        };
        // The recipient is novoEmail when given, else the client's contact whose id is idContacto.
        // "0" means an unknown property or no address; "1" means a record was added to envios,
        // which is all this op does.
        ops["sendImoveisCombinacoesEmail"] = q =>
        {
            var e = st.Find("entidades", q["idCliente"]);
            var para = q["novoEmail"].Trim() != "" ? q["novoEmail"].Trim()
                : S((e?["contactos"] as JsonArray)?.OfType<JsonObject>().FirstOrDefault(c => S(c, "id") == q["idContacto"]), "contacto");
            if (st.Find("imoveis", q["idImovel"]) == null || para == "") return "0";
            st.T("envios").Add(new JsonObject
            {
                ["id"] = st.NextId(), ["tipo"] = "imovel", ["idImovel"] = q["idImovel"], ["idEntidade"] = q["idCliente"], ["para"] = para, ["remetente"] = q["remetente"],
                ["cc"] = q["cc"], ["assunto"] = q["assunto"], ["texto"] = q["texto"], ["idioma"] = q["idioma"], ["assinatura"] = q["usaAssinaturaAng"]
            });
            return "1";
        };

        // ---- portfolio properties (WebCalls.Combinacoes, WebCalls.AccoesComerciais) ----
        ops["getImoveisLista2VS"] = q => Pagina(Ordena(st.R("imoveis").Where(i => S(i, "angariado") == "1"
            && (q["referencia"] == "" || Norm(S(i, "ref")).Contains(Norm(q["referencia"])))
            && Igual(q["isoPais"], S(i, "isoPais")) && Igual(q["distrito"], S(i, "idDistrito")) && Igual(q["concelho"], S(i, "idConcelho"))
            && Igual(q["freguesia"], S(i, "idFreguesia")) && Igual(q["objectivo"], S(i, "idObjectivo")) && Igual(q["estadoNegocio"], S(i, "idEstadoNegocio"))
            && Igual(q["tipo"], S(i, "idTipo")) && Igual(q["estado"], S(i, "idEstado")) && Igual(q["proprietario"], S(i, "idProprietario"))
            && Entre(q["nQuartosMin"], q["nQuartosMax"], S(i, "quartos")) && Entre(q["precoMin"], q["precoMax"], S(i, "preco"))
            && Entre(q["areaMin"], q["areaMax"], S(i, "areaUtil")) && (q["fotos"] != "1" || Foto(q, i) != "") && (q["activos"] != "1" || S(i, "activo") == "1")),
            q["ordenacao"]).Select(i => ImovelLinha(st, q, i)), q["pagina"]);
        // Quick search over all properties, prospects included, at most 20 and not paged. A blank
        // pesquisa lists the first 20. A ref hit counts only when the ref is not empty, so a
        // prospect without a ref is found by title or place.
        ops["getImoveisListPesquisa"] = q => Arr(st.R("imoveis").Where(i => q["pesquisa"].Trim() == ""
                || Tem(S(i, "ref"), q["pesquisa"]) && S(i, "ref") != "" || Tem(S(i, "titulo"), q["pesquisa"]) || Tem(Local(st, i) + " " + S(i, "localidade"), q["pesquisa"]))
            .Take(20).Select(i => ImovelLinha(st, q, i)));

        // ---- clients, owners, promoters (WebCalls.Entidades, WebCalls.EntidadesNovasAgenda, WebCalls.AccoesComerciais) ----
        ops["getClientesLista2VS"] = q => Pagina(Entidades(st, q, "0").Select(e => EntLinha(st, q, e)), q["pagina"]);
        // The owner list shares Entidades and EntLinha with clients, only the tipo differs.
        ops["getProprietariosLista2VS"] = q => Pagina(Entidades(st, q, "1").Select(e => EntLinha(st, q, e)), q["pagina"]);
        ops["getPromotoresLista2VS"] = q => Pagina(Entidades(st, q, "2").Select(e => EntLinha(st, q, e)), q["pagina"]);
        // Shared entity sheet, answered as a one-element array, or the text "[]" for an unknown
        // id. The manager's name, phone and photo come from the agent in gestor, and each contact
        // field takes the first contact of its group.
        Func<Q, object> ficha = q =>
        {
            if (st.Find("entidades", q["idEntidade"]) is not JsonObject e) return "[]";
            return new JsonArray(new JsonObject
            {
                ["tipo"] = S(e, "tipoPessoa"), ["referencia"] = S(e, "ref"), ["nome"] = S(e, "nome"), ["nomeFiscal"] = S(e, "nomeFiscal"),
                ["morada"] = S(e, "morada"), ["cp"] = S(e, "cp4") == "" ? "" : S(e, "cp4") + "-" + S(e, "cp3"), ["localidade"] = S(e, "localidade"),
                ["distritoNome"] = st.Nome("distritos", S(e, "idDistrito"), "", "idDistrito"), ["concelhoNome"] = st.Nome("concelhos", S(e, "idConcelho"), "", "idConcelho"),
                ["email"] = Contacto(st, e, "4"), ["tlmv"] = Contacto(st, e, "2"), ["telefone"] = Contacto(st, e, "1"), ["fax"] = Contacto(st, e, "3"),
                ["nib"] = S(e, "nib"), ["contribuinte"] = S(e, "contribuinte"), ["paisNome"] = st.Nome("paises", S(e, "isoPais"), q.Lang, "iso"),
                ["gerenteNome"] = Ang(S(e, "gestor")), ["estadoNome"] = st.Nome("clienteEstados", S(e, "idEstado"), q.Lang),
                ["situacaoNome"] = st.Nome("situacoes", S(e, "idSituacao"), q.Lang), ["interessadoNome"] = st.Nome("interesses", S(e, "idInteressadoEm"), q.Lang),
                ["interesseNivel"] = st.Nome("niveis", S(e, "idInteresseNivel"), q.Lang), ["observacoes"] = S(e, "obs"),
                ["CodCertidaoComercial"] = S(e, "codCertidaoComercial"), ["DataPartida"] = Data(S(e, "dataPartida"))?.ToString("dd/MM/yyyy") ?? "",
                ["TipoProprietario"] = S(e, "tipoProprietario"), ["OrigemPreenchimento"] = S(e, "origemPreenchimento"),
                ["gerenteTelefone"] = S(st.Find("angariadores", S(e, "gestor")), "telef"), ["gerenteFoto"] = Abs(q, S(st.Find("angariadores", S(e, "gestor")), "foto")),
                ["contactos"] = Arr((e["contactos"] as JsonArray ?? new()).OfType<JsonObject>().Select(c => new JsonObject
                { ["tipoContactoId"] = Grupo(st, c), ["tipo"] = st.Nome("tiposContacto", S(c, "tipoContacto"), q.Lang), ["contacto"] = S(c, "contacto") }))
            });
        };
        // getCliente answers for an entity of any type, while the two ops below check the type
        // first.
        ops["getCliente"] = ficha;
        // A promoter's and an owner's record each come only from their own op.
        ops["getPromotor"] = q => S(st.Find("entidades", q["idEntidade"]), "tipo") == "2" ? ficha(q) : "[]";
        ops["getProprietario"] = q => S(st.Find("entidades", q["idEntidade"]), "tipo") == "1" ? ficha(q) : "[]";
        // Proposes the next reference for the page's type 1..3, with auto copied from the
        // company's refAutomatica flag. An unknown tipoCliente answers "null".
        ops["getEntidadeRefAutomatica"] = q => Prefixo.TryGetValue(TipoDe(q["tipoCliente"]), out var p)
            ? new JsonObject { ["ref"] = st.NovaRef("entidades", p), ["auto"] = S(st.Find("empresas", q["IdEmpresa"]), "refAutomatica") } : "null";
        // The set ops pass the stored type, so each creates only its own kind of entity.
        ops["setCliente"] = q => NovaEntidade(st, q, "0");
        ops["setProprietario"] = q => NovaEntidade(st, q, "1");
        ops["setPromotor"] = q => NovaEntidade(st, q, "2");
        // Looks for a likely duplicate of the given type, or of any type when tipoCliente is
        // unknown. It matches on the same Norm-ed name when a name is given, or on any stored
        // contact equal to the given phone, mobile or e-mail once Norm-ed and stripped of spaces.
        // It answers the first match's id, or "0".
        ops["getEntidadeExiste"] = q =>
        {
            var tipo = TipoDe(q["tipoCliente"]);
            string Limpo(string s) => Norm(s).Replace(" ", "");
            // Blank inputs are dropped, so an empty field cannot match an entity's empty contact.
            var valores = new[] { q["telefone"], q["telemovel"], q["email"] }.Select(Limpo).Where(v => v != "").ToList();
            var e = st.R("entidades").FirstOrDefault(e => (tipo == "" || S(e, "tipo") == tipo) && (q["nome"].Trim() != "" && Norm(S(e, "nome")) == Norm(q["nome"])
                || (e["contactos"] as JsonArray ?? new()).Any(c => valores.Contains(Limpo(S(c, "contacto"))))));
            return new JsonObject { ["id"] = e == null ? "0" : S(e, "id") };
        };
        // Searches entities of every type by name, or by ref when pesquisa is not blank, sorted by
        // name, at most 20.
        ops["getClientesListPesquisa"] = q => Arr(st.R("entidades").Where(e => Tem(S(e, "nome"), q["pesquisa"]) || q["pesquisa"].Trim() != "" && Tem(S(e, "ref"), q["pesquisa"]))
            .OrderBy(e => S(e, "nome")).Take(20).Select(e => EntLinha(st, q, e)));

        // ---- agenda (WebCalls.EntidadesNovasAgenda) ----
        JsonObject Ligacoes(Q q, JsonObject r, JsonObject o)
        {
            // Adds to o the entity and property that record r links to, with their edit flags. A
            // missing link leaves those fields as S gives them for a null row.
            var e = st.Find("entidades", S(r, "idEntidade"));
            var i = st.Find("imoveis", S(r, "idImovel"));
            o["nomeEntidade"] = S(e, "nome"); o["idEntidade"] = S(e, "id"); o["tipoEntidade"] = S(e, "tipo"); o["editEntidade"] = EditaEnt(q, e);
            o["refImovel"] = RefOuTitulo(i); o["idImovel"] = S(i, "id"); o["editImovel"] = Edita(q, i);
            return o;
        }
        // Lists the caller's entries between dIni and dFim inclusive, where a missing or
        // unparseable bound leaves that side open. When a bound is set, an entry whose date does
        // not parse is dropped, since a null compare is false. Entries sort by date, then by start
        // time as text.
        ops["getAgendaLista2Vs"] = q =>
        {
            var ini = Data(q["dIni"]); var fim = Data(q["dFim"]);
            return Arr(st.R("agenda").Where(a => S(a, "idAngariador") == q.Ang && (ini == null || Data(S(a, "data")) >= ini) && (fim == null || Data(S(a, "data")) <= fim))
                .OrderBy(a => S(a, "data")).ThenBy(a => S(a, "horaIni")).Select(a => Ligacoes(q, a, new JsonObject
                {
                    ["id"] = S(a, "id"), ["data"] = S(a, "data"), ["horaInicio"] = S(a, "horaIni"), ["horaFinal"] = S(a, "horaFim"), ["assunto"] = S(a, "assunto"),
                    ["nomeEstado"] = st.Nome("estadosAgenda", S(a, "idEstado"), q.Lang), ["descricao"] = S(a, "texto"),
                    ["tipoAccao"] = st.Nome("tiposAccao", S(a, "idTipoAccao"), q.Lang), ["nomeDestinatario"] = Ang(S(a, "idAngariador"))
                })));
        };
        // Normalizes a time to hh:mm, so text sorting orders times correctly: "9:05" becomes
        // "09:05". Text that does not parse is stored as it came.
        string Hora(string h) => TimeSpan.TryParse(h, System.Globalization.CultureInfo.InvariantCulture, out var t) ? t.ToString(@"hh\:mm") : h;
        ops["setAgenda"] = q =>
        {
            // An appointment needs a date and an action type.
            if (Data(q["data"]) is not DateTime dia || st.Find("tiposAccao", q["idTipoAccao"]) == null) return "false";
            st.T("agenda").Add(new JsonObject
            {
                ["id"] = st.NextId(), ["idAngariador"] = q["idAngariador"] != "" ? q["idAngariador"] : q.Ang, ["idTipoAccao"] = q["idTipoAccao"],
                ["data"] = dia.ToString("yyyy-MM-dd"), ["horaIni"] = Hora(q["horaIni"]), ["horaFim"] = Hora(q["horaFim"]), ["assunto"] = q["assunto"], ["texto"] = q["texto"],
                ["idEstado"] = "1", ["idEntidade"] = q["idEntidade"], ["idImovel"] = q["idImovel"]
            });
            return "true";
        };
        ops["finalizarAgenda"] = q =>
        {
            if (st.Find("agenda", q["idAgenda"]) is not JsonObject a) return "false";
            // "2" is also the state setAccaoComercial gives to an agenda entry whose action is
            // already finished.
            a["idEstado"] = "2";
            return "true";
        };

        // ---- requests, leads, messages (WebCalls.PedidosLeadsMensagens, WebCalls.AccoesComerciais, WebCalls.Localizacoes) ----
        IEnumerable<JsonObject> Pedidos(Q q) => st.R("pedidos").Where(p => Edita(q, st.Find("imoveis", S(p, "idImovel"))) == "1")
            .OrderByDescending(p => S(p, "data") + S(p, "hora"));
        // A user with LeadsReatribuir sees every lead, and others see their own and the unassigned
        // ones.
        IEnumerable<JsonObject> Leads(Q q) => st.R("leads").Where(l => S(q.U, "LeadsReatribuir") == "1" || S(l, "idAngariador") == q.Ang || S(l, "idAngariador") == "")
            .OrderByDescending(l => S(l, "data") + S(l, "hora"));
        // Fills the property part of a request or lead row. When the property is unknown, the ref
        // falls back to the development's name. lido is sent as the text "true" or "false".
        JsonObject ImovelPedido(Q q, JsonObject r, JsonObject o)
        {
            var i = st.Find("imoveis", S(r, "idImovel"));
            o["refImovel"] = i != null ? RefOuTitulo(i) : st.Nome("empreendimentos", S(r, "idEmpreendimento"), q.Lang);
            o["imovelFoto"] = i == null ? "" : Foto(q, i); o["imovelTitulo"] = S(i, "titulo"); o["imovelLocalizacao"] = i == null ? "" : Local(st, i);
            o["precoImovel"] = Preco(S(i, "preco")); o["data"] = DataPt(r); o["lido"] = S(r, "lido") == "1" ? "true" : "false";
            return o;
        }
        ops["getPedidosInformacaoLista2Vs"] = q => Pagina(Pedidos(q).Select(p => ImovelPedido(q, p, new JsonObject
        {
            ["id"] = S(p, "id"), ["tipo"] = S(p, "tipo"), ["nomeCliente"] = S(p, "nome"), ["mensagem"] = S(p, "mensagem"),
            ["nomeEmail"] = S(p, "email"), ["nomeTelefone"] = S(p, "telefone"), ["origem"] = S(p, "origem")
        })), q["pagina"]);
        ops["getLeadsLista2Vs"] = q => Pagina(Leads(q).Select(l => ImovelPedido(q, l, new JsonObject
        {
            ["id"] = S(l, "id"), ["tipo"] = st.Nome("origens", S(l, "idOrigem"), q.Lang), ["nomeCliente"] = S(l, "nome"), ["mensagem"] = S(l, "obs"),
            ["nomeEmail"] = S(l, "email"), ["nomeTelefone"] = S(l, "telefone"), ["nomeAngariador"] = Ang(S(l, "idAngariador")), ["idAngariador"] = S(l, "idAngariador")
        })), q["pagina"]);
        // The lead links to idEntidade, else to idEntidadeExiste. With neither found, a name is
        // required. A known entity supplies the name, e-mail and phone (mobile first), otherwise
        // the form's values are used.
        ops["setLead"] = q =>
        {
            var e = st.Find("entidades", q["idEntidade"]) ?? st.Find("entidades", q["idEntidadeExiste"]);
            if (e == null && q["nome"].Trim() == "") return "false";
            // Date and time are stored apart, and the list ops sort by their joined text.
            var agora = DateTime.Now;
            var l = new JsonObject
            {
                ["id"] = st.NextId(), ["idOrigem"] = q["idLeadOrigem"], ["idAnuncio"] = q["idLeadAnuncio"], ["idInteresse"] = q["idLeadInteresse"],
                ["idAngariador"] = q["idAngaridorAtribuirLead"], ["nome"] = e != null ? S(e, "nome") : q["nome"].Trim(),
                ["email"] = e != null ? Contacto(st, e, "4") : q["email"], ["telefone"] = e != null ? (Contacto(st, e, "2") is var t && t != "" ? t : Contacto(st, e, "1")) : q["telefone"],
                ["morada"] = q["morada"], ["idImovel"] = q["idImovel"], ["idEmpreendimento"] = q["idEmpreendimento"], ["idEntidade"] = S(e, "id"), ["obs"] = q["Obs"],
                ["avisar"] = q["avisarAngariadorEmail"], ["data"] = agora.ToString("yyyy-MM-dd"), ["hora"] = agora.ToString("HH:mm"), ["lido"] = "0"
            };
            // A new contact becomes a client, owner and/or promoter as ticked.
            if (e == null)
                foreach (var (k, tipo) in new[] { ("isCliente", "0"), ("isProprietario", "1"), ("isPromotor", "2") })
                    if (q.Sim(k))
                    {
                        // Each ticked kind is created through NovaEntidade with an automatic
                        // reference, and the request's telefone is stored as the mobile.
                        var n = new Q { U = q.U, P = new() { ["nome"] = q["nome"], ["telemovel"] = q["telefone"], ["email"] = q["email"], ["autoRef"] = "1" } };
                        NovaEntidade(st, n, tipo);
                        // The lead takes the id of the last row of entidades after the first
                        // creation, and later kinds do not change it.
                        if (S(l, "idEntidade") == "") l["idEntidade"] = S(st.R("entidades").Last(), "id");
                    }
            st.T("leads").Add(l);
            return "true";
        };
        // Moves the lead to an existing agent. With mudaAngariadorCliente set, the linked entity's
        // gestor moves too, which also moves who may edit it.
        ops["reatribuirLead"] = q =>
        {
            if (st.Find("leads", q["idLead"]) is not JsonObject l || st.Find("angariadores", q["idNewAngariador"]) == null) return "false";
            l["idAngariador"] = q["idNewAngariador"];
            if (q.Sim("mudaAngariadorCliente") && st.Find("entidades", S(l, "idEntidade")) is JsonObject e) e["gestor"] = q["idNewAngariador"];
            return "true";
        };
        // Messages addressed to the caller, newest first, then paged. A sender of "0" is shown
        // under the company's name, others under the agent's name.
        ops["getMensagensLista"] = q => Pagina(st.R("mensagens").Where(m => S(m, "idDestinatario") == q.Ang).OrderByDescending(m => S(m, "data") + S(m, "hora"))
            .Select(m => Ligacoes(q, m, new JsonObject
            {
                ["id"] = S(m, "id"), ["assunto"] = S(m, "assunto"), ["idEnviado"] = S(m, "idEnviado"),
                ["nomeEnviado"] = S(m, "idEnviado") == "0" ? S(st.Find("empresas", S(q.U, "empresa")), "nome") : Ang(S(m, "idEnviado")),
                ["mensagem"] = S(m, "texto"), ["data"] = DataPt(m), ["lido"] = S(m, "lido") == "1" ? "true" : "false"
            })), q["pagina"]);
        // idDestinatario is a comma list. Each entry expands to agents, and the set drops
        // duplicates, so "0,5" reaches each other agent once. "-1" from an agent in agency A
        // reaches every other agent of A. One message row is stored per recipient.
        ops["setMensagem"] = q =>
        {
            var eu = st.Find("angariadores", q.Ang);
            var para = new HashSet<string>();
            foreach (var d in q["idDestinatario"].Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                // "0" is every agent, "-1" every agent of the sender's agency.
                foreach (var a in st.R("angariadores").Where(a => d == "0" ? S(a, "id") != q.Ang : d == "-1" ? S(a, "agencia") == S(eu, "agencia") && S(a, "id") != q.Ang : S(a, "id") == d))
                    para.Add(S(a, "id"));
            // With no recipient found, a reply to idMsg goes back to the original sender, unless
            // that sender was the company ("0").
            if (para.Count == 0 && st.Find("mensagens", q["idMsg"]) is JsonObject orig && S(orig, "idEnviado") != "0") para.Add(S(orig, "idEnviado"));
            if (para.Count == 0) return "false";
            var agora = DateTime.Now;
            foreach (var a in para)
                st.T("mensagens").Add(new JsonObject
                {
                    ["id"] = st.NextId(), ["idDestinatario"] = a, ["idEnviado"] = q.Ang, ["assunto"] = q["assunto"], ["texto"] = q["texto"], ["idEntidade"] = q["idEntidade"],
                    ["idImovel"] = q["idImovel"], ["idResposta"] = q["idMsg"], ["data"] = agora.ToString("yyyy-MM-dd"), ["hora"] = agora.ToString("HH:mm"), ["lido"] = "0"
                });
            return "true";
        };
        ops["setLido"] = q =>
        {
            // tipo "2" looks in the messages. Any other tipo looks in the requests, then in the
            // leads, because ?? binds tighter than the conditional.
            var r = q["tipo"] == "2" ? st.Find("mensagens", q["id"]) : st.Find("pedidos", q["id"]) ?? st.Find("leads", q["id"]);
            if (r == null) return "false";
            // flgAcao "0" marks the record unread, and any other value marks it read.
            r["lido"] = q["flgAcao"] == "0" ? "0" : "1";
            return "true";
        };

        // ---- commercial actions (WebCalls.AccoesComerciais) ----
        ops["getAccoesComerciaisLista2Vs"] = q => Arr(st.R("accoes").Where(a => (q["idImovel"] == "" && q["idEntidade"] == "" ? S(a, "idAngariador") == q.Ang
                : Igual(q["idImovel"], S(a, "idImovel")) && Igual(q["idEntidade"], S(a, "idEntidade"))))
            .OrderByDescending(a => S(a, "data") + S(a, "hora")).Select(a =>
            {
                var i = st.Find("imoveis", S(a, "idImovel"));
                return Ligacoes(q, a, new JsonObject
                {
                    ["id"] = S(a, "id"), ["tipoAccao"] = st.Nome("tiposAccao", S(a, "idTipoAccao"), q.Lang), ["nomeAngariador"] = Ang(S(a, "idAngariador")),
                    ["data"] = DataPt(a), ["tempo"] = S(a, "minutos"), ["imovelRef"] = RefOuTitulo(i), ["imovelTitulo"] = S(i, "titulo"),
                    ["assunto"] = S(a, "assunto"), ["texto"] = S(a, "texto"), ["finalizado"] = S(a, "finalizado") == "1" ? "1" : "0"
                });
            }));
        // Logs an action dated by data, with no date answering "false". With addAgenda it also
        // adds an agenda entry that carries the action's id, in state "2" when the action is
        // already finished.
        ops["setAccaoComercial"] = q =>
        {
            if (Data(q["data"]) is not DateTime dia) return "false";
            var id = st.NextId();
            st.T("accoes").Add(new JsonObject
            {
                ["id"] = id, ["idAngariador"] = q.Ang, ["idTipoAccao"] = q["idTipoAccao"], ["data"] = dia.ToString("yyyy-MM-dd"), ["hora"] = Hora(q["horaIni"]),
                ["minutos"] = q["minutos"], ["assunto"] = q["assunto"], ["texto"] = q["texto"], ["finalizado"] = q.Sim("finalizado") ? "1" : "0",
                ["idEntidade"] = q["idEntidade"], ["idImovel"] = q["idImovel"]
            });
            if (q.Sim("addAgenda"))
                st.T("agenda").Add(new JsonObject
                {
                    ["id"] = st.NextId(), ["idAngariador"] = q.Ang, ["idTipoAccao"] = q["idTipoAccao"], ["data"] = dia.ToString("yyyy-MM-dd"), ["horaIni"] = Hora(q["horaIni"]),
                    ["horaFim"] = Hora(q["horaFim"]), ["assunto"] = q["assunto"], ["texto"] = q["texto"], ["idEstado"] = q.Sim("finalizado") ? "2" : "1",
                    ["idEntidade"] = q["idEntidade"], ["idImovel"] = q["idImovel"], ["idAccao"] = id
                });
            return "true";
        };
        ops["finalizarAccaoComercial"] = q =>
        {
            if (st.Find("accoes", q["idAccao"]) is not JsonObject a) return "false";
            a["finalizado"] = "1";
            return "true";
        };

        // ---- reference lists (WebCalls.Localizacoes, WebCalls.Imoveis, WebCalls.ListasProspeccao) ----
        // filtrar "1": only the places used by properties.
        bool Usado(Q q, string campo, string valor) => q["filtrar"] != "1" || st.R("imoveis").Any(i => S(i, campo) == valor);
        // Lookup rows carry their key and parent keys with every language's name, and each empty
        // parent filter lists all.
        ops["getListaAuxPaises"] = q => Arr(st.R("paises").Where(p => Usado(q, "isoPais", S(p, "iso"))).Select(p => Linha(p, "iso")));
        ops["getListaAuxDistritos"] = q => Arr(st.R("distritos").Where(d => Igual(q["iso"], S(d, "iso")) && Usado(q, "idDistrito", S(d, "idDistrito"))).Select(d => Linha(d, "idDistrito", "iso")));
        ops["getListaAuxConcelhos"] = q => Arr(st.R("concelhos").Where(c => Igual(q["idDistrito"], S(c, "idDistrito")) && Usado(q, "idConcelho", S(c, "idConcelho")))
            .Select(c => Linha(c, "idConcelho", "idDistrito")));
        ops["getListaAuxFreguesias"] = q => Arr(st.R("freguesias").Where(f => Igual(q["idDistrito"], S(f, "idDistrito")) && Igual(q["idConcelho"], S(f, "idConcelho"))
            && Usado(q, "idFreguesia", S(f, "idFreguesia"))).Select(f => Linha(f, "idFreguesia", "idConcelho", "idDistrito")));
        // Zones carry only their id and a single nome, without the per-language names that Linha
        // adds.
        ops["getListaAuxZonas"] = q => Arr(st.R("zonas").Where(z => Igual(q["idConcelho"], S(z, "idConcelho"))).Select(z => Copia(z, "idZona", "nome")));
        ops["getListaAuxClientesInteressadosEm"] = q => Lookup(st, "interesses");
        // These lookups take no filter. C# gives the foreach variable a fresh copy each pass, so
        // each lambda reads its own table.
        foreach (var (op, tabela) in new[] { ("getListaAuxEstados", "estados"), ("getListaAuxEstadosNegocio", "estadosNegocio"), ("getListaAuxTipos", "tipos"),
            ("getListaAuxTipologias", "tipologias"), ("getListaAuxTiposAccao", "tiposAccao"), ("getListaAuxDivisoes", "divisoes"), ("getListaAuxEmpreendimentos", "empreendimentos"),
            ("getListaAuxAngariadores", "angariadores"), ("getListaAuxLeadsOrigens", "origens"), ("getListaAuxLeadsAnuncios", "anuncios") })
            ops[op] = q => Lookup(st, tabela);
        // CP4 must match exactly, and CP3 only when it is given.
        ops["getListaAuxCodigoPostal"] = q => Arr(st.R("codigosPostais").Where(c => S(c, "cp4") == q["CP4"].Trim() && Igual(q["CP3"].Trim(), S(c, "cp3")))
            .Select(c => Copia(c, "idDistrito", "idConcelho", "idFreguesia", "morada", "localidade", "cp4", "cp3")));

        // ---- prospecting (WebCalls.Imoveis, WebCalls.DivisoesAngariadores, WebCalls.ListasProspeccao) ----
        ops["getImoveisProspeccaoLista3Vs"] = q => Pagina(Ordena(st.R("imoveis").Where(i => S(i, "angariado") == "0"
            && Igual(q["estadoProspeccao"], S(i, "estadoProspeccao")) && Igual(q["isoPais"], S(i, "isoPais")) && Igual(q["distrito"], S(i, "idDistrito"))
            && Igual(q["concelho"], S(i, "idConcelho")) && Igual(q["freguesia"], S(i, "idFreguesia")) && Igual(q["objectivo"], S(i, "idObjectivo"))
            && Igual(q["tipo"], S(i, "idTipo")) && Igual(q["tipologia"], S(i, "idTipologia")) && Igual(q["estado"], S(i, "idEstado"))
            && Entre(q["precoMin"], q["precoMax"], S(i, "preco")) && (q["fotos"] != "1" || Foto(q, i) != "")), q["ordenacao"])
            .Select(i => { var o = ImovelLinha(st, q, i); o["estadoProspeccao"] = st.Nome("estadosProspeccao", S(i, "estadoProspeccao"), q.Lang); return o; }), q["pagina"]);
        ops["getImovelProspeccaoDetalhe"] = q =>
        {
            if (st.Find("imoveis", q["idImovel"]) is not JsonObject i) return "null";
            var o = Copia(i, "ref", "titulo", "isoPais", "idDistrito", "idConcelho", "idFreguesia", "idZona", "cp4", "cp3", "morada", "localidade", "idTipo", "idTipologia",
                "idEstado", "idObjectivo", "idEmpreendimento", "preco", "areaUtil", "areaBruta", "areaBrutaPrivativa", "areaTerreno", "txtPublicidade", "latitude", "longitude",
                "estadoProspeccao", "idProprietario");
            o["nomeProprietario"] = S(st.Find("entidades", S(i, "idProprietario")), "nome");
            o["imagens"] = Arr((i["imagens"] as JsonArray ?? new()).OfType<JsonObject>().Select(m => new JsonObject
            { ["id"] = S(m, "id"), ["url"] = Abs(q, S(m, "url")), ["urlIco"] = Abs(q, S(m, "urlIco")), ["tipo"] = S(m, "tipo") }));
            // obrigatorios comes from the data root. DeepClone is needed because a JsonNode can
            // have only one parent, and attaching the stored node here would throw.
            o["obrigatorios"] = st.Db["obrigatorios"]!.DeepClone();
            return o;
        };
        ops["setImovelProspeccaoNovo"] = q =>
        {
            var campos = new[] { "isoPais", "idDistrito", "idConcelho", "idFreguesia", "idZona", "cp4", "cp3", "morada", "localidade", "idTipo", "idTipologia", "idEstado",
                "areaUtil", "areaBruta", "areaBrutaPrivativa", "areaTerreno" };
            // A new prospect has no ref, is not acquired, starts in prospecting state "0" and is
            // assigned to the caller.
            var i = new JsonObject { ["id"] = st.NextId(), ["ref"] = "", ["angariado"] = "0", ["estadoProspeccao"] = "0", ["data"] = DateTime.Today.ToString("yyyy-MM-dd") };
            foreach (var k in campos) i[k] = q[k];
            // The title joins the type and typology names and adds " em " and the localidade when
            // one is given.
            i["titulo"] = string.Join(" ", new[] { st.Nome("tipos", q["idTipo"], "PT"), st.Nome("tipologias", q["idTipologia"], "PT") }.Where(s => s != ""))
                + (q["localidade"] != "" ? " em " + q["localidade"] : "");
            // Bedrooms come from the typology name's second character when it is a digit, so "T3"
            // gives "3", and a name without a digit there gives "0".
            i["quartos"] = st.Nome("tipologias", q["idTipologia"], "PT") is var t && t.Length > 1 && char.IsDigit(t[1]) ? t[1].ToString() : "0";
            foreach (var k in new[] { "idObjectivo", "idEstadoNegocio", "idEmpreendimento", "preco", "txtPublicidade", "latitude", "longitude", "idProprietario", "urlVR" }) i[k] = "";
            i["activo"] = "0"; i["os"] = q["os"];
            i["imagens"] = new JsonArray(); i["angariadores"] = new JsonArray((JsonNode)q.Ang); i["divisoes"] = new JsonArray();
            // The type's default features are copied only when aplicarCaracteristicas is "1", and
            // DeepClone keeps the type's own array from being shared.
            i["caracteristicas"] = q["aplicarCaracteristicas"] == "1" ? st.Find("tipos", q["idTipo"])?["caracteristicasPadrao"]?.DeepClone() ?? new JsonArray() : new JsonArray();
            st.T("imoveis").Add(i);
            return "true";
        };
        ops["setImoveisProspeccaoEdit2Vs"] = q =>
        {
            if (st.Find("imoveis", q["idImovel"]) is not JsonObject i) return "false";
            // Only fields present in the body are changed, so a field sent as "" clears it while
            // an absent one keeps its value. Any property can be edited, acquired or not.
            foreach (var (k, c) in new[] { ("estadoProspeccao", "estadoProspeccao"), ("idTipo", "idTipo"), ("idTipologia", "idTipologia"), ("idEstado", "idEstado"),
                ("idObjectivo", "idObjectivo"), ("preco", "preco"), ("idEmpreendimento", "idEmpreendimento"), ("idProprietario", "idProprietario"), ("areaUtil", "areaUtil"),
                ("areaBruta", "areaBruta"), ("areaBrutaPrivativa", "areaBrutaPrivativa"), ("areaTerreno", "areaTerreno"), ("cp4", "cp4"), ("cp3", "cp3"), ("morada", "morada"),
                ("localidade", "localidade"), ("isoPais", "isoPais"), ("idDistrito", "idDistrito"), ("idConcelho", "idConcelho"), ("idFreguesia", "idFreguesia"),
                ("idZona", "idZona"), ("txtPublicidade", "txtPublicidade"), ("latitude", "latitude"), ("longitude", "longitude") })
                if (q.P.ContainsKey(k)) i[c] = q[k];
            return "true";
        };
        ops["getImovelRefAutomatica"] = q => new JsonObject { ["ref"] = st.NovaRef("imoveis", "AT-"), ["auto"] = S(st.Find("empresas", q["IdEmpresa"]), "refAutomatica") };
        // Acquisition: the prospect property joins the portfolio under the next free (or the given) reference.
        ops["setImovelAngariacao"] = q =>
        {
            // Answers "0" for an unknown or already acquired property, or for a taken reference.
            if (st.Find("imoveis", q["idImovel"]) is not JsonObject i || S(i, "angariado") == "1") return "0";
            var refe = q["autoRef"] == "1" || q["referencia"].Trim() == "" ? st.NovaRef("imoveis", "AT-") : q["referencia"].Trim();
            if (st.R("imoveis").Any(o => S(o, "ref") == refe)) return "0";
            // On acquisition the property becomes active, gets prospecting state "2" and takes
            // today's date.
            i["ref"] = refe; i["angariado"] = "1"; i["activo"] = "1"; i["estadoProspeccao"] = "2"; i["data"] = DateTime.Today.ToString("yyyy-MM-dd");
            if (S(i, "idEstadoNegocio") == "") i["idEstadoNegocio"] = "1";
            // A missing business state becomes "1". The answer is "1" when the company has
            // contratos set to "1", and "2" otherwise.
            return S(st.Find("empresas", q["IdEmpresa"]), "contratos") == "1" ? "1" : "2";
        };
        ops["getCaracteristicasImovel"] = q =>
        {
            var i = st.Find("imoveis", q["idImovel"]);
            var tem = L(i, "caracteristicas");
            // tipo "-2" lists only the features the property has. Any other tipo lists every
            // feature of that group, with estado "1" for the ones it has.
            return Arr(st.R("caracteristicas").Where(c => q["tipo"] == "-2" ? tem.Contains(S(c, "id")) : S(c, "tipo") == q["tipo"]).Select(c => new JsonObject
            { ["id"] = S(c, "id"), ["nome"] = Nome(c, q.Lang), ["grupo"] = S(c, "grupo"), ["estado"] = tem.Contains(S(c, "id")) ? "1" : "0" }));
        };
        ops["setCaracteristicaImovel"] = q =>
        {
            if (st.Find("imoveis", q["idImovel"]) is not JsonObject i || st.Find("caracteristicas", q["idCaracteristica"]) == null) return "false";
            // estado "1" adds the feature, and any other value removes it.
            Marca(i, "caracteristicas", q["idCaracteristica"], q["estado"] == "1");
            return "true";
        };
        ops["getDivisoesImovel"] = q => Arr((st.Find("imoveis", q["idImovel"])?["divisoes"] as JsonArray ?? new()).OfType<JsonObject>().Select(d => new JsonObject
        {
            ["id"] = S(d, "id"), ["nome"] = st.Nome("divisoes", S(d, "idDivisao"), q.Lang), ["area"] = S(d, "area"), ["pavimentos"] = S(d, "pavimentos"),
            ["paredes"] = S(d, "paredes"), ["tectos"] = S(d, "tectos"), ["obs"] = S(d, "obs")
        }));
        // flgAcao "1" adds a room of type idDivisao, "0" edits room idDivisao, "2" deletes it.
        ops["setEditDivisoes"] = q =>
        {
            if (st.Find("imoveis", q["idImovel"]) is not JsonObject i) return "false";
            if (i["divisoes"] is not JsonArray ds) i["divisoes"] = ds = new JsonArray();
            if (q["flgAcao"] == "1")
            {
                // A new room must name a known room type, and gets its own id, which edits and
                // deletes then take as idDivisao.
                if (st.Find("divisoes", q["idDivisao"]) == null) return "false";
                ds.Add(new JsonObject { ["id"] = st.NextId(), ["idDivisao"] = q["idDivisao"], ["area"] = q["area"], ["pavimentos"] = q["pavimento"], ["paredes"] = q["parede"], ["tectos"] = q["tecto"], ["obs"] = q["obs"] });
                return "true";
            }
            // For edit and delete, idDivisao is the room's own id, not its type. Any flgAcao other
            // than "1" or "2" edits.
            if (ds.OfType<JsonObject>().FirstOrDefault(d => S(d, "id") == q["idDivisao"]) is not JsonObject d) return "false";
            if (q["flgAcao"] == "2") ds.Remove(d);
            else { d["area"] = q["area"]; d["pavimentos"] = q["pavimento"]; d["paredes"] = q["parede"]; d["tectos"] = q["tecto"]; d["obs"] = q["obs"]; }
            return "true";
        };
        ops["getEditAngariadoresImovel"] = q => Arr(L(st.Find("imoveis", q["idImovel"]), "angariadores").Select(a => st.Find("angariadores", a)).OfType<JsonObject>()
            .Select(a => new JsonObject { ["id"] = S(a, "id"), ["nome"] = S(a, "nome"), ["email"] = S(a, "email"), ["telef"] = S(a, "telef"), ["foto"] = Abs(q, S(a, "foto")) }));
        // flgAcao "1" adds the agent, any other value removes it.
        ops["setEditAngariadoresImovel"] = q =>
        {
            if (st.Find("imoveis", q["idImovel"]) is not JsonObject i || st.Find("angariadores", q["idAngariador"]) == null) return "false";
            // The agent must exist in the table before being added or removed.
            Marca(i, "angariadores", q["idAngariador"], q["flgAcao"] == "1");
            return "true";
        };
        ops["setEditImagem"] = q =>
        {
            if (st.Find("imoveis", q["idImovel"]) is not JsonObject i) return "false";
            byte[] b;
            // Bad base64 and empty data both answer "false", and nothing is stored.
            try { b = Convert.FromBase64String(q["imgBase64"]); } catch (FormatException) { return "false"; }
            if (b.Length == 0) return "false";
            var id = st.NextId();
            // The bytes are kept in st.Ficheiros under <id>.jpg, the name the /img route looks up.
            st.Ficheiros[id + ".jpg"] = b;
            if (i["imagens"] is not JsonArray a) i["imagens"] = a = new JsonArray();
            // url and urlIco both point at the full photo, and tipo "foto" lets Foto pick it when
            // no earlier photo exists.
            a.Add(new JsonObject { ["id"] = id, ["url"] = "/img/" + id + ".jpg", ["urlIco"] = "/img/" + id + ".jpg", ["tipo"] = "foto" });
            return "true";
        };
        // Properties owned by the entity: prospeccao "1" lists its prospects, any other value its
        // acquired ones. An empty idEntidade gives an empty list.
        ops["getImoveisEntidade"] = q => Arr(st.R("imoveis").Where(i => S(i, "idProprietario") == q["idEntidade"] && q["idEntidade"] != ""
                && S(i, "angariado") == (q["prospeccao"] == "1" ? "0" : "1"))
            .Select(i => new JsonObject
            {
                ["id"] = S(i, "id"), ["acedeFichaEdit"] = Edita(q, i), ["ref"] = S(i, "ref"), ["urlFoto"] = Foto(q, i), ["titulo"] = S(i, "titulo"),
                ["localizacao"] = Local(st, i), ["preco"] = Preco(S(i, "preco"))
            }));
        // A fresh Q copies only the four search filters, so no reference filter is applied and U
        // stays empty. The page size is a parameter, so the two ops below differ only in how many
        // owners one page holds.
        Func<Q, object> donos(int tamanho) => q => Pagina(Entidades(st, new Q { P = new() { ["nome"] = q["nome"], ["contacto"] = q["contacto"], ["bi"] = q["bi"], ["contribuinte"] = q["contribuinte"] } }, "1")
            .Select(e => new JsonObject { ["id"] = S(e, "id"), ["acedeFichaEdit"] = EditaEnt(q, e), ["ref"] = S(e, "ref"), ["nome"] = S(e, "nome"), ["localidade"] = S(e, "localidade") }), q["pagina"], tamanho);
        ops["getProprietariosProspeccaoLista"] = donos(Tamanho);
        // The owner picker asks only for page 1.
        ops["getEscolhaProprietariosProspeccao"] = donos(20);
        ops["getProprietarioProspeccaoDetalhe"] = q =>
        {
            if (st.Find("entidades", q["idEntidade"]) is not JsonObject e) return "null";
            // The sheet carries the place ids, not their names, so the page can fill its pickers.
            var o = Copia(e, "id", "ref", "nome", "isoPais", "idDistrito", "idConcelho", "idFreguesia", "cp4", "cp3", "morada", "localidade", "obs");
            // A contact stored without a value goes out as null.
            o["contactos"] = Arr((e["contactos"] as JsonArray ?? new()).OfType<JsonObject>().Select(c => new JsonObject
            { ["tipoContactoId"] = Grupo(st, c), ["tipo"] = st.Nome("tiposContacto", S(c, "tipoContacto"), q.Lang), ["contacto"] = c["contacto"]?.DeepClone() }));
            return o;
        };
        // Only fields present in the body are updated, and a blank nome refuses the whole edit.
        ops["setProprietarioProspeccaoEdit"] = q =>
        {
            if (st.Find("entidades", q["idEntidade"]) is not JsonObject e || q["nome"].Trim() == "") return "false";
            foreach (var k in new[] { "nome", "isoPais", "idDistrito", "idConcelho", "idFreguesia", "cp4", "cp3", "morada", "localidade", "obs" })
                if (q.P.ContainsKey(k)) e[k] = q[k];
            return "true";
        };
        ops["setContactoEntidade"] = q =>
        {
            // The contact needs a known entity, a known type and a value that is not blank. The
            // value is stored trimmed.
            if (st.Find("entidades", q["idEntidade"]) is not JsonObject e || st.Find("tiposContacto", q["tipoContacto"]) == null || q["contacto"].Trim() == "") return "false";
            AddContacto(st, e, q["tipoContacto"], q["contacto"]);
            return "true";
        };
        return ops;
    }
}
