// Namespaces that the activity files import without using anything from them; declared so the imports resolve.
namespace VALVINOR.Core.Extensions { }
namespace VALVINOR.Core.Utils { }
namespace VALVINOR.Core.Parsers { }
namespace VALVINOR.Core.TypeConverters { }
namespace VALVINOR.Core.Activities.Trees { }
namespace VALVINOR.Core.Attributes.OptionsAuxAttributes { }
namespace VALVINOR.Core.Attributes.TypeEditorAttributes { }
namespace BR.AN.PackagesServices { }
namespace Web.Core.Exceptions { }
