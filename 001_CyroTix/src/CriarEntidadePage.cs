/*
 * Builds a form that creates one of three kinds of entity on the server, chosen by the tipo string
 * given to the constructor; only tipo "1" shows the extra client section. The constructor lays out
 * reference, contact and location fields, and wires four cascading location pickers that query
 * Global.database each time a level changes. OnAppearing fills the fixed classification pickers
 * from label-to-id dictionaries and hides the loading overlay. Saving runs VerificarExistente,
 * which asks the server whether a matching entity exists and may ask the user to confirm, then
 * CriarEntidade maps the picker choices back to ids and posts them. A spinner overlay covers the
 * form while these server calls run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CyroTix
{
	public class CriarEntidadePage : ContentPage
	{
		/// <summary>
		/// Static so the picker handlers and CriarEntidade read the same lists: the handlers assign
		/// them as the ItemsSource of concelho and freguesia, and CriarEntidade indexes them by
		/// SelectedIndex. Being static, they are shared by every instance of the page.
		/// </summary>
		public static List<ConcelhoCache> concelhos;
		public static List<FreguesiaCache> freguesias;
		private WebCalls webcalls = new WebCalls();
		ActivityIndicator loading = new ActivityIndicator();
		/// <summary>
		/// Each dictionary maps a localized label, which is what the picker shows, to the id the
		/// server expects; CriarEntidade turns a selected label back into its id through them.
		/// </summary>
		Dictionary<string, string> interesses;
		Dictionary<string, string> estados;
		Dictionary<string, string> situacoes;
		Dictionary<string, string> niveis;
		Entry nome;
		Entry telefone;
		Entry telem;
		Entry email;
		Entry referencia;
		Editor proxAccResumo;
		DatePicker proxAccDataPicker;
		Picker pais;
		Picker distrito;
		Picker concelho;
		Picker freguesia;
		Picker estado;
		Picker situacao;
		Picker interessado;
		Picker interesseNivel;
		Editor observacao;
		Switch refSwitch;
		StackLayout refBlock;
		StackLayout mainBlock;
		StackLayout localizacaoBlock;
		StackLayout extraBlock;
		StackLayout loadingLayout;
		public static string refAuto;
		public static bool existOrNot;

		/// <summary>
		/// Holds the tipo passed to the constructor and is sent with each web call, so one page
		/// serves all three entity kinds.
		/// </summary>
		string tipocriar = "";
		public CriarEntidadePage(string tipo)
		{
			existOrNot = false;
			tipocriar = tipo;

			// "1" gets the client title and "2" the proprietario title; any other value, including
			// null, falls through to the promotor title.
			if (tipo == "1")
				Title = AppResources.CriarCliente;
			else if (tipo == "2")
				Title = AppResources.CriarProprietario;
			else
				Title = AppResources.CriarPromotor;
			
			BackgroundColor = Color.White;

			interesses = new Dictionary<string, string>();
			estados = new Dictionary<string, string>();
			situacoes = new Dictionary<string, string>();
			niveis = new Dictionary<string, string>();

			referencia = new Entry { Placeholder = AppResources.Referencia, HeightRequest = 50 };

			refSwitch = new Switch
			{
				HorizontalOptions = LayoutOptions.End
			};
			// Turning the switch on locks the reference entry and asks the server for an automatic
			// reference. Turning it off unlocks the entry and clears it. GetNewRef may turn the
			// switch off itself, which runs this handler again through the else branch.
			refSwitch.Toggled += (sender, e) =>
			{
				if (refSwitch.IsToggled)
				{
					referencia.IsEnabled = false;
					GetNewRef();
				}
				else
				{
					referencia.IsEnabled = true;
					referencia.Text = "";
				}
			};
			// Resolves a platform effect by its group-qualified name; the switch only changes
			// appearance if that effect is registered on the platform.
			refSwitch.Effects.Add(Effect.Resolve("EffectsSample.BlueSwitchEffect"));

			refBlock = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal,
				Spacing = 20,
				Padding = 10,
				Children =
				{
					new Label { Text = AppResources.ReferenciaAutomatica, FontSize=11, TextColor = Global.JALVIROSilverColor,VerticalTextAlignment=TextAlignment.Center},
					refSwitch
				}
			};

			nome = new Entry { Placeholder = AppResources.Nome, HeightRequest = 50 };
			telefone = new Entry { Placeholder = AppResources.Telefone, HeightRequest = 50, Keyboard = Keyboard.Telephone };
			telem = new Entry { Placeholder = AppResources.Telemovel, HeightRequest = 50, Keyboard = Keyboard.Telephone };
			email = new Entry { Placeholder = "Email", HeightRequest = 50, Keyboard = Keyboard.Email };
			observacao = new Editor { HeightRequest = 150, FontSize = 14 };

			pais = new Picker
			{
				TextColor = Global.JALVIROBlueColor,
				HeightRequest = 50,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				SelectedItem = AppResources.Pais,
				Title = AppResources.Pais
			};
			// Countries come from the local database, not the server, so the first picker can be
			// filled before any web call.
			var paises = Global.database.GetPaises().ToList();
			pais.ItemsSource = paises;
			// The displayed property is picked by language: if Global.language held "EN", the
			// picker would show each item's NomeEN.
			pais.ItemDisplayBinding = new Binding("Nome" + Global.language);
			// Changing country resets the lower levels to index 0, then loads that country's
			// districts by its PD code. Concelho and freguesia are emptied and disabled until a
			// district is chosen, so a lower level never keeps items from an earlier parent.
			pais.SelectedIndexChanged += (sender, e) => {
				var pai = pais.SelectedItem as PaisCache;

				distrito.SelectedIndex = 0;
				concelho.SelectedIndex = 0;
				freguesia.SelectedIndex = 0;
				if (pai != null)
				{
					distrito.ItemsSource = Global.database.GetDistritos(pai.PD).ToList();
					distrito.IsEnabled = true;
					concelho.ItemsSource = null;
					concelho.IsEnabled = false;
					freguesia.ItemsSource = null;
					freguesia.IsEnabled = false;
				}
			};

			distrito = new Picker
			{
				TextColor = Global.JALVIROBlueColor,
				HeightRequest = 50,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				SelectedItem = AppResources.Distrito,
				Title = AppResources.Distrito
			};
			distrito.ItemDisplayBinding = new Binding("Nome" + Global.language);
			// Same cascade one level down: a district's DD code loads its concelhos into the
			// static list, and freguesia stays disabled until a concelho is picked.
			distrito.SelectedIndexChanged += (sender, e) => {
				var dist = distrito.SelectedItem as DistritoCache;

				concelho.SelectedIndex = 0;
				freguesia.SelectedIndex = 0;
				if (dist != null)
				{
					concelhos = Global.database.GetConcelhos(dist.DD).ToList();
					concelho.ItemsSource = concelhos;
					freguesia.ItemsSource = null;
					freguesia.IsEnabled = false;
					concelho.IsEnabled = true;
				}
			};

			concelho = new Picker
			{
				TextColor = Global.JALVIROBlueColor,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				IsEnabled = false,
				SelectedItem = AppResources.Concelho,
				Title = AppResources.Concelho,
				HeightRequest = 50
			};
			concelho.ItemDisplayBinding = new Binding("Nome" + Global.language);
			// Freguesias are looked up by both the concelho code CC and the district code DD.
			concelho.SelectedIndexChanged += (sender, e) => {
				var conc = concelho.SelectedItem as ConcelhoCache;

				freguesia.SelectedIndex = 0;
				if (conc != null)
				{
					freguesias = Global.database.GetFreguesias(conc.CC, conc.DD).ToList();
					freguesia.ItemsSource = freguesias;
					freguesia.IsEnabled = true;
				}
			};

			freguesia = new Picker
			{
				TextColor = Global.JALVIROBlueColor,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				IsEnabled = false,
				SelectedItem = AppResources.Freguesia,
				Title = AppResources.Freguesia,
				HeightRequest = 50
			};
			freguesia.ItemDisplayBinding = new Binding("Nome" + Global.language);

			estado = new Picker
			{
				TextColor = Global.JALVIROBlueColor,
				HeightRequest = 50,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Title = AppResources.Estado
			};
			situacao = new Picker
			{
				TextColor = Global.JALVIROBlueColor,
				HeightRequest = 50,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Title = AppResources.Situacao
			};
			interessado = new Picker
			{
				TextColor = Global.JALVIROBlueColor,
				HeightRequest = 50,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Title = AppResources.InteressadoEm
			};
			interesseNivel = new Picker
			{
				TextColor = Global.JALVIROBlueColor,
				HeightRequest = 50,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Title = AppResources.NivelInteresse
			};

			proxAccDataPicker = new DatePicker
			{
				TextColor = Global.JALVIROBlueColor,
				HeightRequest = 50,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Date = DateTime.Now.AddDays(1)
			};
			proxAccResumo = new Editor { HeightRequest = 150, TextColor = Global.GrayColor, FontSize = 14 };

			var guardar = new Button
			{
				Text = AppResources.Guardar,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Global.JALVIROBlueColor,
				TextColor = Color.White,
				FontSize = 18,
				FontAttributes = FontAttributes.Bold,
				BorderRadius = 2
			};

			var guardarLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Children =
				{
					guardar
				}
			};

			mainBlock = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 20,
				Padding = 20,
				Children =
				{
					nome,
					telefone,
					telem,
					email
				}
			};
			var referenciaHeader = new StackLayout
			{
				Children =
				{
					new Label { Text = AppResources.Referencia, FontSize = 20, FontAttributes = FontAttributes.Bold}
				}
			};
			var dadosPrincipaisHeader = new StackLayout
			{
				Children =
				{
					new Label { Text = AppResources.DadosPrincipais, FontSize = 20, FontAttributes = FontAttributes.Bold}
				}
			};
			localizacaoBlock = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 10,
				Padding = 10,
				Children =
				{
					CreateRow (AppResources.Pais, pais),
					CreateRow (AppResources.Distrito, distrito),
					CreateRow (AppResources.Concelho, concelho),
					CreateRow (AppResources.Freguesia, freguesia)
				}
			};
			var localizacaoHeader = new StackLayout
			{
				Children =
				{
					new Label { Text = AppResources.DadosLocalizacao, FontSize = 20, FontAttributes = FontAttributes.Bold}
				}
			};
			extraBlock = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 10,
				Padding = 20,
				Children =
				{
					CreateRow (AppResources.Estado, estado),
					CreateRow (AppResources.Situacao, situacao),
					CreateRow (AppResources.Interesse, interessado),
					CreateRow (AppResources.NivelInteresse, interesseNivel)
				}
			};
			var dadosAdicionaisHeader = new StackLayout
			{
				Children =
				{
					new Label { Text = AppResources.DadosAdicionais, FontSize = 20, FontAttributes = FontAttributes.Bold}
				}
			};
			var proxAccResumoLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 20,
				Padding = 20,
				Children =
				{
					proxAccDataPicker,
					proxAccResumo
				}
			};
			var proxAccaoHeader = new StackLayout
			{
				Children =
				{
					new Label { Text = AppResources.DadosProxAccao, FontSize = 20, FontAttributes = FontAttributes.Bold}
				}
			};
			var extraLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 20,
				Padding = 20,
				Children =
				{
					observacao
				}
			};
			var observacoesHeader = new StackLayout
			{
				Children =
				{
					new Label { Text = AppResources.Observacoes, FontSize = 20, FontAttributes = FontAttributes.Bold}
				}
			};
			// Holds the classification, notes and next-action fields; only the client form shows
			// it, and only setClienteDataService sends these values.
			var clientLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding=0,
				Spacing = 10,
				Children =
				{
					new MyLineSeparator(),
					dadosAdicionaisHeader,
					CreateRow(AppResources.Estado,estado),
					new MyLineSeparator(),
					CreateRow(AppResources.Situacao,situacao),
					new MyLineSeparator(),
					CreateRow(AppResources.Interessado,interessado),
					new MyLineSeparator(),
					CreateRow(AppResources.NivelInteresse,interesseNivel),
					new MyLineSeparator(),
					observacoesHeader,
					extraLayout,
					new MyLineSeparator(),
					proxAccaoHeader,
					CreateRow(AppResources.DataProxAccao, proxAccDataPicker),
					new MyLineSeparator(),
					CreateRow(AppResources.Resumo, proxAccResumo)
				}
			};

			// The asterisk marks reference and name in the labels, but the save handler only
			// checks name.
			var mainScrollView = new ScrollView
			{
				Content = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Padding = 20,
					Spacing = 10,
					Children =
					{
						referenciaHeader,
						refBlock,
						new MyLineSeparator(),
						CreateRow (AppResources.Referencia + "*", referencia),
						new MyLineSeparator(),
						dadosPrincipaisHeader,
						CreateRow (AppResources.Nome + "*", nome),
						new MyLineSeparator(),
						CreateRow (AppResources.Telefone, telefone),
						new MyLineSeparator(),
						CreateRow (AppResources.Telemovel, telem),
						new MyLineSeparator(),
						CreateRow ("Email", email),
						new MyLineSeparator(),
						localizacaoHeader,
						CreateRow (AppResources.Pais, pais),
						new MyLineSeparator(),
						CreateRow (AppResources.Distrito, distrito),
						new MyLineSeparator(),
						CreateRow (AppResources.Concelho, concelho),
						new MyLineSeparator(),
						CreateRow (AppResources.Freguesia, freguesia),
						clientLayout,
						guardarLayout
					}
				}
			};

			// Any tipo other than "1" hides the client block, so those pickers still exist and
			// keep their defaults but are never sent.
			if (tipo != "1")
				clientLayout.IsVisible = false;

			var verticalLayout = new StackLayout
			{
				Spacing = 0,
				Children =
				{
					mainScrollView
				}
			};

			// An alpha of 0 makes this layer fully transparent, so only the spinner shows over the
			// form.
			loadingLayout = new StackLayout
			{
				HorizontalOptions=LayoutOptions.FillAndExpand,
				VerticalOptions=LayoutOptions.FillAndExpand,
				BackgroundColor=Color.FromRgba(100,100,100,0)
			};
			loading = new ActivityIndicator { HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand };
			loadingLayout.Children.Add(loading);
			// Both children are pinned to the full parent size; the loading layer is added second,
			// so it draws on top of the scroll view.
			Content = new RelativeLayout
			{
				HorizontalOptions=LayoutOptions.FillAndExpand,
				VerticalOptions=LayoutOptions.FillAndExpand,
				Children =
				{
					{ verticalLayout, Constraint.Constant(0), Constraint.Constant (0), Constraint.RelativeToParent ((parent) => { return parent.Width; }), Constraint.RelativeToParent ((parent) => { return parent.Height; }) },
					{ loadingLayout, Constraint.Constant(0), Constraint.Constant (0), Constraint.RelativeToParent ((parent) => { return parent.Width; }), Constraint.RelativeToParent ((parent) => { return parent.Height; }) }
				}
			};

			// An empty or whitespace-only name stops the save with an alert. Otherwise the overlay
			// is shown before the async check starts, and VerificarExistente or CriarEntidade
			// hides it again.
			guardar.Clicked += (sender, e) => {
				if (string.IsNullOrWhiteSpace(nome.Text))
				{
					DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoFaltaCamposObrigatoriosAlerta, "Ok");
				}
				else
				{
					loadingLayout.IsVisible = true;
					loading.IsRunning = true;
					VerificarExistente();
				}
			};
			// The overlay starts visible; LoadData, called from OnAppearing, hides it once the
			// pickers are filled.
			loadingLayout.IsVisible = true;
			loading.IsRunning = true;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			LoadData();

			// When VersaoJALVIRO is "0", the automatic-reference switch is hidden and the
			// reference must be typed.
			if (WebCalls.VersaoJALVIRO == "0")
			{
				refBlock.IsVisible = false;
				referencia.IsEnabled = true;
			}
		}

		/// <summary>
		/// Wraps a caption label and the given view in a padded vertical stack, and sets the view
		/// itself to fill the row width.
		/// </summary>
		StackLayout CreateRow(string nome, View view)
		{
			view.HorizontalOptions = LayoutOptions.FillAndExpand;
			return new StackLayout
			{
				Padding = 10,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Children =
				{
					new Label{ Text=nome, FontSize=11,TextColor=Global.JALVIROSilverColor, VerticalTextAlignment=TextAlignment.Center },
					view
				}
			};
		}

		/// <summary>
		/// The server call returns whether it succeeded; on success, Global.autoAuth and
		/// Global.refAuto hold its answer. A failed call shows an alert and leaves the switch and
		/// entry as they were. Either way the overlay is hidden at the end.
		/// </summary>
		public async void GetNewRef()
		{
			if (await webcalls.getEntidadeRefAutomaticaDataService(tipocriar))
			{
				// "1" means automatic references are allowed: the entry is locked and filled with
				// Global.refAuto. Any other value disables the switch, turns it off and clears the
				// entry so the user types a reference.
				if (Global.autoAuth == "1")
				{
					refSwitch.IsEnabled = true;
					referencia.IsEnabled = false;
					refSwitch.IsToggled = true;
					referencia.Text = Global.refAuto;
				}
				else
				{
					refSwitch.IsEnabled = false;
					referencia.IsEnabled = true;
					refSwitch.IsToggled = false;
					referencia.Text = "";
				}
			}
			else
				DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoProibidoRefAutomaticaAlerta, "Ok");

			loadingLayout.IsVisible = false;
			loading.IsRunning = false;
		}

		/// <summary>
		/// Checks the login first, then turns each selection into the id the server expects and
		/// calls the web method that matches tipocriar. On success the page is popped; on failure
		/// an alert is shown. The overlay is hidden in both cases.
		/// </summary>
		public async Task CriarEntidade()
		{
			await Global.CheckLogged();

			var distritoid = "";
			var concelhoid = "";
			var freguesiaid = "";
			var estadoid = "";
			var interessadoid = "";
			var situacaoid = "";
			var nivelid = "";

			// The district id is found by comparing each district's Nome with the text of the
			// selected item; if nothing matches, distritoid stays empty.
			var dists = Global.database.GetDistritos();
			Global.database.GetObjectivos();
			Global.database.GetEstados();
			Global.database.GetNegocios();
			if (distrito.SelectedIndex >= 0)
				foreach (var d in dists)
					if (d.Nome == distrito.Items[distrito.SelectedIndex])
						distritoid = d.DD;
			// A level with nothing chosen (index -1) is sent as an empty id. The static concelhos
			// and freguesias lists are the ones bound to the pickers, so SelectedIndex is mapped
			// back to a code through them.
			if (concelho.SelectedIndex >= 0)
				concelhoid = concelhos[concelho.SelectedIndex].CC;
			if (freguesia.SelectedIndex >= 0)
				freguesiaid = freguesias[freguesia.SelectedIndex].FF;
			// The Add methods select index 0, so SelectedItem is normally one of the dictionary's
			// own labels. If a label is not found, TryGetValue sets the id to null.
			estados.TryGetValue(estado.SelectedItem as string, out estadoid);
			interesses.TryGetValue(interessado.SelectedItem as string, out interessadoid);
			situacoes.TryGetValue(situacao.SelectedItem as string, out situacaoid);
			niveis.TryGetValue(interesseNivel.SelectedItem as string, out nivelid);

			// The server gets "1" when the switch is on and "0" otherwise, whatever the reference
			// text holds.
			var refauto = "0";
			if (refSwitch.IsToggled)
				refauto = "1";

			var resultado = false;
			// The country is always sent as "PT"; the pais picker only drives which districts are
			// listed. Only the client call sends the classification ids, the notes and the
			// next-action fields, with the date as two-digit day and month and a four-digit year,
			// separated by slashes.
			if (tipocriar == "1")
				resultado = await webcalls.setClienteDataService(refauto,
						referencia.Text,
						nome.Text,
						email.Text,
						telefone.Text,
						telem.Text,
						"PT",
						distritoid,
						concelhoid,
						freguesiaid,
						estadoid,
						interessadoid,
						situacaoid,
						nivelid,
						observacao.Text,
						proxAccDataPicker.Date.ToString("dd/MM/yyyy"),
						proxAccResumo.Text);
			else if (tipocriar == "2")
				resultado = await webcalls.setProprietarioNovo(refauto,
						referencia.Text,
						nome.Text,
						email.Text,
						telefone.Text,
						telem.Text,
						"PT",
						distritoid,
						concelhoid,
						freguesiaid);
			else
				resultado = await webcalls.setPromotorNovo(refauto,
						referencia.Text,
						nome.Text,
						email.Text,
						telefone.Text,
						telem.Text,
						"PT",
						distritoid,
						concelhoid,
						freguesiaid);

			// PopAsync is not awaited, so the overlay is hidden while the page is leaving.
			if (resultado)
			{
				Navigation.PopAsync();
			}
			else
				DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoErroCriacaoClienteAlerta, "Ok");
			loadingLayout.IsVisible = false;
			loading.IsRunning = false;
		}

		/// <summary>
		/// A true return means the existence check itself succeeded, and Global.jaExisteEnt then
		/// holds the answer. "0" means no match, so the entity is created right away. Any other
		/// value asks the user to confirm a possible duplicate, and declining leaves the form as it
		/// is. A failed check shows an alert and creates nothing.
		/// </summary>
		public async void VerificarExistente()
		{
			await Global.CheckLogged();
			if (await webcalls.getEntidadeExiste(tipocriar, nome.Text, telefone.Text, telem.Text, email.Text))
			{
				// CriarEntidade is awaited, so its own overlay handling finishes before the lines
				// below hide the overlay again.
				if (Global.jaExisteEnt == "0")
					await CriarEntidade();
				else
				{
					if (await DisplayAlert(AppResources.TituloAvisoAlerta, AppResources.CorpoClienteExistenteAlerta, AppResources.RespostaPositiva, AppResources.RespostaNegativa))
					{
						await CriarEntidade();
					}
				}
			}
			else
				DisplayAlert(AppResources.TituloErroAlerta, AppResources.AconteceuAlgoVerificacaoEntidadeAlerta, "Ok");
			loadingLayout.IsVisible = false;
			loading.IsRunning = false;
		}

		/// <summary>
		/// The classification pickers are filled from fixed values, not from the server, so the
		/// overlay can be hidden as soon as they are filled.
		/// </summary>
		public async void LoadData()
		{
			var distritos = Global.database.GetDistritos();
			AddInteresses(interessado);
			AddEstados(estado);
			AddNiveis(interesseNivel);
			AddSituacoes(situacao);
			loadingLayout.IsVisible = false;
			loading.IsRunning = false;
		}

		/// <summary>
		/// Dictionary.Add throws on a duplicate key, so every localized label here must be
		/// distinct. The dictionary keys become the picker items, and index 0 is selected so a
		/// value is always sent.
		/// </summary>
		public void AddInteresses(Picker picker)
		{
			interesses.Add(AppResources.NaoDefinido, "1");
			interesses.Add(AppResources.Comprar, "2");
			interesses.Add(AppResources.Arrendar, "3");
			interesses.Add(AppResources.Trespasse, "4");
			interesses.Add(AppResources.PedidoInformacao, "5");
			interesses.Add(AppResources.VendaAngariacao, "6");
			interesses.Add(AppResources.ArrendarAngariacao, "7");

			foreach (var item in interesses.Keys)
			{
				picker.Items.Add(item);
			}
			picker.SelectedIndex = 0;
		}

		/// <summary>
		/// The ids are not in display order: the first label added, Activo, maps to "2", and that
		/// is what is sent when the user does not change the picker.
		/// </summary>
		public void AddEstados(Picker picker)
		{
			estados.Add(AppResources.Activo, "2");
			estados.Add(AppResources.Arquivo, "4");
			estados.Add(AppResources.Inactivo, "3");
			estados.Add(AppResources.Potencial, "1");

			foreach (var item in estados.Keys)
			{
				picker.Items.Add(item);
			}
			picker.SelectedIndex = 0;
		}

		/// <summary>
		/// Level ids skip "2", so Interessado maps to "3"; with the default selection, NaoDefinido
		/// sends "0".
		/// </summary>
		public void AddNiveis(Picker picker)
		{
			niveis.Add(AppResources.NaoDefinido, "0");
			niveis.Add(AppResources.PoucoInteresse, "1");
			niveis.Add(AppResources.Interessado, "3");
			niveis.Add(AppResources.MuitoInteressado, "4");
			niveis.Add(AppResources.Urgente, "5");
			foreach (var item in niveis.Keys)
			{
				picker.Items.Add(item);
			}
			picker.SelectedIndex = 0;
		}

		/// <summary>
		/// Twelve situations map to ids "1" to "13" with "8" absent. With the default selection,
		/// the first label, AProcuraSemVisitasMarcadas, sends "2".
		/// </summary>
		public void AddSituacoes(Picker picker)
		{
			situacoes.Add(AppResources.AProcuraSemVisitasMarcadas, "2");
			situacoes.Add(AppResources.ArrendouProprietario, "9");
			situacoes.Add(AppResources.ArrendouComOutraMediadora, "10");
			situacoes.Add(AppResources.ArrendouConnosco, "11");
			situacoes.Add(AppResources.ComVisitasMarcadas, "1");
			situacoes.Add(AppResources.ComprouProprietario, "7");
			situacoes.Add(AppResources.ComprouComMediadora, "3");
			situacoes.Add(AppResources.ComprouCconnosco, "4");
			situacoes.Add(AppResources.NaoArrendouContactoRecuperar, "12");
			situacoes.Add(AppResources.NaoArrendouPretendeArrendar, "13");
			situacoes.Add(AppResources.NaoComprouContactoRecuperar, "6");
			situacoes.Add(AppResources.NaoComprouPretendeComprar, "5");
			foreach (var item in situacoes.Keys)
			{
				picker.Items.Add(item);
			}
			picker.SelectedIndex = 0;
		}
	}
}
