namespace WebGameShellCef1.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("WebGameShellCef1.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static byte[] shiden
        {
            get { return ((byte[])(ResourceManager.GetObject("shiden", resourceCulture))); }
        }

        internal static byte[] shideo
        {
            get { return ((byte[])(ResourceManager.GetObject("shideo", resourceCulture))); }
        }

        internal static byte[] sminn
        {
            get { return ((byte[])(ResourceManager.GetObject("sminn", resourceCulture))); }
        }

        internal static byte[] smino
        {
            get { return ((byte[])(ResourceManager.GetObject("smino", resourceCulture))); }
        }

        internal static byte[] smaxn
        {
            get { return ((byte[])(ResourceManager.GetObject("smaxn", resourceCulture))); }
        }

        internal static byte[] smaxo
        {
            get { return ((byte[])(ResourceManager.GetObject("smaxo", resourceCulture))); }
        }

        internal static byte[] smaxdn
        {
            get { return ((byte[])(ResourceManager.GetObject("smaxdn", resourceCulture))); }
        }

        internal static byte[] smaxdo
        {
            get { return ((byte[])(ResourceManager.GetObject("smaxdo", resourceCulture))); }
        }

        internal static byte[] sclosen
        {
            get { return ((byte[])(ResourceManager.GetObject("sclosen", resourceCulture))); }
        }

        internal static byte[] scloseo
        {
            get { return ((byte[])(ResourceManager.GetObject("scloseo", resourceCulture))); }
        }

        internal static byte[] soptionn
        {
            get { return ((byte[])(ResourceManager.GetObject("soptionn", resourceCulture))); }
        }

        internal static byte[] soptiono
        {
            get { return ((byte[])(ResourceManager.GetObject("soptiono", resourceCulture))); }
        }

        internal static byte[] bg
        {
            get { return ((byte[])(ResourceManager.GetObject("bg", resourceCulture))); }
        }

        internal static byte[] minn
        {
            get { return ((byte[])(ResourceManager.GetObject("minn", resourceCulture))); }
        }

        internal static byte[] mino
        {
            get { return ((byte[])(ResourceManager.GetObject("mino", resourceCulture))); }
        }

        internal static byte[] closen
        {
            get { return ((byte[])(ResourceManager.GetObject("closen", resourceCulture))); }
        }

        internal static byte[] closeo
        {
            get { return ((byte[])(ResourceManager.GetObject("closeo", resourceCulture))); }
        }

        internal static byte[] clearn
        {
            get { return ((byte[])(ResourceManager.GetObject("clearn", resourceCulture))); }
        }

        internal static byte[] clearo
        {
            get { return ((byte[])(ResourceManager.GetObject("clearo", resourceCulture))); }
        }

        internal static global::System.Drawing.Icon icon
        {
            get { return ((global::System.Drawing.Icon)(ResourceManager.GetObject("icon", resourceCulture))); }
        }
    }
}
