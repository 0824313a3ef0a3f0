namespace xWaveSimulator
{
    /// <summary>
    /// The start-up configuration of the Windows Forms application.
    /// </summary>
    internal static class ApplicationConfiguration
    {
        public static void Initialize()
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
        }
    }
}
