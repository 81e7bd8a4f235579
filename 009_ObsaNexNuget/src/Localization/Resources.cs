namespace ObsaNex.Nuget.Localization;

/// <summary>
/// Texts of ObsaNex.Nuget. The resource file is not in the tree and its text is lost: each key stands as its text.
/// </summary>
internal static class Resources
{
    internal static string LocalDependencyService_LoadFromMaster_ErrorLoading => nameof(LocalDependencyService_LoadFromMaster_ErrorLoading);
}
