using System.Text.RegularExpressions;
using System.Xml;
using UIPathConverter.UIPathStructure.Enums;
using VALVINOR;
using WWFConverter.EVVIVIO_Converter;
using WWFConverter.UIPathParser.ParsingResult;

namespace UIPathConverter.UIPathStructure
{
    /// <summary>
    /// A script argument, a variable or an activity argument: its name, XAML type and default
    /// value, with the .NET type the XAML type resolves to.
    /// </summary>
    public class UIPathArgument
    {
        private const string XamlLanguageNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";

        private Type _detectedType;

        public string Name { get; private set; }

        /// <summary>
        /// As written in the workflow, e.g. "x:String", "scg:List(x:Int32)" or "InArgument(x:String)".
        /// </summary>
        public string XAMLTypeName { get; private set; }

        public string DefaultValue { get; internal set; }

        public bool IsTypeDetected => _detectedType != null;

        /// <summary>
        /// Used instead of an unresolved type; object until the user picks another.
        /// </summary>
        public Type TypeToReplace { get; set; } = typeof(object);

        /// <summary>
        /// The namespaces of the resolved type and its generic arguments; empty when unresolved.
        /// </summary>
        public List<string> Namespaces { get; } = new List<string>();

        public Type GetActualType() => _detectedType ?? TypeToReplace ?? typeof(object);

        public string GetActualTypeRepresentation() => GetActualType().Representation();

        /// <summary>
        /// Reads x:Members/x:Property elements; a default value is an attribute of the root
        /// element named "Class.Argument" (e.g. this:Main.in_Name).
        /// </summary>
        internal static async Task<List<UIPathArgument>> ParseScriptArgumentsAsync(XmlNodeList properties, XmlNamespaceManager namespaceManager, AbstractParsingResult parsingResult)
        {
            var result = new List<UIPathArgument>();
            foreach (XmlNode property in properties)
            {
                var name = property.Attributes["Name"]?.Value;
                var defaultValue = property.OwnerDocument.DocumentElement.Attributes.Cast<XmlAttribute>()
                    .FirstOrDefault(a => a.LocalName.EndsWith("." + name))?.Value;
                result.Add(Create(name, property.Attributes["Type"]?.Value, defaultValue, namespaceManager, parsingResult));
            }
            parsingResult.AllArguments.AddRange(result);
            return result;
        }

        /// <summary>
        /// Reads Variable elements; the default is the Default attribute or a Variable.Default
        /// element holding a Literal or an expression.
        /// </summary>
        internal static async Task<List<UIPathArgument>> ParseVariablesAsync(XmlNodeList variables, XmlNamespaceManager namespaceManager, AbstractParsingResult parsingResult)
        {
            var result = new List<UIPathArgument>();
            foreach (XmlNode variable in variables)
            {
                if (variable is not XmlElement || variable.LocalName != "Variable")
                    continue;
                var defaultValue = variable.Attributes["Default"]?.Value;
                var defaultNode = variable.ChildNodes.Cast<XmlNode>().FirstOrDefault(n => n.LocalName == "Variable.Default")?.FirstChild;
                if (defaultValue == null && defaultNode != null)
                    defaultValue = ValueOf(defaultNode);
                defaultValue = await TranslateAsync(defaultValue, parsingResult);
                result.Add(Create(variable.Attributes["Name"]?.Value, variable.Attributes["x:TypeArguments"]?.Value, defaultValue, namespaceManager, parsingResult));
            }
            parsingResult.AllArguments.AddRange(result);
            return result;
        }

        /// <summary>
        /// Reads an InArgument/OutArgument element of an activity property, e.g. Assign.To.
        /// </summary>
        internal static async Task<UIPathArgument> ParseActivityArgumentAsync(string name, XmlNode argument, XmlNamespaceManager namespaceManager, AbstractParsingResult parsingResult)
        {
            var value = argument.FirstChild is XmlElement expression ? ValueOf(expression) : argument.InnerText;
            value = await TranslateAsync(value, parsingResult);
            return Create(name, argument.Attributes["x:TypeArguments"]?.Value, value, namespaceManager, parsingResult);
        }

        /// <summary>
        /// Translates a bracketed Visual Basic expression to C# when the workflows use Visual
        /// Basic; anything else is returned as it is.
        /// </summary>
        internal static async Task<string> TranslateAsync(string value, AbstractParsingResult parsingResult)
        {
            if (parsingResult.Settings.ExpressionLanguage != ExpressionLanguage.VisualBasic
                || value == null || !value.StartsWith("[") || !value.EndsWith("]"))
                return value;
            return await VisualBasicToCSharpExpressionTranslator.TranslateExpressionAsync(value);
        }

        /// <summary>
        /// A Literal gives its Value; an expression element (VisualBasicValue, CSharpValue…)
        /// gives its ExpressionText in brackets.
        /// </summary>
        private static string ValueOf(XmlNode node)
        {
            if (node.LocalName == "Literal")
                return node.Attributes["Value"]?.Value;
            var expressionText = node.Attributes?["ExpressionText"]?.Value;
            return expressionText != null ? "[" + expressionText + "]" : node.InnerText;
        }

        private static UIPathArgument Create(string name, string xamlTypeName, string defaultValue, XmlNamespaceManager namespaceManager, AbstractParsingResult parsingResult)
        {
            var argument = new UIPathArgument { Name = name, XAMLTypeName = xamlTypeName, DefaultValue = defaultValue };
            if (!string.IsNullOrWhiteSpace(xamlTypeName))
            {
                var typeName = Regex.Match(xamlTypeName, @"^(In|Out|InOut)Argument\((.*)\)$") is { Success: true } wrapped ? wrapped.Groups[2].Value : xamlTypeName;
                argument._detectedType = ResolveType(typeName, namespaceManager);
                argument.AddNamespaces(argument._detectedType);
            }
            parsingResult.Settings.Logger?.Info($"ARGUMENT: {name} <{xamlTypeName}> {(argument.IsTypeDetected ? "" : "(type not detected)")}");
            return argument;
        }

        /// <summary>
        /// Resolves "prefix:Name", "prefix:Generic(arg, arg)" and "prefix:Name[]" through the
        /// document's xmlns declarations: x: names System types, clr-namespace: URIs name a
        /// namespace and assembly. Null when any part is unknown.
        /// </summary>
        private static Type ResolveType(string xamlName, XmlNamespaceManager namespaceManager)
        {
            xamlName = xamlName.Trim();
            if (xamlName.EndsWith("[]"))
                return ResolveType(xamlName.Substring(0, xamlName.Length - 2), namespaceManager)?.MakeArrayType();

            var open = xamlName.IndexOf('(');
            if (open > 0 && xamlName.EndsWith(")"))
            {
                var arguments = SplitTopLevel(xamlName.Substring(open + 1, xamlName.Length - open - 2))
                    .Select(a => ResolveType(a, namespaceManager)).ToArray();
                if (arguments.Any(a => a == null))
                    return null;
                return ResolveType(xamlName.Substring(0, open) + "`" + arguments.Length, namespaceManager)?.MakeGenericType(arguments);
            }

            var colon = xamlName.IndexOf(':');
            var prefix = colon < 0 ? "" : xamlName.Substring(0, colon);
            var name = xamlName.Substring(colon + 1);
            var uri = namespaceManager.LookupNamespace(prefix);
            if (uri == XamlLanguageNamespace)
                return Type.GetType("System." + name);
            if (uri == null || !uri.StartsWith("clr-namespace:"))
                return null;

            var parts = uri.Substring("clr-namespace:".Length).Split(';');
            var fullName = parts[0] + "." + name;
            var assembly = parts.Skip(1).FirstOrDefault(p => p.StartsWith("assembly="))?.Substring("assembly=".Length);
            try
            {
                return Type.GetType(fullName)
                    ?? (assembly != null ? Type.GetType(fullName + ", " + assembly) : null)
                    ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
            }
            catch (IOException)
            {
                // The named assembly is not available here.
                return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
            }
        }

        private void AddNamespaces(Type type)
        {
            if (type == null)
                return;
            if (type.IsArray)
            {
                AddNamespaces(type.GetElementType());
                return;
            }
            if (type.Namespace != null && !Namespaces.Contains(type.Namespace))
                Namespaces.Add(type.Namespace);
            foreach (var argument in type.GenericTypeArguments)
                AddNamespaces(argument);
        }

        private static IEnumerable<string> SplitTopLevel(string text)
        {
            var depth = 0;
            var start = 0;
            for (var i = 0; i < text.Length; i++)
            {
                if (text[i] == '(') depth++;
                else if (text[i] == ')') depth--;
                else if (text[i] == ',' && depth == 0)
                {
                    yield return text.Substring(start, i - start);
                    start = i + 1;
                }
            }
            yield return text.Substring(start);
        }
    }
}
