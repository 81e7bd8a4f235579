using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using VALVINOR.Logic;
using VALVINOR.Logic.Params;

namespace VALVINOR.Core
{
    /// <summary>
    /// The registry of available activities: one prototype instance per activity type, from this
    /// assembly, the loaded assemblies, the Activities*.dll next to the program and the extended
    /// (project-local) activity assemblies. It also supplies the known types the script
    /// serializer needs.
    /// </summary>
    public static class ActivityManager
    {
        private static readonly object _sync = new object();
        private static readonly List<Assembly> _runtimeAssemblies = new List<Assembly>();
        private static readonly List<Assembly> _extendedAssemblies = new List<Assembly>();
        private static List<Activity> _list;
        private static Type[] _serializableTypes;

        /// <summary> Raised after the list has been rebuilt. </summary>
        public static event EventHandler Reloaded;

        public static List<Activity> List
        {
            get
            {
                lock (_sync)
                {
                    if (_list == null)
                    {
                        Build();
                    }

                    return _list;
                }
            }
        }

        /// <summary>
        /// Types a saved script may contain besides the declared ones: the step classes and the
        /// data-contract and enum types of activity properties (values stored as object).
        /// </summary>
        public static Type[] SerializableTypes
        {
            get
            {
                lock (_sync)
                {
                    return _serializableTypes ??= CollectSerializableTypes(List);
                }
            }
        }

        /// <summary>
        /// Rebuilds the list. With <paramref name="reloadExtended"/> the extended assemblies are
        /// read again from their files.
        /// </summary>
        public static void Reload(bool reloadExtended = false)
        {
            lock (_sync)
            {
                if (reloadExtended)
                {
                    var paths = _extendedAssemblies.Select(x => x.Location).Where(File.Exists).ToList();
                    _extendedAssemblies.Clear();
                    _extendedAssemblies.AddRange(paths.Select(Assembly.LoadFrom));
                }

                Build();
            }

            Reloaded?.Invoke(null, EventArgs.Empty);
        }

        /// <summary> Adds the activities of project-local assemblies (paths of .dll files). </summary>
        public static void AddExtendedActivites(IEnumerable<string> assemblyPaths)
        {
            lock (_sync)
            {
                foreach (var path in assemblyPaths ?? Enumerable.Empty<string>())
                {
                    var assembly = Assembly.LoadFrom(path);
                    if (!_extendedAssemblies.Contains(assembly))
                    {
                        _extendedAssemblies.Add(assembly);
                    }
                }

                Build();
            }
        }

        /// <summary> Drops every activity that came from an extended assembly. </summary>
        public static void RemoveAllExtendedActivity()
        {
            lock (_sync)
            {
                _extendedAssemblies.Clear();
                Build();
            }
        }

        /// <summary> Adds the activities of an assembly loaded at run time (e.g. from a package). </summary>
        public static void LoadActivitiesRuntime(Assembly assembly)
        {
            lock (_sync)
            {
                if (!_runtimeAssemblies.Contains(assembly))
                {
                    _runtimeAssemblies.Add(assembly);
                }

                Build();
            }
        }

        private static void Build()
        {
            var assemblies = new List<Assembly> { typeof(Activity).Assembly };
            assemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies().Where(ReferencesThisAssembly));
            foreach (var file in Directory.EnumerateFiles(AppContext.BaseDirectory, "Activities*.dll"))
            {
                try
                {
                    assemblies.Add(Assembly.LoadFrom(file));
                }
                catch (BadImageFormatException)
                {
                }
            }

            assemblies.AddRange(_runtimeAssemblies);
            assemblies.AddRange(_extendedAssemblies);

            var list = new List<Activity>();
            foreach (var type in assemblies.Distinct().SelectMany(GetActivityTypes).Distinct())
            {
                Activity activity;
                try
                {
                    activity = (Activity)Activator.CreateInstance(type);
                }
                catch (TargetInvocationException ex)
                {
                    // An activity that cannot be created here (e.g. it needs another platform)
                    // is left out rather than failing every script.
                    NLog.LogManager.GetCurrentClassLogger().Warn(ex.InnerException, type.FullName);
                    continue;
                }

                // A type loaded twice (e.g. an extended copy of a shipped assembly): the later one
                // wins.
                list.RemoveAll(x => x.GetType().FullName == type.FullName);
                list.Add(activity);
            }

            _list = list;
            _serializableTypes = null;
        }

        private static bool ReferencesThisAssembly(Assembly assembly)
        {
            var name = typeof(Activity).Assembly.GetName().Name;
            return !assembly.IsDynamic && assembly.GetReferencedAssemblies().Any(x => x.Name == name);
        }

        private static IEnumerable<Type> GetActivityTypes(Assembly assembly)
        {
            Type[] types;
            try
            {
                // Non-public activities too: parts declare panel activities internal (046's SQL
                // steps), and saved steps are resolved through this list.
                types = assembly.GetTypes();
            }
            catch (Exception ex) when (ex is ReflectionTypeLoadException || ex is FileNotFoundException || ex is FileLoadException)
            {
                return Enumerable.Empty<Type>();
            }

            return types.Where(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters
                                    && t.GetConstructor(Type.EmptyTypes) != null);
        }

        private static Type[] CollectSerializableTypes(IEnumerable<Activity> activities)
        {
            var types = new HashSet<Type>
            {
                typeof(ExecutableStep), typeof(CommentStep), typeof(UnresolvedStep),
                typeof(Parameter), typeof(Variable), typeof(ExpressionArguments), typeof(ArgumentItem),
                typeof(List<string>), typeof(List<object>), typeof(Dictionary<string, object>)
            };

            foreach (var property in activities.SelectMany(x => x.Properties))
            {
                var type = Nullable.GetUnderlyingType(property.Type) ?? property.Type;
                if (type.IsEnum || (!type.IsAbstract && !type.IsInterface && !type.ContainsGenericParameters
                                    && (type.IsDefined(typeof(DataContractAttribute), false) || type.IsDefined(typeof(CollectionDataContractAttribute), false))))
                {
                    types.Add(type);
                }
            }

            return types.ToArray();
        }
    }
}
