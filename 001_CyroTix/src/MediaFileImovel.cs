/*
 * Holds a media item's Nome, Id and Descricao as settable strings, with an empty constructor and
 * no behaviour of its own.
 */
using Plugin.MediaManager;
using Plugin.MediaManager.Abstractions.EventArguments;
using Plugin.MediaManager.Abstractions.Implementations;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace CyroTix
{
    public class MediaFileImovel
    {
        public MediaFileImovel( )
        {

        }

        public string Nome { get; set; }
        public string Id { get; set; }

        public string Descricao { get; set; }
    }
}
