// Stands for Material.Avalonia (package not served): the Runner imports these namespaces of the package without
// using a type from them, so each holds only this marker to make the namespace exist.
namespace Material.Styles.Models { internal static class NamespaceMarker { } }
namespace Material.Styles.Controls { internal static class NamespaceMarker { } }
namespace Material.Extensions { internal static class NamespaceMarker { } }
