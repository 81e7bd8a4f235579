using EVVIVIO.FeatureFlags;
using EVVIVIO.FeatureFlags.Files;
using System;
using System.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace CodeContractor.FeatureManagement
{
    /// <summary>
    /// Base class to retrieve Feature Flags
    /// Flags are read from the Features*.json files in the application base directory.
    /// </summary>
    public sealed class RpaFeatureManager : FeatureManager<Features>, IRpaFeatureManager
    {
        static readonly Lazy<RpaFeatureManager> _manager = new Lazy<RpaFeatureManager>(() =>
        {
            var featureManager = new RpaFeatureManager();
            featureManager.LoadFlags();
            return featureManager;
        });

        private static RpaTestFeatureManager? _testManager;
        private static RpaTestFeatureManagerSimple? _testManagerSimple;

        public static new IRpaFeatureManager Default
        {
            get
            {
                // Inside a unit test runner a test manager always replaces the file-based one, and
                // the simple test manager takes precedence when set.
                var isInTest = Splat.ModeDetector.InUnitTestRunner();
                if (isInTest && _testManager is null)
                {
                    _testManager = new RpaTestFeatureManager();
                }

                if (isInTest && _testManagerSimple is not null)
                {
                    return _testManagerSimple;
                }

                // Outside tests the file-based manager is built and its flags loaded only on first
                // use.
                return (IRpaFeatureManager?)_testManager ?? _manager.Value;
            }
        }

        /// <inheritdoc/>
        public RpaFeatureManager(ITextReader fileSystem = null)
            : base(new[]
            {
                Path.Combine(AppContext.BaseDirectory, "Features.json"),
                Path.Combine(AppContext.BaseDirectory, "Features.Avalonia.json"),
                Path.Combine(AppContext.BaseDirectory, "Features.Custom.json"),
                Path.Combine(AppContext.BaseDirectory, "Features.Debug.json"),
            }, fileSystem)
        {
        }

        /// <summary>
        /// Defines TestFeatureManager temporarily (until the next call) with all flags that given as arguments to the function
        /// </summary>
        public static new IRpaFeatureManager SetTestManager(params Features[] enabledFeatures)
        {
            // Reuses the existing test manager and replaces its enabled set.
            _testManager ??= new RpaTestFeatureManager();
            _testManager.SetEnabledFor(enabledFeatures);
            return _testManager;
        }
        public static IRpaFeatureManager SetTestManager(bool forceInitialize, params Features[] enabledFeatures)
        {
            //force new instance regardless of previous tests for test isolation
            if (forceInitialize)
                _testManagerSimple = new RpaTestFeatureManagerSimple();
            else
                _testManagerSimple ??= new RpaTestFeatureManagerSimple();

            // Flags are only ever turned on here; earlier flags stay set unless forceInitialize
            // makes a fresh instance.
            foreach (var feature in enabledFeatures)
                _testManagerSimple.SetFlag(feature, true);
            return _testManagerSimple!;
        }

        public new static bool IsEnabled(Features feature)
            => Default.IsEnabled(feature);


        /// <summary>
        /// This is used on test methods in order to set tests manager
        /// </summary>
        private sealed class RpaTestFeatureManager : TestFeatureManager<Features>, IRpaFeatureManager {}
        private sealed class RpaTestFeatureManagerSimple : TestFeatureManagerSimple<Features>, IRpaFeatureManager { }
    }
}
