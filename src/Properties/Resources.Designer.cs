namespace DoPatch.Properties {
    /// <summary>
    ///   用於查詢當地語系化字串等的強類型資源類別。
    /// </summary>
    // 這個類別是自動產生的，其建立方式為使用 StronglyTypedResourceBuilder
    // 類別透過類似 ResGen 或 Visual Studio 的工具來利用 MSBuild。
    // 若要加入或移除成員，請編輯您的 .ResX 檔，然後重新執行 ResGen
    // (以 /str 選項)，或重建 VS 專案。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   傳回這個類別使用的快取 ResourceManager 執行個體。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DoPatch.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   覆寫目前執行緒的 CurrentUICulture 屬性，對
        ///   所有資源查閱執行所用的 [強型別資源類別]。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap _0001_1 {
            get {
                object obj = ResourceManager.GetObject("0001-1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap _0001_2 {
            get {
                object obj = ResourceManager.GetObject("0001_2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap beginpicTW {
            get {
                object obj = ResourceManager.GetObject("beginpicTW", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap beginpicTW_2 {
            get {
                object obj = ResourceManager.GetObject("beginpicTW_2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap Form03_01 {
            get {
                object obj = ResourceManager.GetObject("Form03_01", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap Form03_02 {
            get {
                object obj = ResourceManager.GetObject("Form03_02", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap Form03_03 {
            get {
                object obj = ResourceManager.GetObject("Form03_03", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap Form03_04 {
            get {
                object obj = ResourceManager.GetObject("Form03_04", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap Form03_05 {
            get {
                object obj = ResourceManager.GetObject("Form03_05", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A1_2 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A1_2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A1_3 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A1_3", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A1_4 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A1_4", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A2 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A3 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A3", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A3_d1 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A3_d1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A3_d2 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A3_d2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A3_d3 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A3_d3", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A3_L1 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A3_L1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A3_L2 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A3_L2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A3_L3 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A3_L3", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A3_m1 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A3_m1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A3_m2 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A3_m2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A3_m3 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A3_m3", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A4 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A4", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A4_d1 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A4_d1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A4_d2 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A4_d2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A4_d3 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A4_d3", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A4_d4 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A4_d4", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A4_d5 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A4_d5", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A4_L1 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A4_L1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A4_L2 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A4_L2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A4_L3 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A4_L3", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A4_L4 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A4_L4", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A4_L5 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A4_L5", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A4_m1 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A4_m1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A4_m2 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A4_m2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A4_m3 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A4_m3", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A4_m4 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A4_m4", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A4_m5 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A4_m5", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A5_d1 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A5_d1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A5_d2 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A5_d2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A5_L1 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A5_L1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A5_L2 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A5_L2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A5_m1 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A5_m1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A5_m2 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A5_m2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A6_d1 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A6_d1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A6_d3 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A6_d3", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A6_L1 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A6_L1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A6_L3 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A6_L3", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A6_m1 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A6_m1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_A6_m3 {
            get {
                object obj = ResourceManager.GetObject("PATCH_A6_m3", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_b1_ {
            get {
                object obj = ResourceManager.GetObject("PATCH_b1_", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_b10 {
            get {
                object obj = ResourceManager.GetObject("PATCH_b10", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_b10_b {
            get {
                object obj = ResourceManager.GetObject("PATCH_b10_b", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_b10_L {
            get {
                object obj = ResourceManager.GetObject("PATCH_b10_L", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_b2 {
            get {
                object obj = ResourceManager.GetObject("PATCH_b2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   搜尋類似 (Bitmap) 的類型 System.Drawing.Bitmap 的已當地語系化資源。
        /// </summary>
        internal static System.Drawing.Bitmap PATCH_b9 {
            get {
                object obj = ResourceManager.GetObject("PATCH_b9", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
