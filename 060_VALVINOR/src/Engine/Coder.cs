using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using CodeContractor;
using Microsoft.CodeAnalysis.CSharp;
using ObsaNex.Assemblies;
using Splat;

namespace VALVINOR.Engine
{
    /// <summary>
    /// Evaluates C# expressions of script steps. The expression is compiled (once per distinct
    /// source, by 026's CSExpressionExecutor) into a method that receives the context variables
    /// as typed locals.
    /// </summary>
    public static partial class Coder
    {
        private const string ClassName = "ValvinorExpression";

        public static IReadOnlyList<string> DefaultNamespaces { get; } = new[]
        {
            "System", "System.Collections", "System.Collections.Generic", "System.Data", "System.Globalization",
            "System.IO", "System.Linq", "System.Text", "System.Text.RegularExpressions", "System.Threading.Tasks"
        };

        /// <summary>
        /// Evaluates <paramref name="expression"/> with the variables of <paramref name="context"/>
        /// in scope and converts the result to <paramref name="resultType"/> when one is given.
        /// </summary>
        public static object ExecuteExpression(string expression, IEnumerable<string> namespaces, Context context, Type resultType = null)
        {
            var result = Run("__Result = (object)(" + expression + Environment.NewLine + ");", namespaces, context, false);
            return resultType == null ? result : ConvertTo(result, resultType);
        }

        /// <summary>
        /// Runs C# statements with the context variables in scope; values the code assigns to them
        /// are written back to the context.
        /// </summary>
        public static void ExecuteCode(string code, IEnumerable<string> namespaces, Context context)
        {
            Run(code, namespaces, context, true);
        }

        private static object Run(string body, IEnumerable<string> namespaces, Context context, bool writeBack)
        {
            if (Locator.Current.GetService<IAssemblyLoadContextService>() == null)
            {
                Locator.CurrentMutable.RegisterLazySingleton<IAssemblyLoadContextService>(() => new AssemblyLoadContextService());
            }

            var variables = (context ?? Enumerable.Empty<ContextVariable>())
                .Where(x => SyntaxFacts.IsValidIdentifier(x.Name) && SyntaxFacts.GetKeywordKind(x.Name) == SyntaxKind.None)
                .ToList();

            // Variables are public fields of the generated class, so the code reads and assigns
            // them by name and the new values can be read back. The user's first line follows
            // "public void Execute()" and "{", which the compiler's error lines are counted from.
            var source = new StringBuilder();
            foreach (var ns in (namespaces ?? DefaultNamespaces).Distinct())
            {
                source.Append("using ").Append(ns).AppendLine(";");
            }

            source.AppendLine("public class " + ClassName + " {");
            source.AppendLine("public object __Result;");
            foreach (var variable in variables)
            {
                source.AppendLine($"public {TypeName(variable.Type)} {variable.Name};");
            }

            source.AppendLine("public void Execute()");
            source.AppendLine("{");
            source.AppendLine(body);
            source.AppendLine("}}");

            var instance = new CSExpressionExecutor().EvaluateCode(source.ToString(), ClassName);
            var type = instance.GetType();
            foreach (var variable in variables)
            {
                var field = type.GetField(variable.Name);
                field.SetValue(instance, ConvertTo(variable.Value, field.FieldType));
            }

            try
            {
                type.GetMethod("Execute").Invoke(instance, null);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }

            if (writeBack)
            {
                foreach (var variable in variables.Where(x => !x.IsReadOnly))
                {
                    variable.Value = type.GetField(variable.Name).GetValue(instance);
                }
            }

            return type.GetField("__Result").GetValue(instance);
        }

        /// <summary>
        /// Converts a value for a property or variable of the given type: enums from names or
        /// numbers, IConvertible values, and types with a TypeConverter from the value's type.
        /// </summary>
        public static object ConvertTo(object value, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null)
            {
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }

            if (target.IsInstanceOfType(value))
            {
                return value;
            }

            if (target.IsEnum)
            {
                return value is string name ? Enum.Parse(target, name) : Enum.ToObject(target, value);
            }

            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
            {
                return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            }

            var converter = TypeDescriptor.GetConverter(target);
            if (converter.CanConvertFrom(value.GetType()))
            {
                return converter.ConvertFrom(null, CultureInfo.InvariantCulture, value);
            }

            // A type's own implicit conversion (e.g. a path string to a workbook handle).
            var implicitOperator = target.GetMethod("op_Implicit", BindingFlags.Public | BindingFlags.Static, new[] { value.GetType() });
            if (implicitOperator != null && implicitOperator.ReturnType == target)
            {
                return implicitOperator.Invoke(null, new[] { value });
            }

            throw new InvalidCastException($"{value.GetType()} -> {type}");
        }

        /// <summary> C# name of a type usable in generated code; types code cannot name become object. </summary>
        private static string TypeName(Type type)
        {
            if (type == null || !type.IsVisible || type.IsPointer || type.IsByRef || type.ContainsGenericParameters)
            {
                return "object";
            }

            if (type.IsArray)
            {
                return TypeName(type.GetElementType()) + "[" + new string(',', type.GetArrayRank() - 1) + "]";
            }

            var name = type.IsNested ? TypeName(type.DeclaringType) + "." + type.Name : "global::" + type.Namespace + "." + type.Name;
            if (type.Namespace == null && !type.IsNested)
            {
                name = "global::" + type.Name;
            }

            if (!type.IsGenericType)
            {
                return name;
            }

            var tick = name.IndexOf('`');
            var arguments = type.GetGenericArguments().Skip(type.IsNested ? type.DeclaringType.GetGenericArguments().Length : 0);
            return (tick < 0 ? name : name.Substring(0, tick)) + "<" + string.Join(", ", arguments.Select(TypeName)) + ">";
        }
    }
}
