/*
 * Wraps the remote service's methods for fetching and changing orders, leads and messages, each as
 * a static async call that returns true or false. Every call builds its own HttpClient, posts a
 * JSON body that carries the company id and login hash with each value quoted by JsonStringValue,
 * and reads the service's reply from the "d" member of the response object. The three list calls
 * decode "d" as an array whose last element is a paging marker, append every other element to a
 * Global list and set the shared Global.haMais flag from that marker. The write calls only check
 * the text of "d" for success. Every exception, timeouts and network errors included, is caught
 * and reported as false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using Xamarin.Forms;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Newtonsoft.Json;
using FFImageLoading.Forms;

namespace CyroTix
{
    public partial class WebCalls
    {
		/// <summary>
		/// Loads one page of orders into Global.pedidos and sets Global.haMais to whether the
		/// server has another page; pagina is passed through as text, and a caller asks for the
		/// next page by passing the following number.
		/// </summary>
		public static async Task<bool> getPedidosLista2Vs(string pagina = "1")
        {
            try
            {
                // A fresh client with a 30-second limit is made for every call; running past the
                // limit raises an exception that the outer catch turns into false.
                var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(30);
                client.BaseAddress = new Uri(genericurl);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                var request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getPedidosInformacaoLista2Vs");
                // Each value goes through JsonStringValue, so IdEmpresa and pagina are sent as
                // quoted JSON strings rather than numbers, and quotes or backslashes in them are
                // escaped.
                request.Content = new StringContent("{\"IdEmpresa\":" + JsonStringValue(IdEmpresa) + ",\"hashLogin\":" + JsonStringValue(Hash) + ",\"pagina\":" + JsonStringValue(pagina) + ",\"idioma\":" + JsonStringValue(Global.language) + "}",
                        Encoding.UTF8, "application/json");

                // Default headers are merged into the request when SendAsync runs, so adding this
                // after the request was built still affects it.
                client.DefaultRequestHeaders.Add("Accept", "application/json");
                var response = await client.SendAsync(request);

                // The HTTP status is not checked; an error reply is parsed like any other, and it
                // fails only if its body lacks the expected shape.
                var stringCalls = await response.Content.ReadAsStringAsync();
                // A missing "d" leaves responseText null, and the following parse throws into
                // the catch below, so the method returns false.
                Dictionary<string, string> JSONdata = JsonConvert.DeserializeObject<Dictionary<string,string>>(stringCalls);
                string responseText;
                JSONdata.TryGetValue("d", out responseText);
                // The "d" member is a JSON string that itself holds the JSON array.

                var root = JsonConvert.DeserializeObject<List<Dictionary<string,string>>>(responseText);
                    // The bound stops one short because the last element is the paging marker, not
                    // an order. For example, 21 elements give 20 orders, and element 20 is read
                    // for showNextPage. An empty array skips the loop, and root[-1] below then
                    // throws, so the call returns false.
                    for(int i = 0; i <(root.Count)-1; i++)
                    {
                        Dictionary<string, string> dict = root[i];

                        Pedido p = new Pedido();

                        string s;
                        // The "id" value is required: s.ToString() throws when it is missing,
                        // which ends the whole call with false, while orders already added by
                        // earlier passes stay in Global.pedidos.
                        dict.TryGetValue("id", out s);

                        string readStatus;
                        string data;
                        dict.TryGetValue("data", out data);
                        string refImovel;
                        dict.TryGetValue("refImovel", out refImovel);

                        string tipo;
                        dict.TryGetValue("tipo", out tipo);

                        string cliente;
                        dict.TryGetValue("nomeCliente", out cliente);

                        string message;
                        dict.TryGetValue("mensagem", out message);

                        string mediaURL;
                        dict.TryGetValue("imovelFoto", out mediaURL);

                        string titulo;
                        dict.TryGetValue("imovelTitulo", out titulo);

                        string local;
                        dict.TryGetValue("imovelLocalizacao", out local);

                        string preco;
                        dict.TryGetValue("precoImovel", out preco);

                        string email;
                        dict.TryGetValue("nomeEmail", out email);

                        string telef;
                        dict.TryGetValue("nomeTelefone", out telef);

                        string origem;
                        dict.TryGetValue("origem", out origem);
                		dict.TryGetValue("lido", out readStatus);

                    p.Id = s.ToString();
                    try
                    {
                        // A value "X Y" gives Data "X" and Hora "Y". A value with no space, or no
                        // "data" at all, throws inside this try. Because Hora is assigned first,
                        // both fields are then left unset, and the order is still kept.
                        string[] words = data.Split(' ');
                        p.Hora = words[1];
                        p.Data = words[0];
                    }
                    catch
                    {

                    }
                    // refImovel, tipo and nomeCliente must be present, since ToString on null
                    // throws. The other fields are copied as they are and may be null.
                    p.RefImovel = refImovel.ToString();
                    p.Tipo = tipo.ToString();
                    // With tipo "T" and refImovel "R", TipoRef becomes "T - R".
                    p.TipoRef = (tipo.ToString()) + " - " + (refImovel.ToString());
                    p.NomeCliente = cliente.ToString();
                    p.Mensagem = message;
                    p.ImovelFoto = mediaURL;
                    p.ImovelTitulo = titulo;
                    p.ImovelLocalizacao = local;
                    p.Preco = preco;
                    p.NomeEmail = email;
                    p.NomeTelef = telef;
                    p.Origem = origem;

                    // Only the exact text "false" marks the order unread; null, "False", "0" or
                    // any other value counts as read.
                    if (readStatus == "false")
                    {
                        p.Lido = false;
                    }
                    else
                    {
                        p.Lido = true;
                    }

                    // Orders are only appended here; nothing in this method clears the list, so
                    // loading page 1 again into a list that already holds it would add the same
                    // orders twice.
                    Global.pedidos.Add(p);
                }

                string temMais;
                // A marker without "showNextPage" leaves temMais null, so the comparison below
                // throws and the call returns false after this page's orders were already added.
                root[root.Count-1].TryGetValue("showNextPage", out temMais);

                // Only "1" means another page exists. Global.haMais is shared by all three list
                // calls, so it always reflects whichever of them finished last.
                if(temMais.ToString() == "1")
                {
                    Global.haMais = true;
                }else{
                    Global.haMais = false;
                }

                return true;

            }
            catch (Exception)
            {
                // The caller gets no reason for the failure; a timeout, a network error, malformed
                // JSON and a missing required field all look the same.
                return false;
            }
        }

		/// <summary>
		/// Loads one page of leads into Global.leads and sets the shared Global.haMais flag, using
		/// the same array layout and paging marker as the order list.
		/// </summary>
		public static async Task<bool> getLeadsLista2Vs(string pagina = "1")
        {
            try
            {
                var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(30);
                client.BaseAddress = new Uri(genericurl);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                var request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getLeadsLista2Vs");
                request.Content = new StringContent("{\"IdEmpresa\":" + JsonStringValue(IdEmpresa) + ",\"hashLogin\":" + JsonStringValue(Hash) + ",\"idioma\":" + JsonStringValue(Global.language) + ",\"pagina\":" + JsonStringValue(pagina) + "}",
                        Encoding.UTF8, "application/json");

                client.DefaultRequestHeaders.Add("Accept", "application/json");
                var response = await client.SendAsync(request);

                var stringCalls = await response.Content.ReadAsStringAsync();
                Dictionary<string, string> JSONdata = JsonConvert.DeserializeObject<Dictionary<string,string>>(stringCalls);
                string responseText;
                JSONdata.TryGetValue("d", out responseText);

                var root = JsonConvert.DeserializeObject<List<Dictionary<string,string>>>(responseText);

                // As with orders, the final element is the paging marker and is skipped here.
                for(int i = 0; i <(root.Count)-1; i++)
                {
                    Dictionary<string, string> dict = root[i];

                    Lead p = new Lead();

                    string s;
                    dict.TryGetValue("id", out s);

                    string readStatus;
                    string data;
                    dict.TryGetValue("data", out data);
                    string refImovel;
                    dict.TryGetValue("refImovel", out refImovel);

                    string tipo;
                    dict.TryGetValue("tipo", out tipo);

                    string cliente;
                    dict.TryGetValue("nomeCliente", out cliente);

                    string message;
                    dict.TryGetValue("mensagem", out message);

                    string mediaURL;
                    dict.TryGetValue("imovelFoto", out mediaURL);

                    string titulo;
                    dict.TryGetValue("imovelTitulo", out titulo);

                    string local;
                    dict.TryGetValue("imovelLocalizacao", out local);

                    string preco;
                    dict.TryGetValue("precoImovel", out preco);

                    string email;
                    dict.TryGetValue("nomeEmail", out email);

                    string telef;
                    dict.TryGetValue("nomeTelefone", out telef);
                    // Unlike orders, leads carry no "origem" but add the fields of the person the
                    // lead is assigned to.
                    dict.TryGetValue("lido", out readStatus);

					string nomeAngariador;
					// nomeAngariador and idAngariador are copied without ToString, so a lead
					// without them is kept with null values.
					dict.TryGetValue("nomeAngariador", out nomeAngariador);

					string idAngariador;
					dict.TryGetValue("idAngariador", out idAngariador);
					// id, refImovel, tipo and nomeCliente are required here as well; a null in any
					// of them throws and fails the whole page.
					p.Id = s.ToString();
                    try
                    {
                        string[] words = data.Split(' ');
                        p.Hora = words[1];
                        p.Data = words[0];
                    }
                    catch
                    {

                    }
                    p.RefImovel = refImovel.ToString();
                    p.Tipo = tipo.ToString();
                    p.TipoRef = (tipo.ToString()) + " - " + (refImovel.ToString());
                    p.NomeCliente = cliente.ToString();
                    p.Mensagem = message;
                    p.ImovelFoto = mediaURL;
                    p.ImovelTitulo = titulo;
                    p.ImovelLocalizacao = local;
                    p.Preco = preco;
                    p.NomeEmail = email;
                    p.NomeTelef = telef;
					p.NomeAngariador = nomeAngariador;
					p.IdAngariador = idAngariador;

                    if (readStatus == "false")
                    {
                        p.Lido = false;
                    }
                    else
                    {
                        p.Lido = true;
                    }

                    // Appended only, as with orders; leads added before a later failure remain in
                    // the list.
                    Global.leads.Add(p);
                }

                string temMais;
                // The marker element is read the same way, and a missing marker or missing key
                // ends with false.
                root[root.Count-1].TryGetValue("showNextPage", out temMais);

                if(temMais.ToString() == "1")
                {
                    Global.haMais = true;
                }else{
                    Global.haMais = false;
                }

                return true;

            }
            catch (Exception)
            {
                return false;
            }
        }

		/// <summary>
        /// setLead
        /// </summary>
        /// <returns>Success or not</returns>
        public static async Task<bool> setLead(string origem, string anuncio, string interesse, string entidade, string nome, string telef, string email, string morada, string cli, string prop, string prom, string imovel, string empreendimento, string observacoes, string atribuicao, string avisar, string idexistente, string idioma)
        {
            // Creates or submits a lead with every argument sent as a JSON string. The result is
            // true when the "d" text of the reply contains "true".
            try
            {
                var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(30);
                client.BaseAddress = new Uri(genericurl);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                var request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/setLead");
				// Flags such as cli, prop, prom and avisar are sent in whatever text form the
				// caller passes; nothing here converts them to booleans.
				request.Content = new StringContent("{\"IdEmpresa\":" + JsonStringValue(IdEmpresa) + ",\"hashLogin\":" + JsonStringValue(Hash) + ",\"idLeadOrigem\":" + JsonStringValue(origem) + ",\"idLeadAnuncio\":" + JsonStringValue(anuncio) + ",\"idLeadInteresse\":" + JsonStringValue(interesse) + ",\"idEntidade\":" + JsonStringValue(entidade) + ",\"nome\":" + JsonStringValue(nome) + ",\"telefone\":" + JsonStringValue(telef) + ",\"email\":" + JsonStringValue(email) + ",\"morada\":" + JsonStringValue(morada) + ",\"isCliente\":" + JsonStringValue(cli) + ",\"isProprietario\":" + JsonStringValue(prop) + ",\"isPromotor\":" + JsonStringValue(prom) + ",\"idImovel\":" + JsonStringValue(imovel) + ",\"idEmpreendimento\":" + JsonStringValue(empreendimento) + ",\"Obs\":" + JsonStringValue(observacoes) + ",\"idAngaridorAtribuirLead\":" + JsonStringValue(atribuicao) + ",\"avisarAngariadorEmail\":" + JsonStringValue(avisar) + ",\"idEntidadeExiste\":" + JsonStringValue(idexistente) + ",\"idioma\":" + JsonStringValue(idioma) + "}",
                    Encoding.UTF8, "application/json");

                client.DefaultRequestHeaders.Add("Accept", "application/json");
                /// Get response
                var response = await client.SendAsync(request);
                
                var stringData = await response.Content.ReadAsStringAsync();
                Dictionary<string, string> JSONdata = JsonConvert.DeserializeObject<Dictionary<string,string>>(stringData);
                string responseText;
                JSONdata.TryGetValue("d", out responseText);
                // The literal sequences backslash-r and backslash-n become real line breaks before
                // the remaining backslashes are removed. Removing the backslashes first would
                // leave stray "r" and "n" letters. A missing "d" makes responseText null, and
                // Replace throws into the catch.
                responseText = responseText.Replace("\\r", "\r");
                responseText = responseText.Replace("\\n", "\n");
                responseText = responseText.Replace("\\", "");

                // This is a substring test, so a longer reply such as a quoted "true" or a
                // sentence that includes the word counts as success, and any reply without it
                // counts as failure.
                if(responseText.Contains("true"))
                {
                    return true;
                    
                }else{
                    return false;
                }
            }catch(Exception)
            {
                return false;
            }
        }

		/// <summary>
        /// reatribuirLead
        /// </summary>
        /// <returns>Success or not</returns>
        public static async Task<bool> reatribuirLead(string idLead, string idNewAngariador, string mudaAngariadorCliente)
        {
            // Moves a lead to another person by id. Success is decided the same way as in setLead,
            // by looking for "true" in the cleaned "d" text.
            try
            {
                var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(30);
                client.BaseAddress = new Uri(genericurl);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                var request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/reatribuirLead");
                // mudaAngariadorCliente is passed as text alongside the two ids.
                request.Content = new StringContent("{\"IdEmpresa\":" + JsonStringValue(IdEmpresa) + ",\"hashLogin\":" + JsonStringValue(Hash) + ",\"idLead\":" + JsonStringValue(idLead) + ",\"idNewAngariador\":" + JsonStringValue(idNewAngariador) + ",\"mudaAngariadorCliente\":" + JsonStringValue(mudaAngariadorCliente) + "}",
                    Encoding.UTF8, "application/json");

                client.DefaultRequestHeaders.Add("Accept", "application/json");
                /// Get response
                var response = await client.SendAsync(request);
                
                var stringData = await response.Content.ReadAsStringAsync();
                Dictionary<string, string> JSONdata = JsonConvert.DeserializeObject<Dictionary<string,string>>(stringData);
                string responseText;
                JSONdata.TryGetValue("d", out responseText);
                responseText = responseText.Replace("\\r", "\r");
                responseText = responseText.Replace("\\n", "\n");
                responseText = responseText.Replace("\\", "");

                if(responseText.Contains("true"))
                {
                    return true;
                    
                }else{
                    return false;
                }
            }catch(Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Loads one page of messages into Global.mensagens and sets Global.haMais from the
        /// trailing paging marker, like the order and lead lists.
        /// </summary>
        public static async Task<bool> getMensagensLista(string pagina = "1"){
            try
            {
                var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(30);
                client.BaseAddress = new Uri(genericurl);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                var request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getMensagensLista");
                // Unlike the order and lead lists, this body sends no idioma field.
                request.Content = new StringContent("{\"IdEmpresa\":" + JsonStringValue(IdEmpresa) + ",\"hashLogin\":" + JsonStringValue(Hash) + ",\"pagina\":" + JsonStringValue(pagina) + "}",
                        Encoding.UTF8, "application/json");

                client.DefaultRequestHeaders.Add("Accept", "application/json");

                var response = await client.SendAsync(request);

                var stringMessages = await response.Content.ReadAsStringAsync();
                Dictionary<string, string> JSONdata = JsonConvert.DeserializeObject<Dictionary<string,string>>(stringMessages);
                string responseText;
                JSONdata.TryGetValue("d", out responseText);

				var root = JsonConvert.DeserializeObject<List<Dictionary<string,string>>>(responseText);
                // The last array element is again the paging marker and is not turned into a
                // message.
                for(int i = 0; i <(root.Count) - 1; i++)
                {
                    Dictionary<string, string> dict = root[i];

                    Mensagem m = new Mensagem();
                    string s;
                    dict.TryGetValue("id", out s);

                    string assunto;
                    dict.TryGetValue("assunto", out assunto);

                    string IdEnviado;
                    dict.TryGetValue("idEnviado", out IdEnviado);

                    string NomeEnviado;
                    dict.TryGetValue("nomeEnviado", out NomeEnviado);

                    string message;
                    dict.TryGetValue("mensagem", out message);

                    string data;
                    dict.TryGetValue("data", out data);
					
					string cliente;
                    dict.TryGetValue("nomeEntidade", out cliente);

					string refImovel;
                    // The "refImovel" value is stored in Imovel.
                    dict.TryGetValue("refImovel", out refImovel);

                    string readStatus;
                    dict.TryGetValue("lido", out readStatus);

                    string IdEntidade;
                    dict.TryGetValue("idEntidade", out IdEntidade);

                    string IdImovel;
                    dict.TryGetValue("idImovel", out IdImovel);

                    string TipoEntidade;
                    dict.TryGetValue("tipoEntidade", out TipoEntidade);

                    string editCliente;
                    dict.TryGetValue("editEntidade", out editCliente);

                    string editImovel;
                    dict.TryGetValue("editImovel", out editImovel);

                    // This default is always overwritten by the lido check further down.
                    m.Lido = false;
                    m.Id = s.ToString();
                    try
                    {
                        string[] words = data.Split(' ');
                        m.Hora = words[1];
                        m.Data = words[0];
                    }
                    catch
                    {

                    }
                    // assunto, idEnviado, nomeEnviado, idEntidade, idImovel, editEntidade,
                    // editImovel and tipoEntidade must all be present; any null among them fails
                    // the whole call. mensagem, refImovel and nomeEntidade may be null.
                    m.Assunto = assunto.ToString();
                    m.IdEnviado = IdEnviado.ToString();
                    /// Set this for easy of identification of who sent the Mensagem
                    m.NomeEnviado = NomeEnviado.ToString();
                    m.Message = message;
                    m.Imovel = refImovel;
                    m.Cliente = cliente;
                    m.IdCliente = IdEntidade.ToString();
                    m.IdImovel = IdImovel.ToString();

                    m.EditCliente = editCliente.ToString();
                    m.EditImovel = editImovel.ToString();
                    m.TipoCliente = TipoEntidade.ToString();

                    // Read status follows the same rule as orders: only the exact text "false"
                    // gives unread.
                    if (readStatus == "false")
                    {
                        m.Lido = false;
                    }
                    else
                    {
                        m.Lido = true;
                    }

                    // Messages are appended; earlier pages and any messages added before a failure
                    // stay in the list.
                    Global.mensagens.Add(m);
                }

                string temMais;
                // A page without a marker element or without "showNextPage" throws here, and the
                // call returns false.
                root[root.Count -1 ].TryGetValue("showNextPage", out temMais);

                if(temMais.ToString() == "1")
                {
                    Global.haMais = true;
                }else{
                    Global.haMais = false;
                }

                return true; 

            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// Sends a message built from the given recipients, property, entity, subject and text.
        /// messageId is forwarded as text with the rest.
        /// </summary>
        public static async Task<bool> sendCustomMessage(string destinatarios, string imovel, string entidade, string assunto, string texto, string messageId)
        {
            try
            {
                var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(30);
                client.BaseAddress = new Uri(genericurl);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                var request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/sendCustomMessage");
                request.Content = new StringContent("{\"IdEmpresa\":" + JsonStringValue(IdEmpresa) + ",\"hashLogin\":" + JsonStringValue(Hash) + ",\"destinatarios\":" + JsonStringValue(destinatarios) + ",\"imovel\":" + JsonStringValue(imovel) + ",\"entidade\":" + JsonStringValue(entidade) + ",\"assunto\":" + JsonStringValue(assunto) + ",\"mensagem\":" + JsonStringValue(texto) + ",\"messageId\":" + JsonStringValue(messageId) + "}",
                        Encoding.UTF8, "application/json");

                client.DefaultRequestHeaders.Add("Accept", "application/json");

                var response = await client.SendAsync(request);

                var stringData = await response.Content.ReadAsStringAsync();
                Dictionary<string, string> JSONdata = JsonConvert.DeserializeObject<Dictionary<string,string>>(stringData);
                string responseText;
                // No unescaping is done here, unlike setLead and reatribuirLead, so the comparison
                // below sees "d" exactly as the server sent it.
                JSONdata.TryGetValue("d", out responseText);

                // Only a "true" answer means the message was sent. A refusal, or an error status
                // whose body has no "d", gives false, as does a network failure or timeout.
                return responseText == "true";
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Turns any value into a quoted, escaped JSON string literal. For example, 5 becomes "5",
        /// and a value holding a double quote gets that quote escaped. Convert.ToString gives an
        /// empty string for null, and the ?? adds a further fallback, so null is sent as "".
        /// </summary>
        private static string JsonStringValue(object value)
        {
            return JsonConvert.ToString(Convert.ToString(value) ?? "");
        }


    }
}
