/*
 * Contract for path sets whose contact folder is derived from a GUID.
 */
using System;

namespace Runner.Core.Contacts.Paths
{
    public interface IContactGuidPaths : IContactPaths
    {
        void BuildPaths(Guid guid);
    }
}
