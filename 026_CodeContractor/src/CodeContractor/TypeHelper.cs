/*
 * Resolves types by name across loaded assemblies and builds readable C#-style names for generic
 * types. GetRepresentation and CreateRepresentationByType recurse through enclosing and argument
 * types while taking arguments from one shared list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Runtime.Loader;
using System;

namespace CodeContractor
{
    public static class TypeHelper
    {
        /// <summary>
        /// Matches a dotted name containing ".Enumerable" up to the next "&lt;"; for example,
        /// System.Linq.Enumerable+Iterator&lt;System.Int32&gt; becomes
        /// IEnumerable&lt;System.Int32&gt;.
        /// </summary>
        private static readonly Regex RegexEnumerable = new Regex(@"[\w\.]+\.Enumerable.*?(?=<)", RegexOptions.Compiled);

        /// <summary>
        /// Assembly-qualified names load their assembly through the default load context. The type
        /// resolver then falls back to scanning every assembly in the current domain. Because
        /// throwOnError is false, a name that cannot be resolved yields null instead of an
        /// exception.
        /// </summary>
        public static Type GetTypeByFullName(string fullName)
        {
            // ALC.Default is used to load the assembly.
            return Type.GetType(fullName, AssemblyLoadContext.Default.LoadFromAssemblyName,
                (typeAssembly, typeName, ignoreCase) =>
                {
                    // If the assembly is specified, try to load it from that.
                    Type type;
                    // typeAssembly is null when the name has no assembly part.
                    if (typeAssembly != null)
                    {
                        type = typeAssembly.GetType(typeName, false, ignoreCase);
                    }

                    // Search normally for already loaded assemblies
                    else
                    {
                        type = Type.GetType(typeName, false, ignoreCase);
                    }

                    if (type != null) return type;

                    var assemblies = AppDomain.CurrentDomain.GetAssemblies();
                    foreach (var assembly in assemblies)
                    {
                        type = assembly.GetType(typeName, false, ignoreCase);
                        if (type != null)
                        {
                            return type;
                        }
                    }
                    return null;

                }, false);
        }

        public static string GetRepresentation(this Type type, bool trimArgCount = true)
        {
            // A null type is shown as System.Object.
            if (type == null)
                return typeof(object).FullName;

            if (type.IsGenericType)
            {
                // The list holds all generic arguments, including those of enclosing types, and
                // the recursive calls consume it from the front.
                var args = type.GetGenericArguments().ToList();
                return CreateRepresentationByType(type, trimArgCount, args);
            }
            else
                // Tipo normal.
                return type.FullName;
        }

        private static string CreateRepresentationByType(Type type, bool trimArgCount, List<Type> availableArguments)
        {
            if (type.IsGenericType)
            {
                // Los nombres de tipos genreicos terminan con "`N", donde N es el número de argumentos
                string name = type.Name;
                // With trimArgCount false the arity suffix stays, as in List`1<System.Int32>.
                if (trimArgCount && name.IndexOf("`") > -1)
                    name = name.Substring(0, name.IndexOf("`"));

                // Si el tipo está anidado, le añade el tipo contenedor.
                if (type.DeclaringType != null)
                    name = CreateRepresentationByType(type.DeclaringType, trimArgCount, availableArguments) + "+" + name;

                // Tipos genéricos, le añade los argumentos.
                string genericParameters = "";
                var args = type.GetGenericArguments();
                // Each level takes arguments from the front of the shared list. For
                // Outer<A>.Inner<B> the declaring type consumes A and Inner gets B, giving
                // Outer<A>+Inner<B>. The count check stops the loop when the list runs out.
                for (int i = 0; i < args.Length && availableArguments.Count > 0; i++)
                {
                    if (i != 0)
                        genericParameters += ", ";
                    genericParameters += GetRepresentation(availableArguments[0], trimArgCount);
                    availableArguments.RemoveAt(0);
                }
                if (genericParameters.Length > 0)
                {
                    // Nullable<int> is written as System.Int32?. Other generics use angle
                    // brackets, e.g. Dictionary<System.String, List<System.Int32>>; generic names
                    // have no namespace because type.Name is used.
                    if (name == "Nullable")
                        name = genericParameters + "?";
                    else
                        name = name + "<" + genericParameters + ">";

                }

                // This runs at every recursion level, so it also rewrites a declaring type's
                // prefix.
                name = RegexEnumerable.Replace(name, "IEnumerable");

                return name;
            }
            else
                return type.FullName;
        }
    }
}
