/*
 * Holds one menu entry's display data, its target type and optional child entries. Only the
 * ShowItems flag announces its changes, through the PropertyChanged event.
 */
namespace CyroTix
{
    using System;
    using System.Collections.Generic;
    using Xamarin.Forms;

    internal class MasterPageItem
    {
        public string CurrentSource { get; set; }

        public string IconSource { get; set; }

        public string IconSourceOn { get; set; }

        public bool HasItems { get; set; }


        private bool showItems;


        public int SizeFont { get; set; }

        public Type TargetType { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Child entries use this same type, so entries can nest to any depth.
        /// </summary>
        public List<MasterPageItem> Items { get; set; }

        public Color Color { get; set; }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given property name, and does nothing when no handler is
        /// attached.
        /// </summary>
        void OnPropertyChanged(string nameOfProperty)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(nameOfProperty));
            }
        }

        public bool ShowItems {
            get { return showItems; }
            // Raises the event on every set, even when the new value equals the old one.
            set {
                showItems = value;
                OnPropertyChanged("ShowItems");
            }
        }
    }
}
