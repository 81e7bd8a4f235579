// Namespaces that Core/Interfaces.cs names in using directives; no type from them is used.
namespace Core { }
namespace Core.Models { }
namespace Core.XML { }
