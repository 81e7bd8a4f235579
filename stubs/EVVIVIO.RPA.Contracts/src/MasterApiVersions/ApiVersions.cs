// Stand-in for the in-house MasterApiVersions contracts: the Master version from which each API is
// served, and the Master's task folder kinds. The real thresholds are not known here; every API
// counts as served from Master 1.0 on (the stand-in Master reports 1.40.0).
namespace MasterApiVersions
{
    public static class ApiVersions
    {
        private static readonly Version First = new(1, 0);

        public static Version Data => First;
        public static Version UpdateOrCreateData => First;
        public static Version IDP => First;
        public static Version Queue => First;
        public static Version QueueItems => First;
        public static Version QueueCancelItem => First;
        public static Version QueueDraft => First;
        public static Version QueueExtended => First;
        public static Version QueueExtendedV2 => First;
        public static Version QueueFilters => First;
        public static Version RemoteTask => First;
    }

    /// <summary>Kinds of folders Master tasks live in; Template holds task templates.</summary>
    public enum Folders
    {
        Default,
        Template
    }
}
