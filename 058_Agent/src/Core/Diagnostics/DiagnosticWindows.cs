namespace Agent.Core.Diagnostics
{
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Linq;
    using System.Windows;

    using Models;

    /// <summary>
    /// Diagnostics of this Windows machine: a screenshot of all screens, memory load, the processes that
    /// used the most CPU time and the last entries of the system or application event log.
    /// </summary>
    public sealed class DiagnosticWindows : IDiagnosticProvider
    {
        public byte[] GetScreenshotData(float defaultDpi = 96.0f)
        {
            // WPF gives the virtual screen in device-independent units; the system DPI turns them into pixels.
            float scale;
            using (var screen = Graphics.FromHwnd(IntPtr.Zero))
            {
                scale = screen.DpiX / defaultDpi;
            }

            var left = (int)(SystemParameters.VirtualScreenLeft * scale);
            var top = (int)(SystemParameters.VirtualScreenTop * scale);
            var width = (int)(SystemParameters.VirtualScreenWidth * scale);
            var height = (int)(SystemParameters.VirtualScreenHeight * scale);

            using var bitmap = new Bitmap(width, height);
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.CopyFromScreen(left, top, 0, 0, bitmap.Size);
            }

            using var stream = new MemoryStream();
            bitmap.Save(stream, ImageFormat.Bmp);
            return stream.ToArray();
        }

        public string GetAllocatedMemoryPercent()
        {
            var info = GC.GetGCMemoryInfo();
            return $"{100.0 * info.MemoryLoadBytes / info.TotalAvailableMemoryBytes:F1}%";
        }

        public List<Models.Process> GetTopConsumingProcesses(int processesCount = 10)
        {
            var result = new List<Models.Process>();
            foreach (var process in System.Diagnostics.Process.GetProcesses())
            {
                using (process)
                {
                    try
                    {
                        result.Add(new Models.Process
                        {
                            Id = process.Id,
                            Name = process.ProcessName,
                            TotalProcessorTime = process.TotalProcessorTime,
                            WorkingSet = process.WorkingSet64
                        });
                    }
                    catch (Exception)
                    {
                        // Processes of other users or ones that ended meanwhile cannot be read.
                    }
                }
            }

            return result.OrderByDescending(p => p.TotalProcessorTime).Take(processesCount).ToList();
        }

        public List<EventMessage> GetLastMessagesFromEventLog(EventProvider eventProvider, int eventCount = 10)
        {
            using var eventLog = new EventLog(eventProvider.ToString());
            var entries = eventLog.Entries;
            var result = new List<EventMessage>();
            for (var i = entries.Count - 1; i >= 0 && result.Count < eventCount; i--)
            {
                var entry = entries[i];
                result.Add(new EventMessage
                {
                    TimeGenerated = entry.TimeGenerated,
                    EntryType = entry.EntryType.ToString(),
                    Source = entry.Source,
                    Message = entry.Message
                });
            }

            return result;
        }
    }
}
