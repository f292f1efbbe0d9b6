using System.CodeDom.Compiler;
using System.Diagnostics;

namespace Resto.Front.Api.MivoFen.Resources
{
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [DebuggerNonUserCode()]
    internal class Language
    {
        
        private static System.Resources.ResourceManager resourceMan;
        
        private static System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Language()
        {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resto.Front.Api.MivoFen.Resources.Language", typeof(Language).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string BtnInvoiceCopyCaption
        {
            get
            {
                return ResourceManager.GetString("BtnInvoiceCopyCaption", resourceCulture);
            }
        }
        
        internal static string BtnPrintInvoice
        {
            get
            {
                return ResourceManager.GetString("BtnPrintInvoice", resourceCulture);
            }
        }
        
        internal static string BuyerInfoButtonCaption
        {
            get
            {
                return ResourceManager.GetString("BuyerInfoButtonCaption", resourceCulture);
            }
        }
        
        internal static string GuestInfoAddress
        {
            get
            {
                return ResourceManager.GetString("GuestInfoAddress", resourceCulture);
            }
        }
        
        internal static string GuestInfoBtnCancel
        {
            get
            {
                return ResourceManager.GetString("GuestInfoBtnCancel", resourceCulture);
            }
        }
        
        internal static string GuestInfoBtnClear
        {
            get
            {
                return ResourceManager.GetString("GuestInfoBtnClear", resourceCulture);
            }
        }
        
        internal static string GuestInfoBtnOk
        {
            get
            {
                return ResourceManager.GetString("GuestInfoBtnOk", resourceCulture);
            }
        }
        
        internal static string GuestInfoCity
        {
            get
            {
                return ResourceManager.GetString("GuestInfoCity", resourceCulture);
            }
        }
        
        internal static string GuestInfoClientNumber
        {
            get
            {
                return ResourceManager.GetString("GuestInfoClientNumber", resourceCulture);
            }
        }
        
        internal static string GuestInfoCountry
        {
            get
            {
                return ResourceManager.GetString("GuestInfoCountry", resourceCulture);
            }
        }
        
        internal static string GuestInfoIdType
        {
            get
            {
                return ResourceManager.GetString("GuestInfoIdType", resourceCulture);
            }
        }
        
        internal static string GuestInfoName
        {
            get
            {
                return ResourceManager.GetString("GuestInfoName", resourceCulture);
            }
        }
        
        internal static string GuestInfoNote
        {
            get
            {
                return ResourceManager.GetString("GuestInfoNote", resourceCulture);
            }
        }
        
        internal static string GuestInfoTic
        {
            get
            {
                return ResourceManager.GetString("GuestInfoTic", resourceCulture);
            }
        }
        
        internal static string GuestInfoWindowTitle
        {
            get
            {
                return ResourceManager.GetString("GuestInfoWindowTitle", resourceCulture);
            }
        }
        
        internal static string IdTypeId
        {
            get
            {
                return ResourceManager.GetString("IdTypeId", resourceCulture);
            }
        }
        
        internal static string IdTypePass
        {
            get
            {
                return ResourceManager.GetString("IdTypePass", resourceCulture);
            }
        }
        
        internal static string IdTypeSoc
        {
            get
            {
                return ResourceManager.GetString("IdTypeSoc", resourceCulture);
            }
        }
        
        internal static string IdTypeTax
        {
            get
            {
                return ResourceManager.GetString("IdTypeTax", resourceCulture);
            }
        }
        
        internal static string IdTypeTin
        {
            get
            {
                return ResourceManager.GetString("IdTypeTin", resourceCulture);
            }
        }
        
        internal static string IdTypeVat
        {
            get
            {
                return ResourceManager.GetString("IdTypeVat", resourceCulture);
            }
        }
        
        internal static string InvoiceCopy
        {
            get
            {
                return ResourceManager.GetString("InvoiceCopy", resourceCulture);
            }
        }
    }
}
