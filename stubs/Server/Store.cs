// Stand-in for the company's mobile API server: its data, held in memory and loaded from data.json.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace CyroTix.Server;

public class Store
{
    public readonly JsonObject Db;
    int proximo = 2000;
    public readonly Dictionary<string, byte[]> Ficheiros = new();
    // Picks a request (operation, parameters) to fail once, as a brief network error would.
    public Func<string, Q, bool>? Falha;

    public Store(string path)
    {
        Db = JsonNode.Parse(File.ReadAllText(path), null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip })!.AsObject();
        // Dates are kept in data.json as day offsets from today, so the agenda and lists always show current items.
        foreach (var t in Db)
            if (t.Value is JsonArray a)
                foreach (var r in a.OfType<JsonObject>())
                {
                    if (r["dia"] is JsonValue v) { r["data"] = DateTime.Today.AddDays(v.GetValue<int>()).ToString("yyyy-MM-dd"); r.Remove("dia"); }
                    if (int.TryParse(S(r, "id"), out var n) && n >= proximo) proximo = n + 1;
                }
    }

    public JsonArray T(string nome) => Db[nome] as JsonArray ?? (JsonArray)(Db[nome] = new JsonArray());
    public IEnumerable<JsonObject> R(string nome) => T(nome).OfType<JsonObject>();
    public JsonObject? Find(string nome, string id, string chave = "id") => id == "" ? null : R(nome).FirstOrDefault(r => S(r, chave) == id);
    public string NextId() => (proximo++).ToString();

    public static string S(JsonNode? n, string k) => n?[k] is JsonValue v ? v.ToString() : "";
    public static List<string> L(JsonNode? n, string k) => (n?[k] as JsonArray)?.Select(x => x?.ToString() ?? "").ToList() ?? new();

    // Name of a row in the language the app asks for (nome_en, nome_es, nome_fr), Portuguese otherwise.
    public static string Nome(JsonObject? r, string lang)
    {
        var t = S(r, "nome_" + (lang ?? "").ToLowerInvariant());
        return t != "" ? t : S(r, "nome");
    }
    public string Nome(string tabela, string id, string lang, string chave = "id") => Nome(Find(tabela, id, chave), lang);

    public static string Md5(string s) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();

    public JsonObject? User(string empresa, string user, string md5) =>
        R("utilizadores").FirstOrDefault(u => S(u, "empresa") == empresa && string.Equals(S(u, "utilizador"), user, StringComparison.OrdinalIgnoreCase)
            && S(u, "activo") == "1" && string.Equals(Md5(S(u, "password")), md5, StringComparison.OrdinalIgnoreCase));

    // A user's session hash comes from what the store holds for that user (company, id, login, password):
    // each login hands out the same one, it holds across server restarts, and a change of password ends it.
    public static string Hash(JsonObject u) => Md5(S(u, "empresa") + "|" + S(u, "id") + "|" + S(u, "utilizador") + "|" + S(u, "password"));

    public JsonObject? Sessao(string empresa, string hash) =>
        hash == "" ? null : R("utilizadores").FirstOrDefault(u => S(u, "empresa") == empresa && Hash(u) == hash);

    public static string Norm(string s)
    {
        var sb = new StringBuilder();
        foreach (var c in (s ?? "").Normalize(NormalizationForm.FormD))
            if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark) sb.Append(char.ToLowerInvariant(c));
        return sb.ToString().Trim();
    }
    public static bool Tem(string texto, string filtro) => filtro.Trim() == "" || Norm(texto).Contains(Norm(filtro));

    public static decimal Num(string s) => decimal.TryParse((s ?? "").Replace(" ", "").Replace("€", ""), NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? d : 0;

    public static string Preco(string p) => p == "" ? "" :
        Num(p).ToString("#,0", new NumberFormatInfo { NumberGroupSeparator = "." }) + " €";

    public static DateTime? Data(string s) =>
        DateTime.TryParseExact(s ?? "", new[] { "dd/MM/yyyy", "yyyy-MM-dd", "d/M/yyyy", "dd.MM.yyyy", "dd-MM-yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;

    public static string DataPt(JsonObject r, string hora = "hora") =>
        (Data(S(r, "data"))?.ToString("dd/MM/yyyy") ?? "") + " " + (S(r, hora) == "" ? "00:00" : S(r, hora));

    // Next free reference with that prefix, e.g. CLI-0008.
    public string NovaRef(string tabela, string prefixo)
    {
        int max = 0;
        foreach (var r in R(tabela))
            if (S(r, "ref").StartsWith(prefixo) && int.TryParse(S(r, "ref")[prefixo.Length..], out var n)) max = Math.Max(max, n);
        return prefixo + (max + 1).ToString("0000");
    }
}
