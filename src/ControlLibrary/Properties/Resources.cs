using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;

namespace ControlLibrary.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [DebuggerNonUserCode()]
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("ControlLibrary.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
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

        public static string M_AllSel
        {
            get
            {
                return ResourceManager.GetString("M_AllSel", resourceCulture);
            }
        }

        public static string M_Config
        {
            get
            {
                return ResourceManager.GetString("M_Config", resourceCulture);
            }
        }

        public static string M_Update
        {
            get
            {
                return ResourceManager.GetString("M_Update", resourceCulture);
            }
        }
    }
}
