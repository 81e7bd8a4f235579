/*
 * Starts the Avalonia desktop app unless another process named Runner already runs in the same
 * session.
 */
using Avalonia;
using Avalonia.ReactiveUI;
using System;
using Avalonia.Controls;
using System.Diagnostics;
using System.Linq;

namespace Runner
{
    internal class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            if(!IsRunnerAlreadyWorks())
            {
                // When a duplicate is found, Main returns without starting any UI.
                BuildAvaloniaApp().WithInterFont().StartWithClassicDesktopLifetime(args);
            }
        }

        public static bool IsRunnerAlreadyWorks()
        {
            var currentSessionId = Process.GetCurrentProcess().SessionId;
            // The count includes this process, so > 1 means another instance exists. ProcessName
            // has no extension, and the match is case-sensitive.
            return Process.GetProcesses().Count(proc => proc.SessionId.Equals(currentSessionId) && proc.ProcessName.Equals("Runner")) > 1;
        }

        public static AppBuilder BuildAvaloniaApp()
            => AppBuilder.Configure<App>()
                .UsePlatformDetect()
                .LogToTrace().UseReactiveUI();
    }
}
