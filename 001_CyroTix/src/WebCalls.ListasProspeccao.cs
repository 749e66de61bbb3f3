/*
 * Calls the server's asmx operations and turns the JSON replies into app data. Lookup lists go to
 * the local database or Global lists, and detail calls fill Global.thisImovel or
 * EntidadeDetalheProspeccaoPage.thisProprietario. Paged owner lists fill Global.entidades and
 * Global.haMais. Every request goes through EnviarPedido, which adds the company id and login hash
 * and returns the "d" text. Reads parse that text again with JArray or JObject, while writes go
 * through EnviarAlteracao and succeed only on "true". Every public method turns any exception into
 * false, so callers check the bool and then read the shared static fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CyroTix
{
    public partial class WebCalls
    {
        /// <summary>
        /// Posts op with the credentials and the given name/value pairs and returns the "d" text,
        /// which reading the reply has already unescaped. Throws on any failure; the callers turn that into false.
        /// </summary>
        private async Task<string> EnviarPedido(string op, params string[] campos)
        {
            // A new client is made for each call; a reply slower than 30 seconds cancels the send,
            // and the caller turns that into false.
            var httpClient = new HttpClient();
            httpClient.Timeout = TimeSpan.FromSeconds(30);
            httpClient.BaseAddress = new Uri(genericurl);
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // Every value, the credentials included, passes through Texto before it goes into the
            // body.
            var corpo = new Dictionary<string, string> { { "IdEmpresa", Texto(IdEmpresa) }, { "hashLogin", Texto(Hash) } };
            // campos is read as name, value pairs, and an odd name left at the end is dropped;
            // e.g. ("idImovel", "7", "idioma") sends only idImovel. A pair reusing a key,
            // IdEmpresa or hashLogin included, overwrites it.
            for (int i = 0; i + 1 < campos.Length; i += 2)
            {
                corpo[campos[i]] = Texto(campos[i + 1]);
            }
            // The path starts with "/", so it replaces any path in genericurl and resolves from
            // the host root.
            var request = new HttpRequestMessage(HttpMethod.Post, "/jalviroM.asmx/" + op);
            request.Content = new StringContent(JsonConvert.SerializeObject(corpo), Encoding.UTF8, "application/json");
            // The status code is not checked: an error body that is not a JSON object makes the
            // deserialize throw, and an object without "d" gives null.
            var response = await httpClient.SendAsync(request);
            string d;
            // The reply is read as a flat string map, so the payload in "d" stays text that
            // callers must parse a second time.
            JsonConvert.DeserializeObject<Dictionary<string, string>>(await response.Content.ReadAsStringAsync()).TryGetValue("d", out d);
            return d;
        }

        private async Task<bool> EnviarAlteracao(string op, params string[] campos)
        {
            try
            {
                // Only the exact text "true" counts; a null "d", "True" or "1" gives false.
                return await EnviarPedido(op, campos) == "true";
            }
            catch (Exception ex)
            {
                // Network errors, timeouts and parse errors all end here as false, with nothing
                // logged.
                return false;
            }
        }

        /// <summary>
        /// Reads a lookup list (id, nome, nome_pt/en/es/fr) into cache rows of type T.
        /// </summary>
        private async Task<List<T>> ListaAux<T>(string op)
        {
            // Renames the server keys to MyId, Nome and NomePT/EN/ES/FR, so that ToObject can map
            // them by property name onto T. A null or non-array "d" makes Parse throw, which the
            // caller turns into false.
            return JArray.Parse(await EnviarPedido(op)).Select(t => new JObject
            {
                ["MyId"] = t["id"],
                ["Nome"] = t["nome"],
                ["NomePT"] = t["nome_pt"],
                ["NomeEN"] = t["nome_en"],
                ["NomeES"] = t["nome_es"],
                ["NomeFR"] = t["nome_fr"]
            }.ToObject<T>()).ToList();
        }

        public async Task<bool> GetEstados()
        {
            try
            {
                // This loader and the seven below write the list straight to the database with no
                // row count check, unlike GetOrigens.
                Global.database.AddAllEstados(await ListaAux<EstadoCache>("getListaAuxEstados"));
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public async Task<bool> GetEstadoNegocios()
        {
            try
            {
                Global.database.AddAllNegocios(await ListaAux<NegocioCache>("getListaAuxEstadosNegocio"));
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public async Task<bool> GetTipos()
        {
            try
            {
                Global.database.AddAllImovelTipos(await ListaAux<ImovelTiposCache>("getListaAuxTipos"));
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public async Task<bool> GetTipologias()
        {
            try
            {
                Global.database.AddAllTipologias(await ListaAux<ImovelTipologiasCache>("getListaAuxTipologias"));
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public async Task<bool> GetAccoes()
        {
            try
            {
                Global.database.AddAllAccoes(await ListaAux<AccaoCache>("getListaAuxTiposAccao"));
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public async Task<bool> GetDivisoes()
        {
            try
            {
                Global.database.AddAllDivisoes(await ListaAux<DivisaoCache>("getListaAuxDivisoes"));
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public async Task<bool> GetEmpreendimentos()
        {
            try
            {
                Global.database.AddAllEmpreendimentos(await ListaAux<EmpCache>("getListaAuxEmpreendimentos"));
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public async Task<bool> GetAngariadores()
        {
            try
            {
                Global.database.AddAllAngariadores(await ListaAux<AngariadorCache>("getListaAuxAngariadores"));
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Fills Global.origens for CriarLeadPage; the table is written only while empty, since
        /// AddAllOrigens appends.
        /// </summary>
        public async Task<bool> GetOrigens()
        {
            try
            {
                // The in-memory list is replaced on every successful call, while the table keeps
                // the first list it received.
                Global.origens = await ListaAux<OrigemCache>("getListaAuxLeadsOrigens");
                if (Global.database.CountOrigens() == 0)
                {
                    Global.database.AddAllOrigens(Global.origens);
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public async Task<bool> GetAnuncios()
        {
            try
            {
                // Advert origins are kept only in memory and are never written to the database.
                Global.anuncios = await ListaAux<AnuncioCache>("getListaAuxLeadsAnuncios");
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public async Task<bool> GetImovelProspeccaoDetalhe(string id, string canedit)
        {
            try
            {
                // canedit is sent as acedeFichaEdit and is also stored on the Imovel as
                // AcedeFicha; idioma asks for text in Global.language.
                var o = JObject.Parse(await EnviarPedido("getImovelProspeccaoDetalhe", "idImovel", id, "acedeFichaEdit", canedit, "idioma", Global.language));
                // A missing key yields null, because the cast of a null token to string gives
                // null.
                Func<string, string> s = k => (string)o[k];
                // The new Imovel is built fully before it is assigned. If "imagens" or
                // "obrigatorios" is missing, Select or ToObject throws first and Global.thisImovel
                // keeps its previous value. Title and Nome both take titulo, Local and Localidade
                // both take localidade, CP1 takes cp4 and CP2 takes cp3, and the image tipo fills
                // two MediaImovel arguments.
                Global.thisImovel = new Imovel
                {
                    Id = id,
                    AcedeFicha = canedit,
                    Ref = s("ref"),
                    Title = s("titulo"),
                    Nome = s("titulo"),
                    Pais = s("isoPais"),
                    Distrito = s("idDistrito"),
                    Concelho = s("idConcelho"),
                    Freguesia = s("idFreguesia"),
                    Zona = s("idZona"),
                    CP1 = s("cp4"),
                    CP2 = s("cp3"),
                    Morada = s("morada"),
                    Local = s("localidade"),
                    Localidade = s("localidade"),
                    Tipo = s("idTipo"),
                    Tipologia = s("idTipologia"),
                    Estado = s("idEstado"),
                    Objectivo = s("idObjectivo"),
                    Empreendimento = s("idEmpreendimento"),
                    Preco = s("preco"),
                    AreaUtil = s("areaUtil"),
                    AreaBruta = s("areaBruta"),
                    AreaPrivada = s("areaBrutaPrivativa"),
                    AreaTerreno = s("areaTerreno"),
                    Descricao = s("txtPublicidade"),
                    Latitude = s("latitude"),
                    Longitude = s("longitude"),
                    ProspeccaoEstado = s("estadoProspeccao") ?? "",
                    DadosPropId = s("idProprietario"),
                    DadosProp = s("nomeProprietario"),
                    imagens = o["imagens"].Select(t => new MediaImovel((string)t["url"], (string)t["urlIco"], (string)t["tipo"], (string)t["tipo"], (string)t["id"])).ToList(),
                    obrigatorios = o["obrigatorios"].ToObject<ObrigatoriosProspeccao>()
                };
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public Task<bool> CriarImovelProspeccao(string pais, string distrito, string concelho, string freguesia, string zona, string cp4, string cp3, string morada, string localidade, string os, string tipo, string tipologia, string estado, string areautil, string areabruta, string areaprivada, string areaterreno, string aplicarCaract)
        {
            // Sends each argument under its server name (os as "os", aplicarCaract as
            // "aplicarCaracteristicas"). Only success is reported; no id of the new property comes
            // back.
            return EnviarAlteracao("setImovelProspeccaoNovo", "isoPais", pais, "idDistrito", distrito, "idConcelho", concelho, "idFreguesia", freguesia, "idZona", zona, "cp4", cp4, "cp3", cp3, "morada", morada, "localidade", localidade, "os", os,
                "idTipo", tipo, "idTipologia", tipologia, "idEstado", estado, "areaUtil", areautil, "areaBruta", areabruta, "areaBrutaPrivativa", areaprivada, "areaTerreno", areaterreno, "aplicarCaracteristicas", aplicarCaract);
        }

        public async Task<bool> GetCaracteristicas(string idimovel, string tipo)
        {
            try
            {
                // EstadoImage follows estado: "1" gives the active checkbox image, and any other
                // value, null included, gives the empty one. Global.caracteristicaList is replaced
                // only after the whole list has parsed.
                Global.caracteristicaList = JArray.Parse(await EnviarPedido("getCaracteristicasImovel", "idImovel", idimovel, "tipo", tipo, "idioma", Global.language))
                    .Select(t => new Caracteristica
                    {
                        Id = (string)t["id"],
                        Nome = (string)t["nome"],
                        CaracteristicasGrupo = (string)t["grupo"],
                        Estado = (string)t["estado"],
                        EstadoImage = (string)t["estado"] == "1" ? "CheckboxPretaAtiva.png" : "CheckboxPreta.png"
                    }).ToList();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public Task<bool> AtualizarCaracteristica(string idimovel, string idCaract, string estado)
        {
            // estado is sent as given; the local Caracteristica rows are not updated here.
            return EnviarAlteracao("setCaracteristicaImovel", "idImovel", idimovel, "idCaracteristica", idCaract, "estado", estado);
        }

        public async Task<bool> GetDivisoesProspeccao(string idimovel)
        {
            try
            {
                // Replaces Global.divisaoList with this property's rooms, each field kept as text.
                Global.divisaoList = JArray.Parse(await EnviarPedido("getDivisoesImovel", "idImovel", idimovel, "idioma", Global.language))
                    .Select(t => new Divisao
                    {
                        Id = (string)t["id"],
                        Nome = (string)t["nome"],
                        Area = (string)t["area"],
                        Pavimentos = (string)t["pavimentos"],
                        Paredes = (string)t["paredes"],
                        Tectos = (string)t["tectos"],
                        Obs = (string)t["obs"]
                    }).ToList();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// prospeccao "0" fills Global.entidade.Imoveis, "1" the prospect owner shown by
        /// EntidadeDetalheProspeccaoPage.
        /// </summary>
        public async Task<bool> GetImoveisProprietario(string id, string prospeccao)
        {
            try
            {
                // prospeccao "1" stores the list on the prospect owner page's entity. Any other
                // value stores it on Global.entidade, which must already exist, or the assignment
                // throws and the call returns false.
                var imoveis = JArray.Parse(await EnviarPedido("getImoveisEntidade", "idEntidade", id, "prospeccao", prospeccao))
                    .Select(t => new Imovel
                    {
                        Id = (string)t["id"],
                        AcedeFicha = (string)t["acedeFichaEdit"],
                        Ref = (string)t["ref"],
                        Image = (string)t["urlFoto"],
                        Title = (string)t["titulo"],
                        Local = (string)t["localizacao"],
                        Preco = (string)t["preco"]
                    }).ToList();
                (prospeccao == "1" ? EntidadeDetalheProspeccaoPage.thisProprietario : Global.entidade).Imoveis = imoveis;
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// One page of prospect owners into Global.entidades; page "0" or "1" starts a new list and
        /// the last element only carries showNextPage, as in the other paged lists.
        /// </summary>
        private async Task<bool> ListaEntidades(string op, string nome, string contacto, string bi, string contri, string pagina)
        {
            try
            {
                var lista = JArray.Parse(await EnviarPedido(op, "nome", nome, "contacto", contacto, "bi", bi, "contribuinte", contri, "pagina", pagina));
                // Both "0" and "1" start a fresh list; any other page number appends to what
                // Global.entidades already holds.
                if (pagina == "0" || pagina == "1")
                {
                    Global.entidades = new List<Entidade>();
                }
                // The last element only carries the paging flag; e.g. 21 elements give 20
                // entities. An empty array adds nothing, and Last is then null, so the next line
                // throws after page 0 or 1 has already cleared the list.
                foreach (var t in lista.Take(lista.Count - 1))
                {
                    Global.entidades.Add(new Entidade
                    {
                        Id = (string)t["id"],
                        Edit = (string)t["acedeFichaEdit"],
                        Referencia = (string)t["ref"],
                        Nome = (string)t["nome"],
                        Localidade = (string)t["localidade"]
                    });
                }
                // Only the exact text "1" means there is another page.
                Global.haMais = (string)lista.Last["showNextPage"] == "1";
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Both public list calls share ListaEntidades and differ only in the server operation.
        /// </summary>
        public Task<bool> GetClientesProspeccao(string nome, string contacto, string bi, string contri, string pagina)
        {
            return ListaEntidades("getProprietariosProspeccaoLista", nome, contacto, bi, contri, pagina);
        }

        public Task<bool> GetEscolhasProprietariosProspeccao(string nome, string contacto, string bi, string contri, string pagina)
        {
            return ListaEntidades("getEscolhaProprietariosProspeccao", nome, contacto, bi, contri, pagina);
        }

        public async Task<bool> GetClienteProspeccaoDetalhe(string id, string prospeccao)
        {
            try
            {
                // prospeccao is passed through; the result replaces the owner that
                // EntidadeDetalheProspeccaoPage shows, once the whole object has been built.
                var o = JObject.Parse(await EnviarPedido("getProprietarioProspeccaoDetalhe", "idEntidade", id, "prospeccao", prospeccao));
                Func<string, string> s = k => (string)o[k];
                EntidadeDetalheProspeccaoPage.thisProprietario = new Entidade
                {
                    Id = id,
                    Referencia = s("ref"),
                    Nome = s("nome"),
                    Pais = s("isoPais"),
                    Distrito = s("idDistrito"),
                    Concelho = s("idConcelho"),
                    Freguesia = s("idFreguesia"),
                    CP1 = s("cp4"),
                    CP2 = s("cp3"),
                    Morada = s("morada"),
                    Localidade = s("localidade"),
                    Observacoes = s("obs"),
                    Contactos = Contactos(o["contactos"])
                };
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public Task<bool> EditProprietarioProspeccao(string nome, string pais, string distrito, string concelho, string freguesia, string cp4, string cp3, string morada, string localidade, string identidade, string obs)
        {
            // identidade is the last parameter but goes out as idEntidade; the success rule is
            // that of EnviarAlteracao.
            return EnviarAlteracao("setProprietarioProspeccaoEdit", "idEntidade", identidade, "nome", nome, "isoPais", pais, "idDistrito", distrito, "idConcelho", concelho, "idFreguesia", freguesia, "cp4", cp4, "cp3", cp3, "morada", morada, "localidade", localidade, "obs", obs);
        }

        public Task<bool> AdicionarContacto(string identidade, string tipo, string valor)
        {
            // tipo is sent as tipoContacto; the local contact list is not updated here.
            return EnviarAlteracao("setContactoEntidade", "idEntidade", identidade, "tipoContacto", tipo, "contacto", valor);
        }

        public async Task<bool> GetImovelRef()
        {
            try
            {
                var o = JObject.Parse(await EnviarPedido("getImovelRefAutomatica"));
                // ToString on a string value gives its raw text without quotes. A missing "ref" or
                // "auto" throws instead of giving null, and the call returns false after refAuto
                // may already have been set.
                Global.refAuto = o["ref"].ToString();
                Global.autoAuth = o["auto"].ToString();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
