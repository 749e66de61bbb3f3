/*
 * These WebCalls members post JSON requests to a web service at genericurl to save a room's
 * details, load a property's agents, link an agent to a property and upload a photo. Each call
 * builds its own HttpClient with a 30-second timeout and serializes a flat string dictionary that
 * always carries WebCalls.IdEmpresa and WebCalls.Hash. Each then reads the "d" field of the reply.
 * The setters return true only when "d" comes back as the text "true", while the loader fills
 * Global.angList. Any exception, including a timeout or a missing "d", is swallowed and becomes
 * false.
 */
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Net.Http.Headers;
using Xamarin.Forms;
using Plugin.Media.Abstractions;

namespace CyroTix
{
    public partial class WebCalls
    {
        /// <summary>
        /// Four possible outcomes of a login attempt; none of the methods in this file return it.
        /// </summary>
        public enum ResultadoLogin
        {
            AutenticacaoOk,
            AutenticacaoFalhou,
            VendedorInativo,
            ErroServidor
        }

        /// <summary>
        /// Saves one room's fields for a property, with flag sent as flgAcao; returns true only on
        /// an exact "true" answer.
        /// </summary>
        public async Task<bool> setDivisaoDetails(string idimovel, string iddivisao, string area, string pavimento, string parede, string tecto, string obs, string flag)
        {
            try
            {
                using var httpClient = new HttpClient();
                httpClient.Timeout = TimeSpan.FromSeconds(30);
                // genericurl must be an absolute URI, otherwise the Uri constructor throws and the
                // catch returns false.
                httpClient.BaseAddress = new Uri(genericurl);

                httpClient.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));
    

                using HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/setEditDivisoes");
                // Every value goes through Texto, so a null argument is sent as an empty string
                // rather than JSON null.
                request.Content = new StringContent(JsonConvert.SerializeObject(new Dictionary<string, string>
                {
                    { "IdEmpresa", Texto(WebCalls.IdEmpresa) },
                    { "hashLogin", Texto(WebCalls.Hash) },
                    { "idImovel", Texto(idimovel) },
                    { "idDivisao", Texto(iddivisao) },
                    { "area", Texto(area) },
                    { "pavimento", Texto(pavimento) },
                    { "parede", Texto(parede) },
                    { "tecto", Texto(tecto) },
                    { "obs", Texto(obs) },
                    { "flgAcao", Texto(flag) }
                }), Encoding.UTF8, "application/json");//CONTENT-TYPE header

                httpClient.DefaultRequestHeaders.Add(@"Accept", "application/json");

                // SendAsync does not throw on an error status code, so an error page still reaches
                // the parsing below; a body that is not a JSON object of strings makes
                // DeserializeObject throw, giving false.
                using var response = await httpClient.SendAsync(request);

                string jsonString = await response.Content.ReadAsStringAsync();

                string isOkay;

                // ASMX JSON services wrap their return value in a "d" property, which is why only
                // that key is read.
                var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonString);

                dict.TryGetValue("d", out isOkay);

                // If "d" is missing, isOkay stays null and Replace throws, which the catch turns
                // into false.
                isOkay = isOkay.Replace(@"\r", "\r");
                isOkay = isOkay.Replace(@"\n", "\n");
                // After the escaped \r and \n become real control characters, every remaining
                // backslash is removed, so an escaped answer such as \"true\" is reduced to "true"
                // before the check.
                isOkay = isOkay.Replace(@"\", "");

                // The comparison is exact and case-sensitive: "True" or "true " with a trailing
                // space gives false.
                if (isOkay == "true")
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        /// <summary>
        /// Fetches the agents linked to a property and stores them in Global.angList; the bool only
        /// reports whether the call and parsing got through.
        /// </summary>
        public async Task<bool> getAngariadoresImovel(string idimovel)
        {
            try
            {
                using var httpClient = new HttpClient();
                httpClient.Timeout = TimeSpan.FromSeconds(30);
                httpClient.BaseAddress = new Uri(genericurl);

                httpClient.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));

                using HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/getEditAngariadoresImovel");
                request.Content = new StringContent(JsonConvert.SerializeObject(new Dictionary<string, string>
                {
                    { "IdEmpresa", Texto(WebCalls.IdEmpresa) },
                    { "hashLogin", Texto(WebCalls.Hash) },
                    { "idImovel", Texto(idimovel) }
                }), Encoding.UTF8, "application/json");//CONTENT-TYPE header

                httpClient.DefaultRequestHeaders.Add(@"Accept", "application/json");

                using var response = await httpClient.SendAsync(request);

                string jsonString = await response.Content.ReadAsStringAsync();

                string d;

                var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonString);

                // Here "d" holds a JSON array encoded as a string, so it is parsed a second time
                // below.
                dict.TryGetValue("d", out d);

                // If "d" is missing or is not a JSON array of objects, this throws and the method
                // returns false before Global.angList is touched, so the previous list stays in
                // place.
                var list = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(d);

                // The shared list is replaced with a fresh one and filled in place, so readers of
                // Global.angList see only this call's agents.
                Global.angList = new List<Angariador>();

                for (var i = 0; i < list.Count; i++)
                {
                    var dict2 = list[i];

                    string id;
                    // A key absent from an item leaves its variable null, and that null is passed
                    // on to the Angariador constructor.
                    dict2.TryGetValue("id", out id);

                    string nome;
                    dict2.TryGetValue("nome", out nome);

                    string email;
                    dict2.TryGetValue("email", out email);

                    string telef;
                    dict2.TryGetValue("telef", out telef);

                    string foto;
                    dict2.TryGetValue("foto", out foto);

                    Angariador ad = new Angariador(id, nome, email, telef, foto);

                    // Add the items to the collections
                    Global.angList.Add(ad);
                }

                // An empty array still returns true, leaving Global.angList empty rather than
                // null.
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        /// <summary>
        /// Sends a property id, agent id and action flag; success follows the same exact "true"
        /// rule as setDivisaoDetails.
        /// </summary>
        public async Task<bool> setAngariadorImovel(string idimovel, string idAng, string flag)
        {
            try
            {
                using var httpClient = new HttpClient();
                httpClient.Timeout = TimeSpan.FromSeconds(30);
                httpClient.BaseAddress = new Uri(genericurl);

                httpClient.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));

                using HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/setEditAngariadoresImovel");
                request.Content = new StringContent(JsonConvert.SerializeObject(new Dictionary<string, string>
                {
                    { "IdEmpresa", Texto(WebCalls.IdEmpresa) },
                    { "hashLogin", Texto(WebCalls.Hash) },
                    { "idImovel", Texto(idimovel) },
                    { "idAngariador", Texto(idAng) },
                    { "flgAcao", Texto(flag) }
                }), Encoding.UTF8, "application/json");//CONTENT-TYPE header

                httpClient.DefaultRequestHeaders.Add(@"Accept", "application/json");

                using var response = await httpClient.SendAsync(request);

                string jsonString = await response.Content.ReadAsStringAsync();

                string isOkay;

                var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonString);

                dict.TryGetValue("d", out isOkay);

                isOkay = isOkay.Replace(@"\r", "\r");
                isOkay = isOkay.Replace(@"\n", "\n");
                isOkay = isOkay.Replace(@"\", "");

                if (isOkay == "true")
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        /// <summary>
        /// Uploads one photo as Base64 inside the JSON body. As in the methods above, only a "true"
        /// answer is success; a timeout, network error or missing result gives false.
        /// </summary>
        public async Task<bool> setImg(byte[] img, string idimovel)
        {
            try
            {
                using var httpClient = new HttpClient();
                httpClient.Timeout = TimeSpan.FromSeconds(30);
                httpClient.BaseAddress = new Uri(genericurl);

                // Base64 grows the data by about a third, so a 300,000-byte photo becomes a
                // 400,000-character string; a null img throws here and gives false.
                var base64img = System.Convert.ToBase64String(img);

                using HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/setEditImagem");
                request.Content = new StringContent(JsonConvert.SerializeObject(new Dictionary<string, string>
                {
                    { "IdEmpresa", Texto(WebCalls.IdEmpresa) },
                    { "hashLogin", Texto(WebCalls.Hash) },
                    { "idImovel", Texto(idimovel) },
                    { "imgBase64", Texto(base64img) }
                }), Encoding.UTF8, "application/json");//CONTENT-TYPE header

                httpClient.DefaultRequestHeaders.Add(@"Accept", "application/json");

                using var response = await httpClient.SendAsync(request);

                string jsonString = await response.Content.ReadAsStringAsync();

                string isOkay;

                var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonString);

                dict.TryGetValue("d", out isOkay);

                // Unlike the other setters, only backslashes are stripped here; escaped \r and \n
                // are not converted first.
                isOkay = isOkay.Replace(@"\", "");

                if (isOkay == "true")
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Turns any value into text for the request dictionaries: null gives "", anything else its
        /// ToString result.
        /// </summary>
        private static string Texto(object valor)
        {
            return valor == null ? "" : valor.ToString();
        }

    }
}
