// Namespaces the files name whose own types are not used here.
namespace UI.Core { }
namespace UI.ComponentModel { }
namespace UI.Controls.Flowchart.Automation { }
