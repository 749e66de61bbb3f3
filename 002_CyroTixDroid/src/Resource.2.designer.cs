#pragma warning disable 1591

namespace CyroTix.Droid {
    
    
    public partial class Resource {
        
        public partial class Style {
        }
    }
}
#pragma warning restore 1591
