// Stands for the weaver of the ReactiveUI.Fody package (not served). Fody runs it after compiling a part that
// imports ../ReactiveUI.Fody.props:
//  - [Reactive] auto-property: the setter becomes `this.RaiseAndSetIfChanged(ref <backing field>, value, "Name")`.
//  - [ObservableAsProperty] (on the property or its getter): a field `ObservableAsPropertyHelper<T> $Name` is added
//    and the getter returns `$Name?.Value ?? default`; ToPropertyEx (ReactiveUI.Fody.Helpers) fills the field.
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

namespace ReactiveUI.Fody
{
    public class ModuleWeaver : BaseModuleWeaver
    {
        private const string ReactiveAttributeName = "ReactiveUI.Fody.Helpers.ReactiveAttribute";
        private const string ObservableAsPropertyAttributeName = "ReactiveUI.Fody.Helpers.ObservableAsPropertyAttribute";

        public override IEnumerable<string> GetAssembliesForScanning()
        {
            yield return "ReactiveUI";
            yield return "netstandard";
            yield return "mscorlib";
            yield return "System.Runtime";
        }

        public override bool ShouldCleanReference => false;

        public override void Execute()
        {
            var types = ModuleDefinition.GetTypes().Where(t => t.IsClass && t.HasProperties).ToList();
            foreach (var type in types)
            {
                foreach (var property in type.Properties.Where(p => HasAttribute(p.CustomAttributes, ReactiveAttributeName)).ToList())
                {
                    WeaveReactive(type, property);
                }

                foreach (var property in type.Properties.Where(p => HasAttribute(p.CustomAttributes, ObservableAsPropertyAttributeName)
                                                                    || (p.GetMethod != null && HasAttribute(p.GetMethod.CustomAttributes, ObservableAsPropertyAttributeName))).ToList())
                {
                    WeaveObservableAsProperty(type, property);
                }
            }
        }

        private void WeaveReactive(TypeDefinition type, PropertyDefinition property)
        {
            var backingField = type.Fields.FirstOrDefault(f => f.Name == $"<{property.Name}>k__BackingField");
            if (backingField == null || property.SetMethod == null)
            {
                // A hand-written property keeps its own body (it raises the change itself, if at all).
                WriteWarning($"[Reactive] {type.FullName}.{property.Name} is not an auto-property with a setter; left as written.");
                return;
            }

            if (!ImplementsReactiveObject(type))
            {
                WriteError($"[Reactive] {type.FullName}.{property.Name}: the class is not an IReactiveObject.");
                return;
            }

            var raiseAndSet = FindTypeDefinition("ReactiveUI.IReactiveObjectExtensions").Methods
                .Single(m => m.Name == "RaiseAndSetIfChanged" && m.Parameters.Count == 4);
            var raise = new GenericInstanceMethod(ModuleDefinition.ImportReference(raiseAndSet));
            var self = SelfReference(type);
            raise.GenericArguments.Add(self);
            raise.GenericArguments.Add(property.PropertyType);

            var setter = property.SetMethod;
            ResetBody(setter);
            var il = setter.Body.GetILProcessor();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldflda, FieldOf(backingField, self));
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ldstr, property.Name);
            il.Emit(OpCodes.Call, raise);
            il.Emit(OpCodes.Pop);
            il.Emit(OpCodes.Ret);
        }

        private void WeaveObservableAsProperty(TypeDefinition type, PropertyDefinition property)
        {
            if (property.GetMethod == null || property.GetMethod.IsAbstract)
            {
                WriteError($"[ObservableAsProperty] {type.FullName}.{property.Name} has no getter body to weave.");
                return;
            }

            var helperDefinition = FindTypeDefinition("ReactiveUI.ObservableAsPropertyHelper`1");
            var helperType = ModuleDefinition.ImportReference(helperDefinition).MakeGenericInstanceType(property.PropertyType);
            var field = new FieldDefinition("$" + property.Name, FieldAttributes.Private, helperType);
            type.Fields.Add(field);

            var openGetValue = ModuleDefinition.ImportReference(helperDefinition.Methods.Single(m => m.Name == "get_Value"));
            var getValue = new MethodReference(openGetValue.Name, openGetValue.ReturnType, helperType) { HasThis = true };

            var getter = property.GetMethod;
            ResetBody(getter);
            var result = new VariableDefinition(property.PropertyType);
            getter.Body.Variables.Add(result);
            getter.Body.InitLocals = true;
            var il = getter.Body.GetILProcessor();
            var returnDefault = il.Create(OpCodes.Pop);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, FieldOf(field, SelfReference(type)));
            il.Emit(OpCodes.Dup);
            il.Emit(OpCodes.Brfalse_S, returnDefault);
            il.Emit(OpCodes.Callvirt, getValue);
            il.Emit(OpCodes.Ret);
            // Before ToPropertyEx has run the property reads as the type's default.
            il.Append(returnDefault);
            il.Emit(OpCodes.Ldloc, result);
            il.Emit(OpCodes.Ret);
        }

        private static void ResetBody(MethodDefinition method)
        {
            method.Body.Instructions.Clear();
            method.Body.Variables.Clear();
            method.Body.ExceptionHandlers.Clear();
            method.DebugInformation.SequencePoints.Clear();
            method.DebugInformation.Scope = null;
        }

        /// <summary>The type as seen from its own members: generic types are instantiated over their own parameters.</summary>
        private static TypeReference SelfReference(TypeDefinition type)
        {
            if (!type.HasGenericParameters)
            {
                return type;
            }

            var instance = new GenericInstanceType(type);
            foreach (var parameter in type.GenericParameters)
            {
                instance.GenericArguments.Add(parameter);
            }

            return instance;
        }

        private static FieldReference FieldOf(FieldDefinition field, TypeReference self) =>
            self is GenericInstanceType ? new FieldReference(field.Name, field.FieldType, self) : field;

        private static bool HasAttribute(IEnumerable<CustomAttribute> attributes, string fullName) =>
            attributes.Any(a => a.AttributeType.FullName == fullName);

        private static bool ImplementsReactiveObject(TypeDefinition type)
        {
            for (var current = type; current != null; current = current.BaseType?.Resolve())
            {
                if (current.Interfaces.Any(i => i.InterfaceType.FullName == "ReactiveUI.IReactiveObject"))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
