// Namespaces that the sources name in using directives; no type from them is used.
namespace VALVINOR.Core.Extensions { }
namespace Core { }
namespace Core.ActivitiesTypes.Inputs { }
namespace Core.ActivitiesTypes.Outputs { }
