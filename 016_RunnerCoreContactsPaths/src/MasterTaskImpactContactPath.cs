/*
 * Builds a contact's folders from a GUID instead of a name: the folder is the GUID text under the
 * contacts root, with History and MasterTaskImpactContactSettings.json inside it.
 */
using System;

namespace Runner.Core.Contacts.Paths
{
    public sealed class MasterTaskImpactContactPath : IContactGuidPaths
    {
        public string ContactPath { get; set; }
        public string ContactSettingsFilename { get; set; }
        public string HistoryFolder { get; set; }

        public void BuildPaths(Guid guid)
        {
            // An empty GUID is rejected before any property is assigned.
            if (guid == default(Guid))
            {
                throw new ArgumentOutOfRangeException(nameof(guid));
            }

            ContactPath = PathBuilder.BuildMasterTaskImpactContactPath(guid);
            HistoryFolder = PathBuilder.BuildHistoryPath(ContactPath);
            ContactSettingsFilename = PathBuilder.BuildMasterTaskImpactSettingsFilename(ContactPath);
        }
    }
}
