using System;
using System.IO;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32.SafeHandles;

namespace ObsaNex.Helpers.Pipes.Utils;

public static class NativeNamedPipe
{
    private const PipeTransmissionMode NativePipeTransmissionMode = PipeTransmissionMode.Byte;
    private const uint PipeBufferSize = ushort.MaxValue;
    private const uint PipeDefaultTimeout = uint.MinValue;
    private const string PipePrefix = "\\\\.\\pipe\\"; // file prefix

    private const uint PIPE_ACCESS_DUPLEX = 0x00000003u;
    private const uint PIPE_ACCESS_INBOUND = 0x00000001u;
    private const uint PIPE_ACCESS_OUTBOUND = 0x00000002u;
    private const uint FILE_FLAG_OVERLAPPED = 0x40000000u;

    private const uint PIPE_TYPE_BYTE = 0x00000000u;
    private const uint PIPE_TYPE_MESSAGE = 0x00000004u;

    private const uint PIPE_READMODE_BYTE = 0x00000000u;
    private const uint PIPE_READMODE_MESSAGE = 0x00000002u;

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern SafePipeHandle CreateNamedPipe(
        string lpName,
        uint dwOpenMode,
        uint dwPipeMode,
        uint nMaxInstances,
        uint nOutBufferSize,
        uint nInBufferSize,
        uint nDefaultTimeOut,
        SecurityAttributes? securityAttributes);

    [StructLayout(LayoutKind.Sequential)]
    private sealed class SecurityAttributes
    {
        public int Length = 12;
        public IntPtr LpSecurityDescriptor = IntPtr.Zero;
        public bool InheritHandle;
    }

    public static NamedPipeServerStream CreateNamedPipeServerStream(string pipeName, PipeDirection pipeDirection, int maxInstances,
        PipeOptions pipeOptions)
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            var pipeSecurity = new PipeSecurity();
            var pipeAccessRule = new PipeAccessRule(
                new SecurityIdentifier(WellKnownSidType.LocalSid, null),
                PipeAccessRights.FullControl,
                AccessControlType.Allow);
            pipeSecurity.AddAccessRule(pipeAccessRule);
            if (maxInstances < 0 || maxInstances > 255)
            {
                maxInstances = 255;
            }

            return CreateNamedPipeServerStreamAsWindows(pipeName, pipeDirection, (uint)maxInstances
                , NativePipeTransmissionMode, pipeOptions, pipeSecurity);
        }

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            var pipe = new NamedPipeServerStream(pipeName, pipeDirection, maxInstances, NativePipeTransmissionMode
                , pipeOptions);
            var socketPath = Path.Combine(Path.GetTempPath(), "CoreFxPipe_" + pipeName);
            var oldMode = File.GetUnixFileMode(socketPath);
            var mode = oldMode | UnixFileMode.OtherWrite | UnixFileMode.OtherRead | UnixFileMode.StickyBit;
            File.SetUnixFileMode(socketPath, mode);

            return pipe;
        }

        throw new NotImplementedException("This platform is not supported.");
    }

    private static NamedPipeServerStream CreateNamedPipeServerStreamAsWindows(string pipeName,
        PipeDirection pipeDirection, uint maxInstances, PipeTransmissionMode pipeTransmissionMode,
        PipeOptions pipeOptions, PipeSecurity pipeSecurity)
    {
        var pipeSecurityRule = new CommonSecurityDescriptor(false, false,
            pipeSecurity.GetSecurityDescriptorBinaryForm(), 0);
        var desriptor = new byte[pipeSecurityRule.BinaryLength];
        pipeSecurityRule.GetBinaryForm(desriptor, 0);
        var pinnedBinaryPipeSecurity = GCHandle.Alloc(desriptor, GCHandleType.Pinned);
        var securityAttributes = GetSecurityAttributes(pinnedBinaryPipeSecurity);
        var transmissionMode = GetPipeTransmissionMode(pipeTransmissionMode);
        var openMode = GetOpenMode(pipeDirection);
        var fullName = PipePrefix + pipeName;

        try
        {
            var pipeHandle = CreateNamedPipe(fullName, openMode, transmissionMode, maxInstances, PipeBufferSize
                , PipeBufferSize, PipeDefaultTimeout, securityAttributes);
            if (pipeHandle.IsInvalid)
            {
                var lastError = Marshal.GetLastWin32Error();
                var hr = Marshal.GetHRForLastWin32Error();
                pipeHandle.Dispose();
                throw new InvalidOperationException($"Create NamedPipeServerStream failed. Error number: {lastError}"
                    , Marshal.GetExceptionForHR(hr));
            }

            try
            {
                var isAsync = pipeOptions.HasFlag(PipeOptions.Asynchronous);
                return new NamedPipeServerStream(pipeDirection, isAsync, false, pipeHandle);
            }
            catch (Exception)
            {
                pipeHandle.Dispose();
                throw;
            }
        }
        finally
        {
            pinnedBinaryPipeSecurity.Free();
        }
    }

    private static uint GetOpenMode(PipeDirection pipeDirection)
    {
        return pipeDirection switch
        {
            PipeDirection.In => PIPE_ACCESS_INBOUND | FILE_FLAG_OVERLAPPED,
            PipeDirection.Out => PIPE_ACCESS_OUTBOUND | FILE_FLAG_OVERLAPPED,
            PipeDirection.InOut => PIPE_ACCESS_DUPLEX | FILE_FLAG_OVERLAPPED,
            _ => throw new ArgumentOutOfRangeException(nameof(pipeDirection), pipeDirection, null)
        };
    }

    private static uint GetPipeTransmissionMode(PipeTransmissionMode pipeTransmissionMode)
    {
        return pipeTransmissionMode switch
        {
            PipeTransmissionMode.Byte => PIPE_TYPE_BYTE | PIPE_READMODE_BYTE,
            _ => throw new ArgumentOutOfRangeException(nameof(pipeTransmissionMode), pipeTransmissionMode, null)
        };
    }

    private static SecurityAttributes GetSecurityAttributes(GCHandle securityDescriptorPinnedHandle)
    {
        var securityAttributes = new SecurityAttributes
        {
            InheritHandle = false,
        };
        securityAttributes.Length = Marshal.SizeOf(securityAttributes);
        securityAttributes.LpSecurityDescriptor = securityDescriptorPinnedHandle.AddrOfPinnedObject();
        return securityAttributes;
    }
}
