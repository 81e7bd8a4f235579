// Namespaces that 066 imports but whose types are not in the tree.
namespace Robot.Core.Errors
{
}

namespace Robot.Core.Data
{
}
