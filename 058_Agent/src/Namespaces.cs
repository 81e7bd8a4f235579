// Namespace that App.xaml.cs and Program.cs name in using directives; no type from it is used.
namespace EVVIVIO.FeatureFlags.Extensions { }
