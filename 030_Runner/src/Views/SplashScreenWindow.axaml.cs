/*
 * Splash window that loads its markup, then fills a header and a version label taken from the
 * entry assembly's informational version.
 */
using Avalonia.Controls;
using System.Reflection;

namespace Runner.Views
{
    public partial class SplashScreenWindow : Window
    {
        public SplashScreenWindow()
        {
            // Must run first, since it creates the named text blocks set below.
            InitializeComponent();

            HeaderTextBlock.Text = "EVVIVIO Runner";
            VersionTextBlock.Text = $"v {GetInformationalVersion()}";
        }

        private static string? GetInformationalVersion()
        {
            var entryAssembly = Assembly.GetEntryAssembly();

            // Yields null without an entry assembly or attribute, so the label shows only "v ".
            return entryAssembly?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
        }
    }
}
