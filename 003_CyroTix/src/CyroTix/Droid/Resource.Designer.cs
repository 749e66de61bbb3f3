#pragma warning disable 1591

namespace CyroTix.Droid {
    
    
    public partial class Resource {
        
        /// <summary>
        ///  Syle resource
        /// </summary>
        public partial class Style {
            
            static Style() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Style() {
            }
        }
        
        /// <summary>
        ///  Xml resource
        /// </summary>
        public partial class Xml {
            
            // aapt resource value: 0x7f070000
            public const int chart_palettes_dark_selected = 2131165184;
            
            // aapt resource value: 0x7f070001
            public const int chart_palettes_default_dark = 2131165185;
            
            // aapt resource value: 0x7f070002
            public const int chart_palettes_default_light = 2131165186;
            
            // aapt resource value: 0x7f070003
            public const int chart_palettes_light_selected = 2131165187;
            
            // aapt resource value: 0x7f070004
            public const int file_paths = 2131165188;
            
            static Xml() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Xml() {
            }
        }
    }
}
#pragma warning restore 1591
