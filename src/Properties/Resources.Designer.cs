namespace WeighbridgeModule.Properties
{
    /// <summary>
    /// A strongly-typed resource class for the bitmaps in Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static System.Resources.ResourceManager resourceMan;

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new System.Resources.ResourceManager("WeighbridgeModule.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap Refresh => (System.Drawing.Bitmap)ResourceManager.GetObject("Refresh");

        internal static System.Drawing.Bitmap AddPhoto => (System.Drawing.Bitmap)ResourceManager.GetObject("AddPhoto");

        internal static System.Drawing.Bitmap Trash => (System.Drawing.Bitmap)ResourceManager.GetObject("Trash");

        internal static System.Drawing.Bitmap Error => (System.Drawing.Bitmap)ResourceManager.GetObject("Error");
    }
}
