// Namespaces that the picker files import without using anything from them; declared so the imports resolve
// (VisualProvider.WindowsDesktop is 032's Windows-only assembly).
namespace VisualProvider.WindowsDesktop { }
