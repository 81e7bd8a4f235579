namespace VALVINOR.Engine.Fingerprint
{
    /// <summary>
    /// Identifying information about the machine the robot runs on.
    /// </summary>
    public interface ISystemFingerprint
    {
        /// <summary>
        /// Gathers the information from the current machine.
        /// </summary>
        void GetInfo();

        /// <summary>
        /// A hash of the gathered information: equal on the same machine, different across machines.
        /// </summary>
        string GetHashString();
    }
}
