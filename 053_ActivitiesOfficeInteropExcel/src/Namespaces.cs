// Namespaces the files name in a using whose types are elsewhere now.
namespace VALVINOR.Core.Entities { }
