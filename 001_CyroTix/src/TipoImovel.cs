/*
 * Builds a selectable tile with an image button and a caption for ImoveisSearchPage. Clicking it
 * first resets every tile in page.tipoButtons. It then stores this tile's Id in the static
 * ImoveisSearchPage.tipoId and switches itself to source2 and blue text. LimparSelecao returns it
 * to source1 and black.
 */
using System;
using Xamarin.Forms;

namespace CyroTix
{
    public class TipoImovel : StackLayout
    {
        public StackLayout theButton;
        public Button selectButton;
        public Label nomeTipo;
        public bool IsSelected = false;
        public string source1;
        public string source2;
        private ImoveisSearchPage page;

        public string Id { get; set; }

        /// <summary>
        /// source1 is the unselected image and source2 the selected one; the button starts on
        /// source1.
        /// </summary>
        public TipoImovel(string id, string imagesource, string imagesource2, string texto, ImoveisSearchPage estaPagina)
        {
            Id = id;
            page = estaPagina;
            source1 = imagesource;
            source2 = imagesource2;
            selectButton = new Button (){BackgroundColor = Color.Transparent, Image = source1, WidthRequest=60.0, HeightRequest=60.0};
            nomeTipo = new Label { FontSize = 13.0, Text = texto, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Black, FontAttributes = FontAttributes.Bold, LineBreakMode=LineBreakMode.WordWrap };

            this.Children.Add(selectButton);
            this.Children.Add(nomeTipo);

            selectButton.Clicked += (object sender, EventArgs e) => {

                // Resetting comes first, so if this tile is in tipoButtons, the lines below still
                // leave it selected.
                foreach (TipoImovel i in page.tipoButtons)
                {
                	ChangeImage(i);
                }

                // tipoId is static, so the chosen Id is shared across every ImoveisSearchPage
                // rather than held per page.
                ImoveisSearchPage.tipoId = Id;
                IsSelected = true;
                selectButton.Image = source2;
                nomeTipo.TextColor = Global.JALVIROBlueColor;
                };
        }

        /// <summary>
        /// Resets the tile passed in, not this one.
        /// </summary>
        public void ChangeImage(TipoImovel tipoImovel){
            tipoImovel.IsSelected = false;
            tipoImovel.selectButton.Image = tipoImovel.source1;
            tipoImovel.nomeTipo.TextColor = Color.Black;
        }

        public void LimparSelecao()
        {
            IsSelected = false;
            selectButton.Image = source1;
            nomeTipo.TextColor = Color.Black;
        }
    }
}
