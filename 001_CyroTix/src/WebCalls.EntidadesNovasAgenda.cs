/*
 * Wraps one web service per method. Each method builds a JSON body by hand, posts it with a fresh
 * HttpClient limited to 30 seconds, and reads the service's answer from the "d" property of the
 * reply. All but getAvisos send the company id and login hash held on the class. The create calls
 * and finalizarAgenda reduce the answer to a bool. getEntidadeExiste, getAgendaLista2Vs and
 * getAvisos also publish what they read into the shared Global fields jaExisteEnt, eventos and
 * avisos, for other code to read after the call. Any exception in any method is caught and
 * reported only as false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SQLite;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms.Maps;
using Plugin.Geolocator;
using Xamarin;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Acr.UserDialogs;
using Xamarin.Forms;
using Plugin.Media;

namespace CyroTix
{
    public partial class WebCalls
    {
        // CRIAR NOVO PROPRIETARIO
        public async Task<bool> setProprietarioNovo(string autoRef, string referencia, string nome, string email, string telefone, string telemovel, string isoPais, string idDistrito, string idConcelho, string idFreguesia, string obs = "")
        {
            // Sends a new owner record with every argument as a string field. obs defaults to an
            // empty string, so callers may leave it out. Returns true only when the service's
            // decoded answer contains the text true.
            try
            {
                // A new client is made for each call, so the timeout, base address and headers set
                // below belong to this request alone and nothing carries over between calls.
                HttpClient client = new HttpClient();
                // When 30 seconds pass without a reply, SendAsync is cancelled and the exception
                // lands in the catch below, giving false.
                client.Timeout = TimeSpan.FromSeconds(30);
                // genericurl supplies the scheme and host, and the relative path of the request is
                // resolved against it.
                client.BaseAddress = new Uri(genericurl);

                client.DefaultRequestHeaders
                      .Accept
                      .Add(new MediaTypeWithQualityHeaderValue("application/json"));//ACCEPT header

                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/setProprietario");
                // IdEmpresa and Hash are placed between literal quotes as they stand. Each
                // argument goes through JsonConvert.ToString, which adds the surrounding quotes
                // and escapes any quote, backslash or control character inside, so a name
                // containing a quote still stays one JSON string value.
                request.Content = new StringContent("{\"IdEmpresa\":\"" + IdEmpresa + "\","
                                                    + "\"hashLogin\":\"" + Hash + "\","
                                                    + "\"autoRef\":" + JsonConvert.ToString(autoRef) + ","
                                                    + "\"referencia\":" + JsonConvert.ToString(referencia) + ","
                                                    + "\"nome\":" + JsonConvert.ToString(nome) + ","
                                                    + "\"email\":" + JsonConvert.ToString(email) + ","
                                                    + "\"telefone\":" + JsonConvert.ToString(telefone) + ","
                                                    + "\"telemovel\":" + JsonConvert.ToString(telemovel) + ","
                                                    + "\"isoPais\":" + JsonConvert.ToString(isoPais) + ","
                                                    + "\"idDistrito\":" + JsonConvert.ToString(idDistrito) + ","
                                                    + "\"idConcelho\":" + JsonConvert.ToString(idConcelho) + ","
                                                    + "\"idFreguesia\":" + JsonConvert.ToString(idFreguesia) + ","
                                                    + "\"obs\":" + JsonConvert.ToString(obs) + "}",
                                                    Encoding.UTF8, "application/json");//CONTENT-TYPE header

                client.DefaultRequestHeaders
                      .Add("Accept", "application/json");//ADD header

                // The status code is not examined: whatever body comes back goes straight to
                // parsing. A body that is not a JSON object of string values makes
                // DeserializeObject throw, and the method returns false.
                HttpResponseMessage response = await client.SendAsync(request);
                string resposta;
                Dictionary<string, string> valores = JsonConvert.DeserializeObject<Dictionary<string, string>>(await response.Content.ReadAsStringAsync());
                // ASP.NET script services wrap a method's return value in an object under the key
                // "d". If that key is absent, resposta stays null and the first Replace below
                // throws, which also ends in false.
                valores.TryGetValue("d", out resposta);
                // These three steps turn the two-character sequences backslash-r and backslash-n
                // into real line breaks. They then drop every remaining backslash, so an escaped
                // quote such as \" becomes a plain quote.
                resposta = resposta.Replace("\\r", "\r");
                resposta = resposta.Replace("\\n", "\n");
                resposta = resposta.Replace("\\", "");

                // This is a substring test. "true", a quoted "true" left after the backslashes are
                // removed, or any longer text containing true all count as success. Any other
                // answer, including an empty one, gives false.
                if (resposta.Contains("true"))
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
               // Network errors, timeouts, bad JSON and a missing "d" all end here, so a false
               // result cannot tell a refusal from a failed call.
               return false;
            }
        }
        
        // CRIAR NOVO PROMOTOR
        public async Task<bool> setPromotorNovo(string autoRef, string referencia, string nome, string email, string telefone, string telemovel, string isoPais, string idDistrito, string idConcelho, string idFreguesia)
        {
            // Same request and answer handling as setProprietarioNovo, posted to setPromotor and
            // without the obs field.
            try
            {
                HttpClient client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(30);
                client.BaseAddress = new Uri(genericurl);

                client.DefaultRequestHeaders
                      .Accept
                      .Add(new MediaTypeWithQualityHeaderValue("application/json"));//ACCEPT header

                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/setPromotor");
                // The field names and their order match the owner call, and every value is sent as
                // a JSON string.
                request.Content = new StringContent("{\"IdEmpresa\":\"" + IdEmpresa + "\","
                                                    + "\"hashLogin\":\"" + Hash + "\","
                                                    + "\"autoRef\":" + JsonConvert.ToString(autoRef) + ","
                                                    + "\"referencia\":" + JsonConvert.ToString(referencia) + ","
                                                    + "\"nome\":" + JsonConvert.ToString(nome) + ","
                                                    + "\"email\":" + JsonConvert.ToString(email) + ","
                                                    + "\"telefone\":" + JsonConvert.ToString(telefone) + ","
                                                    + "\"telemovel\":" + JsonConvert.ToString(telemovel) + ","
                                                    + "\"isoPais\":" + JsonConvert.ToString(isoPais) + ","
                                                    + "\"idDistrito\":" + JsonConvert.ToString(idDistrito) + ","
                                                    + "\"idConcelho\":" + JsonConvert.ToString(idConcelho) + ","
                                                    + "\"idFreguesia\":" + JsonConvert.ToString(idFreguesia) + "}",
                                                    Encoding.UTF8, "application/json");//CONTENT-TYPE header

                client.DefaultRequestHeaders
                      .Add("Accept", "application/json");//ADD header

                HttpResponseMessage response = await client.SendAsync(request);
                string resposta;
                Dictionary<string, string> valores = JsonConvert.DeserializeObject<Dictionary<string, string>>(await response.Content.ReadAsStringAsync());
                valores.TryGetValue("d", out resposta);
                resposta = resposta.Replace("\\r", "\r");
                resposta = resposta.Replace("\\n", "\n");
                resposta = resposta.Replace("\\", "");

                // As for owners, any decoded answer containing true counts as success.
                if (resposta.Contains("true"))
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
                // All failures, including a missing "d", collapse into false here.
                return false;
            }
        }

        
        // VERIFICAR SE EXISTE ENTIDADE
        public async Task<bool> getEntidadeExiste(string tipo, string nom, string tlf, string tlm, string ema)
        {
            // Asks whether a client of the given type already matches the name, phone, mobile or
            // email given. The answer is not carried by the return value but written to
            // Global.jaExisteEnt.
            try
            {
                HttpClient client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(30);
                client.BaseAddress = new Uri(genericurl);

                client.DefaultRequestHeaders
                      .Accept
                      .Add(new MediaTypeWithQualityHeaderValue("application/json"));//ACCEPT header

                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getEntidadeExiste");
                // tipo is sent under the key tipoCliente, and the short parameters nom, tlf, tlm
                // and ema go out as nome, telefone, telemovel and email.
                request.Content = new StringContent("{\"IdEmpresa\":\"" + IdEmpresa + "\","
                                                    + "\"hashLogin\":\"" + Hash + "\","
                                                    + "\"tipoCliente\":" + JsonConvert.ToString(tipo) + ","
                                                    + "\"nome\":" + JsonConvert.ToString(nom) + ","
                                                    + "\"telefone\":" + JsonConvert.ToString(tlf) + ","
                                                    + "\"telemovel\":" + JsonConvert.ToString(tlm) + ","
                                                    + "\"email\":" + JsonConvert.ToString(ema) + "}",
                                                    Encoding.UTF8, "application/json");//CONTENT-TYPE header

                client.DefaultRequestHeaders
                      .Add("Accept", "application/json");//ADD header

                // Unlike the create calls, "d" is not unescaped here, because it is handed whole
                // to a second JSON parse.
                HttpResponseMessage response = await client.SendAsync(request);
        string resposta;
                Dictionary<string, string> valores = JsonConvert.DeserializeObject<Dictionary<string, string>>(await response.Content.ReadAsStringAsync());
                valores.TryGetValue("d", out resposta);
                // "d" is parsed a second time, as a JSON object.
                object idExistente ; 
                // Values are typed as object so the id may arrive as a number or a string. For a
                // "d" of {"id":42}, the stored text is "42". A "d" that is not a JSON object
                // throws, and the method returns false.
                Dictionary<string, object> valoresid = JsonConvert.DeserializeObject<Dictionary<string, object>>(resposta);
                valoresid.TryGetValue("id", out idExistente);

                // If the reply has no "id", idExistente is null and ToString throws, so the method
                // returns false and Global.jaExisteEnt keeps its old value. A true result means
                // only that an id was read, not that the entity exists. Callers must inspect
                // Global.jaExisteEnt.
                Global.jaExisteEnt = idExistente.ToString();

                return true;
            }
            catch (Exception e)
            {
                // A network or parse failure also leaves Global.jaExisteEnt untouched, so a false
                // result means its value belongs to an earlier call.
                return false;
            }
        }

        // OBTER LISTA DA AGENDA
        public async Task<bool> getAgendaLista2Vs(string dataini, string datafim)
        {
            // Loads the agenda between two dates and replaces Global.eventos with one AgendaEvento
            // per item of the JSON array held in "d".
            try
            {
                HttpClient client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(30);
                client.BaseAddress = new Uri(genericurl);

                client.DefaultRequestHeaders
                      .Accept
                      .Add(new MediaTypeWithQualityHeaderValue("application/json"));//ACCEPT header

                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getAgendaLista2Vs");
                // The dates pass through exactly as given, so their format must be the one the
                // service expects. The language code from Global.language is placed between quotes
                // as it stands.
                request.Content = new StringContent("{\"IdEmpresa\":\"" + IdEmpresa + "\","
                                                    + "\"hashLogin\":\"" + Hash + "\","
                                                    + "\"dIni\":" + JsonConvert.ToString(dataini) + ","
                                                    + "\"dFim\":" + JsonConvert.ToString(datafim) + ",\"idioma\":\"" + Global.language + "\"}",
                                                    Encoding.UTF8, "application/json");//CONTENT-TYPE header

                client.DefaultRequestHeaders
                      .Add("Accept", "application/json");//ADD header

                HttpResponseMessage response = await client.SendAsync(request);
                string resposta;
                Dictionary<string, string> valores = JsonConvert.DeserializeObject<Dictionary<string, string>>(await response.Content.ReadAsStringAsync());
                valores.TryGetValue("d", out resposta);

                // "d" is itself a JSON string holding an array of flat objects, and each object's
                // values are read as strings. An item with a nested object or array as a value
                // makes this throw.
                List<Dictionary<string, String>> itens = JsonConvert.DeserializeObject<List<Dictionary<string, String>>>(resposta);

                // The new list is swapped in before any item is read. A failure partway therefore
                // leaves Global.eventos holding only the events read so far, or nothing, never the
                // previous list.
                Global.eventos = new List<AgendaEvento>();

                // An empty JSON array gives zero events and still returns true. A "d" of null or
                // empty makes itens null, so Count throws and the method returns false.
                for (var i = 0; i < itens.Count; i++)
                {
                    Dictionary<string, String> item = itens[i];

                    AgendaEvento novoEvento = new AgendaEvento();

                    String id;
                    // TryGetValue leaves each local null when its key is missing, and the
                    // assignments below pass that null on unchanged.
                    item.TryGetValue("id", out id);

                    String data;
                    item.TryGetValue("data", out data);

                    String hrIni;
                    item.TryGetValue("horaInicio", out hrIni);

                    String hrFim;
                    item.TryGetValue("horaFinal", out hrFim);

                    String assunto;
                    item.TryGetValue("assunto", out assunto);

                    String nomeEstado;
                    item.TryGetValue("nomeEstado", out nomeEstado);

                    String descricao;
                    item.TryGetValue("descricao", out descricao);

                    String tipoAccao;
                    item.TryGetValue("tipoAccao", out tipoAccao);

                    String nomeDestinatario;
                    item.TryGetValue("nomeDestinatario", out nomeDestinatario);

                    String nomeEntidade;
                    item.TryGetValue("nomeEntidade", out nomeEntidade);

                    String refImovel;
                    item.TryGetValue("refImovel", out refImovel);

                    String idEntidade;
                    item.TryGetValue("idEntidade", out idEntidade);

                    String idImovel;
                    item.TryGetValue("idImovel", out idImovel);

                    String tipoEntidade;
                    item.TryGetValue("tipoEntidade", out tipoEntidade);

                    String editEntidade;
                    item.TryGetValue("editEntidade", out editEntidade);

                    String editImovel;
                    item.TryGetValue("editImovel", out editImovel);

                    // The date must be present, since the calendar parses it; any other missing or
                    // null field leaves that property null.
                    novoEvento.Id = id;
                    // Data alone is dereferenced. A missing or null date raises
                    // NullReferenceException, which stops the loop and returns false while the
                    // earlier events stay in Global.eventos.
                    novoEvento.Data = data.ToString();
                    novoEvento.HoraIni = hrIni;
                    novoEvento.HoraFim = hrFim;
                    novoEvento.Assunto = assunto;
                    novoEvento.NomeEstado = nomeEstado;
                    novoEvento.Descricao = descricao;
                    // The property names differ from the wire keys: tipoAccao becomes Tipo,
                    // nomeDestinatario Destinatario, nomeEntidade Cliente and refImovel Imovel,
                    // and the entity keys fill the Cliente-named properties.
                    novoEvento.Tipo = tipoAccao;
                    novoEvento.Destinatario = nomeDestinatario;
                    novoEvento.Cliente = nomeEntidade;
                    novoEvento.Imovel = refImovel;
                    novoEvento.IdCliente = idEntidade;
                    novoEvento.IdImovel = idImovel;
                    novoEvento.EditCliente = editEntidade;
                    novoEvento.EditImovel = editImovel;
                    novoEvento.TipoCliente = tipoEntidade;

                    // Events keep the order in which the service listed them.
                    Global.eventos.Add(novoEvento);
                }
                
                // True means the whole array was read, even when it held no items.
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        // CRIAR NOVO AGENDAMENTO
        public async Task<bool> setAgenda(string idAng, string idAccao, string idimovel, string identidade, string date, string horaini, string horafim, string assunto, string texto)
        {
            // Creates an appointment on one date between two times, tied to the given idAng,
            // action type, property and entity. Returns true only for an exact "true" answer.
            try
            {
                HttpClient client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(30);
                client.BaseAddress = new Uri(genericurl);

                client.DefaultRequestHeaders
                      .Accept
                      .Add(new MediaTypeWithQualityHeaderValue("application/json"));//ACCEPT header

                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/setAgenda");
                // All nine arguments are quoted strings, ids included, so a numeric id travels as
                // text such as "12". idAng is sent under the key idAngariador and idAccao under
                // idTipoAccao.
                request.Content = new StringContent("{\"IdEmpresa\":\"" + IdEmpresa + "\","
                                                    + "\"hashLogin\":\"" + Hash + "\","
                                                    + "\"idAngariador\":" + JsonConvert.ToString(idAng) + ","
                                                    + "\"idTipoAccao\":" + JsonConvert.ToString(idAccao) + ","
                                                    + "\"idImovel\":" + JsonConvert.ToString(idimovel) + ","
                                                    + "\"idEntidade\":" + JsonConvert.ToString(identidade) + ","
                                                    + "\"data\":" + JsonConvert.ToString(date) + ","
                                                    + "\"horaIni\":" + JsonConvert.ToString(horaini) + ","
                                                    + "\"horaFim\":" + JsonConvert.ToString(horafim) + ","
                                                    + "\"assunto\":" + JsonConvert.ToString(assunto) + ","
                                                    + "\"texto\":" + JsonConvert.ToString(texto) + "}",
                                                    Encoding.UTF8, "application/json");//CONTENT-TYPE header

                client.DefaultRequestHeaders
                      .Add("Accept", "application/json");//ADD header

                HttpResponseMessage response = await client.SendAsync(request);
                string resposta;
                Dictionary<string, string> valores = JsonConvert.DeserializeObject<Dictionary<string, string>>(await response.Content.ReadAsStringAsync());
                valores.TryGetValue("d", out resposta);
                // This is the same unescaping as in the create calls. Here it decides the result,
                // because the comparison that follows is exact rather than a substring test.
                resposta = resposta.Replace("\\r", "\r");
                resposta = resposta.Replace("\\n", "\n");
                resposta = resposta.Replace("\\", "");

                // The service answers "true" when it stored the appointment; a refusal comes back
                // inside "d" as any other text and gives false.
                return resposta == "true";
            }
            catch (Exception e)
            {
                // A timeout, network error or unparsable reply gives the same false as a refused
                // appointment.
                return false;
            }
        }

        // FINALIZAR TAREFA AGENDA
        public async Task<bool> finalizarAgenda(string idAgenda)
        {
            // Marks one appointment as finished, identified by its id. Only the company id, the
            // hash and idAgenda are sent.
            try
            {
                HttpClient client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(30);
                client.BaseAddress = new Uri(genericurl);

                client.DefaultRequestHeaders
                      .Accept
                      .Add(new MediaTypeWithQualityHeaderValue("application/json"));//ACCEPT header

                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/finalizarAgenda");
                // idAgenda is quoted like the other ids, so the service receives it as text.
                request.Content = new StringContent("{\"IdEmpresa\":\"" + IdEmpresa + "\","
                                                    + "\"hashLogin\":\"" + Hash + "\","
                                                    + "\"idAgenda\":" + JsonConvert.ToString(idAgenda) + "}",
                                                    Encoding.UTF8, "application/json");//CONTENT-TYPE header

                client.DefaultRequestHeaders
                      .Add("Accept", "application/json");//ADD header

                HttpResponseMessage response = await client.SendAsync(request);
                string resposta;
                Dictionary<string, string> valores = JsonConvert.DeserializeObject<Dictionary<string, string>>(await response.Content.ReadAsStringAsync());
                valores.TryGetValue("d", out resposta);
                resposta = resposta.Replace("\\r", "\r");
                resposta = resposta.Replace("\\n", "\n");
                resposta = resposta.Replace("\\", "");

                // As in setAgenda, only a "true" answer means the appointment was closed.
                return resposta == "true";
            }
            catch (Exception e)
            {
                // Any exception is swallowed here, and the caller only sees false.
                return false;
            }
        }

        // OBTER AVISOS
        public async Task<bool> getAvisos(string pagina)
        {
            // Fetches the notices for a page name and rebuilds Global.avisos from them. Unlike the
            // other calls, it uses a fixed service address and sends no company id or login hash.
            try
            {
                HttpClient client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(30);
                // genericurl is not used here, so this call goes to that fixed host whatever the
                // other calls are configured with.
                client.BaseAddress = new Uri("http://service.example/controlpanel.asmx");

                client.DefaultRequestHeaders
                      .Accept
                      .Add(new MediaTypeWithQualityHeaderValue("application/json"));//ACCEPT header

                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "/getMensagemLogin");
                // The body has a single field, pagina, quoted and escaped by JsonConvert.ToString.
                request.Content = new StringContent("{\"pagina\":" + JsonConvert.ToString(pagina) + "}",
                                                    Encoding.UTF8, "application/json");//CONTENT-TYPE header

                client.DefaultRequestHeaders
                      .Add("Accept", "application/json");//ADD header

                HttpResponseMessage response = await client.SendAsync(request);
                string resposta;
                Dictionary<string, string> valores = JsonConvert.DeserializeObject<Dictionary<string, string>>(await response.Content.ReadAsStringAsync());
                valores.TryGetValue("d", out resposta);

                // As in the agenda load, "d" holds a JSON array of flat objects whose values are
                // read as strings.
                List<Dictionary<string, String>> itens = JsonConvert.DeserializeObject<List<Dictionary<string, String>>>(resposta);

                // The previous notices are dropped before any item is read, so a failure later in
                // the loop leaves only the notices already added.
                Global.avisos = new List<Aviso>();

                for (var i = 0; i < itens.Count; i++)
                {
                    Dictionary<string, String> item = itens[i];

                    Aviso novoAviso = new Aviso();

                    String id;
                    item.TryGetValue("id", out id);

                    String data;
                    item.TryGetValue("data", out data);

                    String dataI;
                    // The keys dataINICIO and dataFIM must match the reply's capitalisation
                    // exactly, because lookups on the deserialized dictionary are case-sensitive.
                    item.TryGetValue("dataINICIO", out dataI);

                    String dataF;
                    item.TryGetValue("dataFIM", out dataF);

                    String assunto;
                    item.TryGetValue("assunto", out assunto);

                    String prioridade;
                    item.TryGetValue("prioridade", out prioridade);

                    String texto;
                    item.TryGetValue("texto", out texto);

                    // Every field here is dereferenced with ToString. An item that lacks any of
                    // the seven keys, or holds null in one, throws, stops the loop and makes the
                    // method return false.
                    novoAviso.Id = id.ToString();
                    novoAviso.Data = data.ToString();
                    novoAviso.DataIni = dataI.ToString();
                    novoAviso.DataFim = dataF.ToString();
                    novoAviso.Assunto = assunto.ToString();
                    novoAviso.Prioridade = prioridade.ToString();
                    novoAviso.Texto = texto.ToString();


                    // Notices keep the order in which the service sent them.
                    Global.avisos.Add(novoAviso);
                }

                // An empty array still returns true and leaves Global.avisos as an empty list.
                return true;
            }
            catch (Exception e)
            {
                // Network, timeout and parse failures all give false, with Global.avisos as it
                // stood when the exception was thrown.
                return false;
            }
        }
    }
}
