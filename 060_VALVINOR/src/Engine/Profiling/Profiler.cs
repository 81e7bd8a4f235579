/*
 * Collects per-step timing: the engine reports each step execution through ProfileStep, which
 * folds it into one ProfilingData entry per step id. Start clears earlier results and sets
 * IsRunning, and Stop only clears IsRunning; ProfileStep itself does not check IsRunning.
 */
using VALVINOR.Core;
using VALVINOR.Engine.Profiling.Helpers;
using System.Collections.Generic;
using System.Linq;

namespace VALVINOR.Engine.Profiling
{
    public class Profiler : PropertyChangedCatcher
    {
        private bool _isRunning;

        public List<ProfilingData> Data { get; } = new List<ProfilingData>();

        public bool IsRunning
        {
            get => _isRunning;
            private set
            {
                if (_isRunning == value)
                {
                    return;
                }

                _isRunning = value;
                RaisePropertyChanged(nameof(IsRunning));
            }
        }

        internal void ProfileStep(string scriptName, string scriptPath, string stepId, string stepTitle, long elapsedMilliseconds)
        {
            // Entries are matched by step id alone, so the same id reported from another script
            // adds to the existing entry, which keeps the names and title from its first report.
            var existingData = Data.FirstOrDefault(x => x.StepId == stepId);
            if (existingData == null)
            {
                existingData = new ProfilingData(scriptName, scriptPath, stepId, stepTitle);
                Data.Add(existingData);
            }

            existingData.CallCount++;
            existingData.TotalMilliseconds += elapsedMilliseconds;
        }

        public void Start()
        {
            Data.Clear();
            IsRunning = true;
            // Raised again on top of the setter, so listeners are notified even when IsRunning was
            // already true.
            RaisePropertyChanged(nameof(IsRunning));
        }

        public void Stop()
        {
            IsRunning = false;
            RaisePropertyChanged(nameof(IsRunning));
        }

        public Profiler Clone()
        {
            Profiler clone = new Profiler();
            // Copies the entry references, not the entries, so later ProfileStep calls on this
            // profiler change counts seen through the clone; the clone starts with IsRunning
            // false.
            clone.Data.AddRange(Data);
            return clone;
        }
    }
}
