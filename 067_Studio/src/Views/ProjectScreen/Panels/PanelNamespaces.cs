// Namespace UserVariablesPanelView imports; it holds no type in this tree (see Namespaces.cs).
namespace Studio.Utils.Extensions { }
