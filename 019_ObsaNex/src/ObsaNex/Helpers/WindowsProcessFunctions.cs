using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace ObsaNex.Helpers;

/// <summary>
/// Reads the parent id with NtQueryInformationProcess.
/// </summary>
public sealed class WindowsProcessFunctions : IProcessFunctions
{
    [StructLayout(LayoutKind.Sequential)]
    private struct ProcessBasicInformation
    {
        public IntPtr Reserved1;
        public IntPtr PebBaseAddress;
        public IntPtr Reserved2_0;
        public IntPtr Reserved2_1;
        public IntPtr UniqueProcessId;
        public IntPtr InheritedFromUniqueProcessId;
    }

    [DllImport("ntdll.dll")]
    private static extern int NtQueryInformationProcess(IntPtr processHandle, int processInformationClass,
        ref ProcessBasicInformation processInformation, int processInformationLength, out int returnLength);

    public Process? GetParent(Process process)
    {
        try
        {
            var info = new ProcessBasicInformation();
            int status = NtQueryInformationProcess(process.Handle, 0, ref info, Marshal.SizeOf(info), out _);
            return status != 0 ? null : Process.GetProcessById(info.InheritedFromUniqueProcessId.ToInt32());
        }
        catch (Exception e) when (e is ArgumentException or InvalidOperationException or System.ComponentModel.Win32Exception)
        {
            return null;
        }
    }
}
