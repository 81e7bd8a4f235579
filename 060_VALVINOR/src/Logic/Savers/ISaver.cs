/*
 * Saves any IRobotizationFile; each read method returns its object and reports errors through an
 * out Exception parameter.
 */
using System;

namespace VALVINOR.Logic.Savers
{
    public interface ISaver
    {
        void Save<T>(T objectToSave)
            where T : IRobotizationFile;

        RobotizationProject ReadProject(out Exception exception);

        Script ReadScript(out Exception exception);

        T Read<T>(out Exception exception) where T : class;
    }
}
