// Namespaces that files import without using anything from them; declared so the imports resolve.
namespace Activities.Web.Core.CoreBrowsers.ChromiumBrowsers { }
namespace Activities.Web.Core.Settings { }
namespace Activities.Web.DataContracts { }
namespace Activities.Web.Core.Browsers { }
namespace Activities.Web.Core.Elements { }
namespace Activities.Web.Core.Extensions { }
namespace Activities.Web.Core.WebActions { }
namespace Activities.Web.Core.EventCatcher { }
namespace Web.Core.WebActions { }
namespace Web.Core.Browsers { }
