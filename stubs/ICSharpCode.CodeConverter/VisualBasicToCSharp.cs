// Stands in for ICSharpCode.CodeConverter's VB-to-C# engine: imports, modules/classes, Subs and Dim statements
// with the usual expressions; the VB semantic model tells indexers from calls and adds the parentheses VB
// omits. Statements it does not know are kept as comments, expressions it does not know as their VB text.
using System.Globalization;
using System.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using CSharpLiteral = Microsoft.CodeAnalysis.CSharp.SymbolDisplay;

namespace ICSharpCode.CodeConverter
{
    internal sealed class VisualBasicToCSharp
    {
        private readonly SemanticModel _model;
        private readonly StringBuilder _sb = new StringBuilder();

        private VisualBasicToCSharp(SemanticModel model) => _model = model;

        public static string Convert(string vbCode, int vbVersion, IEnumerable<MetadataReference> references)
        {
            var version = Enum.IsDefined(typeof(LanguageVersion), vbVersion) ? (LanguageVersion)vbVersion : LanguageVersion.Latest;
            var tree = VisualBasicSyntaxTree.ParseText(vbCode, new VisualBasicParseOptions(version));
            var compilation = VisualBasicCompilation.Create("Conversion", new[] { tree }, references,
                new VisualBasicCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
            var converter = new VisualBasicToCSharp(compilation.GetSemanticModel(tree));
            converter.Unit((CompilationUnitSyntax)tree.GetRoot());
            return converter._sb.ToString();
        }

        private void Unit(CompilationUnitSyntax unit)
        {
            foreach (var clause in unit.Imports.SelectMany(i => i.ImportsClauses).OfType<SimpleImportsClauseSyntax>())
                Line(0, clause.Alias == null ? $"using {Type(clause.Name)};" : $"using {clause.Alias.Identifier.ValueText} = {Type(clause.Name)};");
            foreach (var member in unit.Members)
                Member(member, 0);
        }

        private void Member(StatementSyntax member, int indent)
        {
            switch (member)
            {
                case TypeBlockSyntax type:
                    Line(indent, (type is ModuleBlockSyntax ? "static class " : "class ") + type.BlockStatement.Identifier.ValueText);
                    Line(indent, "{");
                    foreach (var inner in type.Members)
                        Member(inner, indent + 1);
                    Line(indent, "}");
                    break;
                case MethodBlockSyntax method:
                    var header = method.SubOrFunctionStatement;
                    var parameters = header.ParameterList?.Parameters.Select(p =>
                        $"{(p.AsClause == null ? "object" : Type(p.AsClause.Type))} {p.Identifier.Identifier.ValueText}") ?? Enumerable.Empty<string>();
                    var returnType = header.AsClause == null ? "void" : Type(header.AsClause.Type);
                    Line(indent, $"{(method.Parent is ModuleBlockSyntax ? "static " : "")}{returnType} {header.Identifier.ValueText}({string.Join(", ", parameters)})");
                    Line(indent, "{");
                    foreach (var statement in method.Statements)
                        Statement(statement, indent + 1);
                    Line(indent, "}");
                    break;
                default:
                    Statement(member, indent);
                    break;
            }
        }

        private void Statement(StatementSyntax statement, int indent)
        {
            if (statement is not LocalDeclarationStatementSyntax declaration)
            {
                foreach (var text in statement.ToString().Split('\n'))
                    Line(indent, "// " + text.TrimEnd('\r'));
                return;
            }

            foreach (var declarator in declaration.Declarators)
                foreach (var name in declarator.Names)
                {
                    var identifier = name.Identifier.ValueText;
                    var rank = name.ArrayRankSpecifiers.Count + (name.ArrayBounds != null ? 1 : 0);
                    var value = declarator.Initializer == null ? null : Expr(declarator.Initializer.Value);
                    switch (declarator.AsClause)
                    {
                        case AsNewClauseSyntax asNew:
                            Line(indent, $"var {identifier} = {Expr(asNew.NewExpression)};");
                            break;
                        case SimpleAsClauseSyntax asType:
                            var type = Type(asType.Type) + string.Concat(Enumerable.Repeat("[]", rank));
                            Line(indent, value == null ? $"{type} {identifier};" : $"{type} {identifier} = {value};");
                            break;
                        default:
                            Line(indent, value == null ? $"object {identifier};" : $"var {identifier} = {value};");
                            break;
                    }
                }
        }

        private void Line(int indent, string text) => _sb.Append(' ', indent * 4).AppendLine(text);

        private string Type(TypeSyntax type) => type switch
        {
            PredefinedTypeSyntax predefined => Keyword(predefined.Keyword.ValueText),
            GenericNameSyntax generic => $"{generic.Identifier.ValueText}<{string.Join(", ", generic.TypeArgumentList.Arguments.Select(Type))}>",
            QualifiedNameSyntax qualified => Type(qualified.Left) + "." + Type(qualified.Right),
            ArrayTypeSyntax array => Type(array.ElementType) + string.Concat(array.RankSpecifiers.Select(r => "[" + new string(',', r.Rank - 1) + "]")),
            NullableTypeSyntax nullable => Type(nullable.ElementType) + "?",
            IdentifierNameSyntax identifier => identifier.Identifier.ValueText,
            _ => type.ToString()
        };

        private static string Keyword(string vbKeyword) => vbKeyword.ToLowerInvariant() switch
        {
            "integer" => "int", "uinteger" => "uint", "short" => "short", "ushort" => "ushort", "long" => "long",
            "ulong" => "ulong", "byte" => "byte", "sbyte" => "sbyte", "single" => "float", "double" => "double",
            "decimal" => "decimal", "boolean" => "bool", "char" => "char", "string" => "string", "object" => "object",
            "date" => "DateTime", _ => vbKeyword
        };

        private static readonly Dictionary<SyntaxKind, string> BinaryOperators = new()
        {
            [SyntaxKind.AddExpression] = "+", [SyntaxKind.SubtractExpression] = "-", [SyntaxKind.MultiplyExpression] = "*",
            [SyntaxKind.DivideExpression] = "/", [SyntaxKind.IntegerDivideExpression] = "/", [SyntaxKind.ModuloExpression] = "%",
            [SyntaxKind.ConcatenateExpression] = "+", [SyntaxKind.EqualsExpression] = "==", [SyntaxKind.NotEqualsExpression] = "!=",
            [SyntaxKind.LessThanExpression] = "<", [SyntaxKind.LessThanOrEqualExpression] = "<=", [SyntaxKind.GreaterThanExpression] = ">",
            [SyntaxKind.GreaterThanOrEqualExpression] = ">=", [SyntaxKind.IsExpression] = "==", [SyntaxKind.IsNotExpression] = "!=",
            [SyntaxKind.AndExpression] = "&", [SyntaxKind.OrExpression] = "|", [SyntaxKind.ExclusiveOrExpression] = "^",
            [SyntaxKind.AndAlsoExpression] = "&&", [SyntaxKind.OrElseExpression] = "||",
            [SyntaxKind.LeftShiftExpression] = "<<", [SyntaxKind.RightShiftExpression] = ">>"
        };

        private static readonly Dictionary<string, string> ConversionFunctions = new(StringComparer.OrdinalIgnoreCase)
        {
            ["CInt"] = "ToInt32", ["CStr"] = "ToString", ["CBool"] = "ToBoolean", ["CDbl"] = "ToDouble", ["CDate"] = "ToDateTime",
            ["CLng"] = "ToInt64", ["CDec"] = "ToDecimal", ["CSng"] = "ToSingle", ["CShort"] = "ToInt16", ["CByte"] = "ToByte",
            ["CChar"] = "ToChar"
        };

        private string Expr(ExpressionSyntax expression)
        {
            switch (expression)
            {
                case LiteralExpressionSyntax literal:
                    return Literal(literal);
                case IdentifierNameSyntax identifier:
                    return identifier.Identifier.ValueText + CallParentheses(identifier);
                case GenericNameSyntax or QualifiedNameSyntax or PredefinedTypeSyntax or ArrayTypeSyntax or NullableTypeSyntax:
                    return Type((TypeSyntax)expression);
                case MeExpressionSyntax:
                    return "this";
                case MyBaseExpressionSyntax:
                    return "base";
                case ParenthesizedExpressionSyntax parenthesized:
                    return "(" + Expr(parenthesized.Expression) + ")";
                case MemberAccessExpressionSyntax member when member.IsKind(SyntaxKind.DictionaryAccessExpression):
                    return Expr(member.Expression) + "[" + CSharpLiteral.FormatLiteral(member.Name.Identifier.ValueText, true) + "]";
                case MemberAccessExpressionSyntax member:
                    return (member.Expression == null ? "" : Expr(member.Expression)) + "." + Expr(member.Name) + CallParentheses(member);
                case ConditionalAccessExpressionSyntax conditional:
                    return Expr(conditional.Expression) + "?" + Expr(conditional.WhenNotNull);
                case InvocationExpressionSyntax invocation:
                    return Invocation(invocation);
                case BinaryExpressionSyntax binary when binary.IsKind(SyntaxKind.ExponentiateExpression):
                    return $"Math.Pow({Expr(binary.Left)}, {Expr(binary.Right)})";
                case BinaryExpressionSyntax binary when BinaryOperators.TryGetValue(binary.Kind(), out var op):
                    return $"{Expr(binary.Left)} {op} {Expr(binary.Right)}";
                case UnaryExpressionSyntax unary when unary.IsKind(SyntaxKind.NotExpression):
                    var isBoolean = _model.GetTypeInfo(unary.Operand).Type?.SpecialType == SpecialType.System_Boolean;
                    return (isBoolean ? "!" : "~") + Expr(unary.Operand);
                case UnaryExpressionSyntax unary when unary.IsKind(SyntaxKind.AddressOfExpression):
                    return Expr(unary.Operand);
                case UnaryExpressionSyntax unary:
                    return unary.OperatorToken.ValueText + Expr(unary.Operand);
                case TernaryConditionalExpressionSyntax ternary:
                    return $"({Expr(ternary.Condition)} ? {Expr(ternary.WhenTrue)} : {Expr(ternary.WhenFalse)})";
                case BinaryConditionalExpressionSyntax coalesce:
                    return $"({Expr(coalesce.FirstExpression)} ?? {Expr(coalesce.SecondExpression)})";
                case DirectCastExpressionSyntax or CTypeExpressionSyntax:
                    var cast = (CastExpressionSyntax)expression;
                    return $"({Type(cast.Type)}){Expr(cast.Expression)}";
                case TryCastExpressionSyntax tryCast:
                    return $"({Expr(tryCast.Expression)} as {Type(tryCast.Type)})";
                case PredefinedCastExpressionSyntax predefinedCast:
                    return ConversionFunctions.TryGetValue(predefinedCast.Keyword.ValueText, out var function)
                        ? $"Convert.{function}({Expr(predefinedCast.Expression)})"
                        : $"({Keyword(predefinedCast.Keyword.ValueText.Substring(1))}){Expr(predefinedCast.Expression)}";
                case GetTypeExpressionSyntax getType:
                    return $"typeof({Type(getType.Type)})";
                case TypeOfExpressionSyntax typeOf:
                    var test = $"{Expr(typeOf.Expression)} is {Type(typeOf.Type)}";
                    return typeOf.IsKind(SyntaxKind.TypeOfIsNotExpression) ? $"!({test})" : test;
                case NameOfExpressionSyntax nameOf:
                    return $"nameof({Expr(nameOf.Argument)})";
                case ObjectCreationExpressionSyntax creation:
                    return $"new {Type(creation.Type)}({Arguments(creation.ArgumentList)})" + Initializer(creation.Initializer);
                case ArrayCreationExpressionSyntax array:
                    var bounds = array.ArrayBounds == null ? "" : "[" + string.Join(", ", array.ArrayBounds.Arguments.Select(a => Expr(a.GetExpression()) + " + 1")) + "]";
                    return $"new {Type(array.Type)}{bounds}{string.Concat(array.RankSpecifiers.Select(r => "[]"))}" +
                           (array.Initializer.Initializers.Count > 0 || array.ArrayBounds == null ? " " + Expr(array.Initializer) : "");
                case CollectionInitializerSyntax collection:
                    var items = "{ " + string.Join(", ", collection.Initializers.Select(Expr)) + " }";
                    return collection.Parent is ArrayCreationExpressionSyntax or CollectionInitializerSyntax or ObjectCollectionInitializerSyntax ? items : "new[] " + items;
                case SingleLineLambdaExpressionSyntax lambda:
                    var lambdaParameters = lambda.SubOrFunctionHeader.ParameterList?.Parameters.Select(p =>
                        (p.AsClause == null ? "" : Type(p.AsClause.Type) + " ") + p.Identifier.Identifier.ValueText) ?? Enumerable.Empty<string>();
                    return $"({string.Join(", ", lambdaParameters)}) => " + (lambda.Body is ExpressionSyntax body ? Expr(body) : lambda.Body.ToString());
                case InterpolatedStringExpressionSyntax interpolated:
                    return "$\"" + string.Concat(interpolated.Contents.Select(c => c switch
                    {
                        InterpolatedStringTextSyntax text => CSharpLiteral.FormatLiteral(text.TextToken.ValueText, true).Trim('"'),
                        InterpolationSyntax part => "{" + Expr(part.Expression) +
                            (part.AlignmentClause == null ? "" : "," + Expr(part.AlignmentClause.Value)) +
                            (part.FormatClause == null ? "" : ":" + part.FormatClause.FormatStringToken.ValueText) + "}",
                        _ => c.ToString()
                    })) + "\"";
                default:
                    return expression.ToString();
            }
        }

        private string Literal(LiteralExpressionSyntax literal)
        {
            var value = literal.Token.Value;
            return value switch
            {
                null => "null",
                bool b => b ? "true" : "false",
                string s => CSharpLiteral.FormatLiteral(s, true),
                char c => CSharpLiteral.FormatLiteral(c, true),
                DateTime d => $"DateTime.Parse(\"{d.ToString("O", CultureInfo.InvariantCulture)}\")",
                decimal m => m.ToString(CultureInfo.InvariantCulture) + "m",
                float f => f.ToString("R", CultureInfo.InvariantCulture) + "f",
                double d => d.ToString("R", CultureInfo.InvariantCulture) is var text && text.IndexOfAny(new[] { '.', 'E' }) < 0 ? text + ".0" : text,
                long l => l.ToString(CultureInfo.InvariantCulture) + "L",
                IFormattable number => number.ToString(null, CultureInfo.InvariantCulture),
                _ => literal.ToString()
            };
        }

        /// <summary> "()" for a method named without its argument list, as VB allows (x.ToString). </summary>
        private string CallParentheses(ExpressionSyntax name)
        {
            if (name.Parent is InvocationExpressionSyntax call && call.Expression == name)
                return "";
            if (name.Parent is MemberAccessExpressionSyntax member && member.Name == name)
                return "";
            return _model.GetSymbolInfo(name).Symbol is IMethodSymbol { MethodKind: MethodKind.Ordinary or MethodKind.ReducedExtension } ? "()" : "";
        }

        private string Invocation(InvocationExpressionSyntax invocation)
        {
            var arguments = Arguments(invocation.ArgumentList);
            var symbol = _model.GetSymbolInfo(invocation).Symbol;
            var target = invocation.Expression;
            var isArray = _model.GetTypeInfo(target).Type is IArrayTypeSymbol;
            if (symbol is IPropertySymbol { Parameters.Length: > 0 } property || isArray)
            {
                // A default property (row("Name")) or array element becomes an indexer; an Item
                // named in the call is dropped (rows.Item(0) -> rows[0]).
                if (!isArray && target is MemberAccessExpressionSyntax { Expression: not null } access
                    && SymbolEqualityComparer.Default.Equals(_model.GetSymbolInfo(access).Symbol, symbol))
                    return $"{Expr(access.Expression)}[{arguments}]";
                return $"{Expr(target)}[{arguments}]";
            }

            return $"{Expr(target)}({arguments})";
        }

        private string Arguments(ArgumentListSyntax list) =>
            list == null ? "" : string.Join(", ", list.Arguments.Select(a => a switch
            {
                SimpleArgumentSyntax { NameColonEquals: not null } named => named.NameColonEquals.Name.Identifier.ValueText + ": " + Expr(named.Expression),
                SimpleArgumentSyntax simple => Expr(simple.Expression),
                _ => "default"
            }));

        private string Initializer(ObjectCreationInitializerSyntax initializer) => initializer switch
        {
            ObjectCollectionInitializerSyntax collection => " " + Expr(collection.Initializer),
            ObjectMemberInitializerSyntax members => " { " + string.Join(", ", members.Initializers.Select(i => i switch
            {
                NamedFieldInitializerSyntax named => named.Name.Identifier.ValueText + " = " + Expr(named.Expression),
                InferredFieldInitializerSyntax inferred => Expr(inferred.Expression),
                _ => i.ToString()
            })) + " }",
            _ => ""
        };
    }
}
