// Namespaces that files import without using anything from them; declared so the imports resolve.

namespace EVVIVIO.FeatureFlags.Limitations.Activities
{
}

namespace BR.Collections
{
}
