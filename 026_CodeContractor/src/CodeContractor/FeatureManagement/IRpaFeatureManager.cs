using EVVIVIO.FeatureFlags;

namespace CodeContractor.FeatureManagement;

/// <summary>
/// The feature manager of the RPA products, keyed by <see cref="Features"/>.
/// </summary>
public interface IRpaFeatureManager : IFeatureManager<Features>
{
}
