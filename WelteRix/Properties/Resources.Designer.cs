namespace WelteRix.Properties
{
    /// <summary>
    /// Acceso con tipo a los recursos de Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("WelteRix.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static string ProgramName => ResourceManager.GetString("ProgramName");

        internal static string ParametrosAuditaNET => ResourceManager.GetString("ParametrosAuditaNET");
    }
}
