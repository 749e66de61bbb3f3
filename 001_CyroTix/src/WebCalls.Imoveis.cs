/*
 * Sends property, interest-category and postal-code requests to JSON web-service endpoints and
 * stores what comes back in shared static state. Every method follows the same path. It builds an
 * HttpClient on genericurl with a 30-second timeout and POSTs a hand-built JSON body carrying
 * IdEmpresa and Hash plus its own arguments. It then reads the reply, takes the string under key d
 * and parses that string again. Results go into Global members rather than being returned, so a
 * caller awaits the call and then reads the matching Global member. The Boolean result mostly
 * reports only whether the whole sequence finished without an exception.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace CyroTix
{
    public partial class WebCalls
    {

        //Recriar a cach

        public async Task<Boolean> GetInteresses()
        {
            // Any exception in the sequence is caught below and turned into false, with no detail
            // passed on. That includes a timeout, a network failure, or JSON whose shape does not
            // match the expected dictionaries.
            try
            {
                HttpClient client = new HttpClient();

                // If the server takes longer than this, SendAsync throws a cancellation exception,
                // which ends up in the catch.
                client.Timeout = TimeSpan.FromSeconds(30);

                client.BaseAddress = new Uri(genericurl);
                client.DefaultRequestHeaders.Accept.Add(
                    new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                // The relative path is combined with BaseAddress, so the request goes to the same
                // host as every other method here.
                var request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getListaAuxClientesInteressadosEm");



                // The body carries only the company id and the login hash, placed between quotes
                // as they are.
                request.Content = new StringContent("{\"IdEmpresa\":\"" + IdEmpresa + "\",\"hashLogin\":\"" + Hash + "\"}",
                    Encoding.UTF8,
                "application/json"); //CONTENT-TYPE header

                client.DefaultRequestHeaders.Add("Accept", "application/json");

                // A non-success status code does not throw by itself. The body is still read and
                // parsed, so an error reply normally fails at deserialization and the method
                // returns false.
                var response = await client.SendAsync(request);

                var result = await response.Content.ReadAsStringAsync();
                string d;
                // ASMX JSON services wrap the return value in a property named d, and here that
                // value is itself a JSON string. The reply is therefore parsed twice: first into
                // this outer dictionary, then d into a list of rows.
                Dictionary<string, string> content = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);

                content.TryGetValue("d", out d);

                var arrData = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(d);

                List<InteresseCache> lista = new List<InteresseCache>();

                // Each row becomes one InteresseCache. A key missing from a row leaves the
                // matching property null rather than failing.
                for (int i = 0; i < arrData.Count; i++)
                {
                    Dictionary<string, string> d2 = arrData[i];

                    InteresseCache lCache = new InteresseCache();

                    string myId;
                    d2.TryGetValue("id", out myId);

                    string nome;
                    d2.TryGetValue("nome", out nome);

                    lCache.Nome = nome;

                    lCache.MyId = myId;

                    string nomept;
                    d2.TryGetValue("nome_pt", out nomept);

                    string nomeen;
                    d2.TryGetValue("nome_en", out nomeen);

                    string nomees;
                    d2.TryGetValue("nome_es", out nomees);

                    string nomefr;
                    d2.TryGetValue("nome_fr", out nomefr);

                    // Nome ends up holding the nome_pt value, because this assignment replaces the
                    // one made from nome above.
                    lCache.Nome = nomept;
                    lCache.NomePT = nomept;

                    lCache.NomeEN = nomeen;
                    lCache.NomeES = nomees;
                    lCache.NomeFR = nomefr;

                    lista.Add(lCache);
                }

                // The list is handed over only after every row has been converted. A failure
                // partway through stores none of the rows.
                Global.database.AddAllInteresses(lista);



                return true;

            }
            catch (Exception e)
            {
                return false;
            }

        }


        /// <summary>
        /// The fourteen filter arguments are forwarded unchanged as strings, including the price
        /// bounds and the page number. Global.language is added as the idioma field.
        /// </summary>
        public async Task<Boolean> getDadosImoveis(string estadoP, string pais, string dist, string conc, string freg, string objec, string tip, string tipologia, string estad, string precMin, string precMax, string order, string foto, string page)
        {
            try
            {
                HttpClient client = new HttpClient();

                client.Timeout = TimeSpan.FromSeconds(30);

                client.BaseAddress = new Uri(genericurl);
                client.DefaultRequestHeaders.Accept.Add(
                    new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                var request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getImoveisProspeccaoLista3Vs");

                // Each value passes through JsonEscape before it is placed between quotes in the
                // body.
                request.Content = new StringContent("{\"IdEmpresa\":\"" + JsonEscape(IdEmpresa) + "\",\"hashLogin\":\"" + JsonEscape(Hash) + "\",\"estadoProspeccao\":\"" + JsonEscape(estadoP) + "\",\"isoPais\":\"" + JsonEscape(pais) + "\",\"distrito\":\"" + JsonEscape(dist) + "\",\"concelho\":\"" + JsonEscape(conc) 
                                                    + "\",\"freguesia\":\"" + JsonEscape(freg) + "\",\"objectivo\":\"" + JsonEscape(objec) + "\",\"tipo\":\"" + JsonEscape(tip) + "\",\"tipologia\":\"" + JsonEscape(tipologia) + 
                                                    "\",\"estado\":\"" + JsonEscape(estad) + "\",\"precoMin\":\"" + JsonEscape(precMin) + "\",\"precoMax\":\"" + JsonEscape(precMax) + "\",\"ordenacao\":\"" + JsonEscape(order) + "\",\"fotos\":\"" + JsonEscape(foto) + "\",\"idioma\":\"" + JsonEscape(Global.language) + "\",\"pagina\":\"" + JsonEscape(page) + "\"}",
                    Encoding.UTF8,
                "application/json"); //CONTENT-TYPE header

                client.DefaultRequestHeaders.Add("Accept", "application/json");

                var response = await client.SendAsync(request);

                var result = await response.Content.ReadAsStringAsync();

                string d;

                

                Dictionary<string, string> content = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);

                content.TryGetValue("d", out d);

                var arrData = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(d);

                // The last row is not a property. It carries the paging flag read after the loop,
                // so only rows 0 to Count-2 become Imovel objects. For example, 21 returned rows
                // give 20 properties, and row 20 is read for showNextPage. An empty list makes the
                // index below -1, which throws and yields false.
                for(int i = 0; i < arrData.Count - 1; i++)
                {
                    Dictionary<string, string> d2 = arrData[i];

                    Imovel model = new Imovel();

                    string idimovel;
                    d2.TryGetValue("id", out idimovel);

                    string acedeficha;
                    d2.TryGetValue("acedeFichaEdit", out acedeficha);

                    string urlfoto;
                    d2.TryGetValue("urlFoto", out urlfoto);

                    string titulo;
                    d2.TryGetValue("titulo", out titulo);

                    string objectivo;
                    d2.TryGetValue("objectivo", out objectivo);

                    string estado;
                    d2.TryGetValue("estado", out estado);

                    string localizacao;
                    d2.TryGetValue("localizacao", out localizacao);

                    string estadoProsp;
                    d2.TryGetValue("estadoProspeccao", out estadoProsp);

                    string preco;
                    d2.TryGetValue("preco", out preco);

                    string lat;
                    d2.TryGetValue("latitude", out lat);

                    string lon;
                    d2.TryGetValue("longitude", out lon);

                    // Only these eleven fields are filled from a listing row; address parts such
                    // as Morada and Freguesia stay unset here.
                    model.Id                    = idimovel;
                    model.AcedeFicha            = acedeficha;
                    model.Image                 = urlfoto;
                    model.Title                 = titulo;
                    model.Objectivo             = objectivo;
                    model.Estado                = estado;
                    model.Local                 = localizacao;
                    model.ProspeccaoEstado      = estadoProsp;
                    model.Preco                 = preco;
                    model.Longitude             = lon;
                    model.Latitude              = lat;

                    // Rows are appended to Global.imoveis, not written over it. Successive pages
                    // therefore pile up, and a caller wanting a fresh result set must clear the
                    // list first.
                    Global.imoveis.Add(model);
                }

                string showNextPage;

                // With the 21-row example this reads row 20, the trailing row after the last
                // property.
                arrData[arrData.Count - 1].TryGetValue("showNextPage", out showNextPage);

                // Only the exact string "1" means another page exists. Any other value, or a
                // missing key that leaves showNextPage null, sets haMais to false.
                if (showNextPage == "1")
                {
                    Global.haMais = true;
                } else
                {
                    Global.haMais = false;
                }

                return true;

            }
            catch (Exception e)
            {
                return false;
            }
            
        }


        /// <summary>
        /// The server returns location details for one property, and the result is stored as
        /// Global.thisImovel.
        /// </summary>
        public async Task<Boolean> getNoDadosImoveis(string idimovel, string acedeFicha)
        {
            try
            {
                HttpClient client = new HttpClient();

                client.Timeout = TimeSpan.FromSeconds(30);

                client.BaseAddress = new Uri(genericurl);
                client.DefaultRequestHeaders.Accept.Add(
                    new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                var request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getNImovelLocalizacao");

                // Only idImovel goes to the server; acedeFicha is never sent and is just copied
                // onto the model below.
                request.Content = new StringContent("{\"IdEmpresa\":\"" + IdEmpresa + "\",\"hashLogin\":\"" + Hash + "\",\"idImovel\":\"" + idimovel + "\"}",
                    Encoding.UTF8,
                "application/json"); //CONTENT-TYPE header

                client.DefaultRequestHeaders.Add("Accept", "application/json");

                var response = await client.SendAsync(request);

                var result = await response.Content.ReadAsStringAsync();

                string d;



                Dictionary<string, string> content = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);

                content.TryGetValue("d", out d);

                var arrData = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(d);

                // Each row overwrites Global.thisImovel, so with several rows the last one wins.
                // With no rows, thisImovel keeps its earlier value while the method still returns
                // true.
                for (int i = 0; i < arrData.Count; i++)
                {
                    Dictionary<string, string> d2 = arrData[i];

                    Imovel model = new Imovel();

                    string latitude;
                    d2.TryGetValue("latitude", out latitude);

                    string longitude;
                    d2.TryGetValue("longitude", out longitude);

                    string morada;
                    d2.TryGetValue("morada", out morada);

                    string freguesia;
                    d2.TryGetValue("freguesia", out freguesia);

                    string localidade;
                    d2.TryGetValue("localidade", out localidade);

                    string pais;
                    d2.TryGetValue("pais", out pais);

                    // Id and AcedeFicha come from the arguments, not from the reply, so the model
                    // stays tied to the requested property.
                    model.Id                    = idimovel;
                    model.AcedeFicha            = acedeFicha;
                    // Local and Localidade both take the localidade value.
                    model.Local                 = localidade;
                    model.Latitude              = latitude;
                    model.Longitude             = longitude;
                    model.Morada                = morada;
                    model.Freguesia             = freguesia;
                    model.Localidade            = localidade;
                    model.Pais                  = pais;

                    Global.thisImovel = model;
                }

                return true;

            }
            catch (Exception e)
            {
                return false;
            }

        }



        /// <summary>
        /// Looks up the addresses for a postal code split into its two parts, cp4 and cp3. The
        /// candidates are left in Global.tempMoradas.
        /// </summary>
        public async Task<Boolean> getMorada(string cp4, string cp3)
        {
            try
            {
                HttpClient client = new HttpClient();

                client.Timeout = TimeSpan.FromSeconds(30);

                client.BaseAddress = new Uri(genericurl);
                client.DefaultRequestHeaders.Accept.Add(
                    new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                var request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getListaAuxCodigoPostal");

                // The two postal-code parts are escaped and sent as separate fields alongside the
                // company id and hash.
                request.Content = new StringContent("{\"IdEmpresa\":\"" + JsonEscape(IdEmpresa) + "\",\"hashLogin\":\"" + JsonEscape(Hash) + "\",\"CP4\":\"" + JsonEscape(cp4) + "\",\"CP3\":\"" + JsonEscape(cp3) + "\"}",
                    Encoding.UTF8,
                "application/json"); //CONTENT-TYPE header

                client.DefaultRequestHeaders.Add("Accept", "application/json");

                var response = await client.SendAsync(request);

                var result = await response.Content.ReadAsStringAsync();

                string d;

                Dictionary<string, string> content = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);

                content.TryGetValue("d", out d);

                var arrData = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(d);

                // The previous candidate list is discarded before parsing starts. If a row fails
                // partway, tempMoradas holds only the rows converted before the failure.
                Global.tempMoradas = new List<Imovel>();

                for (int i = 0; i < arrData.Count; i++)
                {
                    Dictionary<string, string> d2 = arrData[i];

                    Imovel model = new Imovel();

                    string distrito;
                    d2.TryGetValue("idDistrito", out distrito);

                    string concelho;
                    d2.TryGetValue("idConcelho", out concelho);

                    string freguesia;
                    d2.TryGetValue("idFreguesia", out freguesia);

                    string morada;
                    d2.TryGetValue("morada", out morada);

                    string localidade;
                    d2.TryGetValue("localidade", out localidade);

                    // The country is fixed to "PT" for every candidate instead of being read from
                    // the reply.
                    model.Pais = "PT";
                    // If any of these five keys is missing, its out value is null and ToString
                    // throws. The catch turns that into false, leaving tempMoradas partly filled.
                    model.Morada = morada.ToString();
                    model.Distrito = distrito.ToString();
                    model.Concelho = concelho.ToString();
                    model.Freguesia = freguesia.ToString();
                    model.Localidade = localidade.ToString();

                    Global.tempMoradas.Add(model);
                }

                return true;

            }
            catch (Exception e)
            {
                return false;
            }

        }

        /// <summary>
        /// All 25 values are sent as strings to save one property's edit form. Numeric fields such
        /// as preco, the areas and the coordinates are sent exactly as the caller formatted them.
        /// </summary>
        public async Task<Boolean> setDadosImovel(string idimovel, string estadoProsp, string tipo, string tipologia, string estado, string objectivo, string preco, string empreendimento, string propId, 
                                string areautil, string areabruta, string areaprivada, string areaterreno, string cp4, string cp3, string morada, string localidade, 
                                string pais, string distrito, string concelho, string freguesia, string zona, string textopub, string latitude, string longitude)
        {
            try
            {
                HttpClient client = new HttpClient();

                client.Timeout = TimeSpan.FromSeconds(30);

                client.BaseAddress = new Uri(genericurl);
                client.DefaultRequestHeaders.Accept.Add(
                    new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                var request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/setImoveisProspeccaoEdit2Vs");



                // Each argument is escaped and quoted. The JSON keys are the server's names, so
                // renaming a parameter here does not change the request.
                request.Content = new StringContent("{\"IdEmpresa\":\"" + JsonEscape(IdEmpresa) + "\",\"hashLogin\":\"" + JsonEscape(Hash) + "\",\"idImovel\":\"" + JsonEscape(idimovel) + "\",\"estadoProspeccao\":\"" + JsonEscape(estadoProsp) + "\",\"idTipo\":\"" + JsonEscape(tipo) + "\",\"idTipologia\":\"" + JsonEscape(tipologia) + "\",\"idEstado\":\"" + JsonEscape(estado) + "\",\"idObjectivo\":\"" + JsonEscape(objectivo) + "\",\"preco\":\"" + JsonEscape(preco) + "\"" +
                    ",\"idEmpreendimento\":\"" + JsonEscape(empreendimento) + "\",\"idProprietario\":\"" + JsonEscape(propId) + "\",\"areaUtil\":\"" + JsonEscape(areautil) + "\",\"areaBruta\":\"" + JsonEscape(areabruta) + "\",\"areaBrutaPrivativa\":\"" + JsonEscape(areaprivada)
                    + "\",\"areaTerreno\":\"" + JsonEscape(areaterreno) + "\",\"cp4\":\"" + JsonEscape(cp4) + "\",\"cp3\":\"" + JsonEscape(cp3) + "\",\"morada\":\"" + JsonEscape(morada) + "\",\"localidade\":\"" + JsonEscape(localidade) + "\",\"isoPais\":\"" + JsonEscape(pais) + "\",\"idDistrito\":\"" + JsonEscape(distrito) + "\",\"idConcelho\":\"" + JsonEscape(concelho) + "\""
                    + ",\"idFreguesia\":\"" + JsonEscape(freguesia) + "\",\"idZona\":\"" + JsonEscape(zona) + "\",\"txtPublicidade\":\"" + JsonEscape(textopub) + "\",\"latitude\":\"" + JsonEscape(latitude) + "\",\"longitude\":\"" + JsonEscape(longitude) + "\"}",
                    Encoding.UTF8,
                "application/json"); //CONTENT-TYPE header

                client.DefaultRequestHeaders.Add("Accept", "application/json");

                var response = await client.SendAsync(request);

                // Only the body decides the result; the status code read here is not consulted
                // afterwards.
                var statuscode = response.StatusCode;

                var result = await response.Content.ReadAsStringAsync();

                string d;



                Dictionary<string, string> content = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);

                content.TryGetValue("d", out d);

                // The order matters. The backslash-r and backslash-n pairs must become real
                // control characters before the last step strips every remaining backslash.
                // Otherwise a backslash-n pair would survive only as a plain n.
                d = d.Replace("\\r", "\r");
                d = d.Replace("\\n", "\n");
                d = d.Replace("\\", "");

                // Only the exact text "true" counts as success. Any other reply, such as an error
                // message or the text with stray characters left around it, returns false.
                if (d == "true")
                {
                    return true;
                } else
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
        /// Sends a listing reference for the property, with autoref passed along as its own field.
        /// </summary>
        public async Task<Boolean> setAngariacao(string idimovel, string autoref, string refer)
        {
            try
            {
                HttpClient client = new HttpClient();

                client.Timeout = TimeSpan.FromSeconds(30);

                client.BaseAddress = new Uri(genericurl);
                client.DefaultRequestHeaders.Accept.Add(
                    new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                var request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/setImovelAngariacao");


                // The three arguments are escaped and sent next to the company id and hash;
                // autoRef and referencia go through exactly as given.
                request.Content = new StringContent("{\"IdEmpresa\":\"" + JsonEscape(IdEmpresa) + "\",\"hashLogin\":\"" + JsonEscape(Hash) + "\",\"idImovel\":\"" + JsonEscape(idimovel) + "\",\"autoRef\":\"" + JsonEscape(autoref) + "\",\"referencia\":\"" + JsonEscape(refer) + "\"}",
                    Encoding.UTF8,
                "application/json"); //CONTENT-TYPE header

                client.DefaultRequestHeaders.Add("Accept", "application/json");

                var response = await client.SendAsync(request);

                var statuscode = response.StatusCode;

                var result = await response.Content.ReadAsStringAsync();

                string d;



                Dictionary<string, string> content = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);

                content.TryGetValue("d", out d);

                d = d.Replace("\\r", "\r");
                d = d.Replace("\\n", "\n");
                // This uses the same unescaping order as setDadosImovel, so any line breaks in the
                // server message are kept as real line breaks.
                d = d.Replace("\\", "");

                // The cleaned reply text is kept for the caller to read. No check is made on what
                // it says.
                Global.angariacaoResposta = d;

                // True here means only that the request and parsing finished; whether the server
                // accepted the change must be judged from Global.angariacaoResposta.
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }


}
}
