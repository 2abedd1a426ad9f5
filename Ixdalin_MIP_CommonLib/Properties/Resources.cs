namespace Ixdalin_MIP_CommonLib.Properties
{
    /// <summary>
    /// The common library's images, read from Properties/Resources.resx.
    /// </summary>
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("Ixdalin_MIP_CommonLib.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// The top node image that all the plug-ins share.
        /// </summary>
        public static System.Drawing.Bitmap Ixdalin_TopNode_Single
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Ixdalin_TopNode_Single"); }
        }
    }
}
