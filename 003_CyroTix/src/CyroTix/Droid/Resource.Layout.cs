/*
 * Holds layout resource ids as integer constants, with compiler warning 1591 (missing XML doc
 * comment) turned off for them.
 */
#pragma warning disable 1591

namespace CyroTix.Droid {
    
    
    public partial class Resource {
        
        /// <summary>
        ///  Layout resource
        /// </summary>
        public partial class Layout {
            
            // aapt resource value: 0x7f030000
            public const int Tabbar = 2130903040;
            
            // aapt resource value: 0x7f030001
            public const int Toolbar = 2130903041;
            
            static Layout() {
                // Runs once before the class's first use and has the Android runtime update its
                // resource id values.
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            /// <summary>
            /// Private, so no code outside the class can create an instance.
            /// </summary>
            private Layout() {
            }
        }
    }
}
#pragma warning restore 1591
