#pragma warning disable 1591

namespace ZaldeTra.Droid {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "12.3.3.31")]
    public partial class Resource {
        
        static Resource() 
        {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
        }
        
        public partial class Drawable {
            
            // aapt resource value: 0x7f080000
            public const int gf_single_square_golfer_and_flag_icon_512x512 = 2131230720;
            
            static Drawable() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Drawable() {
            }
        }
    }
}
