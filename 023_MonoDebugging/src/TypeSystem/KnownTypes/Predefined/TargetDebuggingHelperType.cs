/*
 * Exposes callables for methods of a debugging helper type that lives in the debuggee. Each
 * wrapper selects its target method, in most cases by the wrapper's own name via nameof, marshals
 * its arguments into debuggee values through the domain's value factory, and returns an ICallable
 * for the caller to invoke. Because of the nameof pattern, renaming a wrapper changes which helper
 * method it selects.
 */
using System;
using DebuggingHelp;
using JetBrains.Annotations;
using Mono.Debugging.Client;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;
using Mono.Debugging.Marshallable;
using Mono.Debugging.MetadataLite.API.Selectors;

namespace Mono.Debugging.TypeSystem.KnownTypes.Predefined;

/// <summary>
/// The known-type name joins the helper type name and its assembly name with ", ", giving an
/// assembly-qualified name.
/// </summary>
public class TargetDebuggingHelperType<TValue>(IDomainKnownTypes<TValue> domainKnownTypes)
  : KnownTypeBase<TValue>(string.Join(", ", DebuggingHelpTypeNames.TargetDebuggingHelperType, TargetDebuggingHelper.AssemblyName), domainKnownTypes)
  where TValue : class
{
  /// <summary>
  /// Unlike the other wrappers, this one uses a predefined selector instead of a by-name lookup.
  /// </summary>
  [MustUseReturnValue]
  public ICallable<TValue> GetMscorlibLocation() => Get(MethodSelectors.TargetDebuggingHelper_GetMscorlibLocation);
  
  [MustUseReturnValue]
  public ICallable<TValue> GetAllPossibleExtensionsContainerNames() => Get(MethodSelectors.ByName(nameof(GetAllPossibleExtensionsContainerNames)));
  
  [MustUseReturnValue]
  public ICallable<TValue> GetAllNamespacesFromCorLib() => Get(MethodSelectors.ByName(nameof(GetAllNamespacesFromCorLib)));
  
  /// <summary>
  /// The assembly name reaches the helper as a debuggee string built by the value factory.
  /// </summary>
  [MustUseReturnValue]
  public ICallable<TValue> LoadAssemblyByName([NotNull] string assemblyName) =>
    Get(MethodSelectors.ByName(nameof(LoadAssemblyByName)),
      ValueMarshallers.String(DomainTypes.KnownTypes.ValueFactory, assemblyName)
    );
  
  /// <summary>
  /// The whole byte array is copied into a debuggee byte array before the call.
  /// </summary>
  [MustUseReturnValue]
  public ICallable<TValue> LoadAssemblyFromBlob([NotNull] byte[] blob) =>
    Get(MethodSelectors.ByName(nameof(LoadAssemblyFromBlob)),
      ValueMarshallers.ByteArray(DomainTypes.KnownTypes.ValueFactory, blob)
    );

  /// <summary>
  /// Arguments are passed in order: the assembly image first, then the symbol bytes.
  /// </summary>
  [MustUseReturnValue]
  public ICallable<TValue> LoadAssemblyAndSymbolsFromBlob([NotNull] byte[] blob, [NotNull] byte[] symbols) =>
    Get(MethodSelectors.ByName(nameof(LoadAssemblyAndSymbolsFromBlob)),
      ValueMarshallers.ByteArray(DomainTypes.KnownTypes.ValueFactory, blob),
      ValueMarshallers.ByteArray(DomainTypes.KnownTypes.ValueFactory, symbols)
    );
 
  /// <summary>
  /// The address is marshalled as a 64-bit integer.
  /// </summary>
  [MustUseReturnValue]
  public ICallable<TValue> GetDelegateMethodInfo([NotNull] long address) =>
    Get(MethodSelectors.ByName(nameof(GetDelegateMethodInfo)),
      ValueMarshallers.Long(DomainTypes.KnownTypes.ValueFactory, address)
    );

  [MustUseReturnValue]
  public ICallable<TValue> LoadAssemblyFromLocation([NotNull] string location) =>
    Get(MethodSelectors.ByName(nameof(LoadAssemblyFromLocation)),
      ValueMarshallers.String(DomainTypes.KnownTypes.ValueFactory, location)
    );

  [MustUseReturnValue]
  public ICallable<TValue> GetTypeFromName([NotNull] string assemblyQualifiedName) =>
    Get(MethodSelectors.ByName(nameof(GetTypeFromName)),
      ValueMarshallers.String(DomainTypes.KnownTypes.ValueFactory, assemblyQualifiedName)
    );

  [MustUseReturnValue]
  public ICallable<TValue> GetTypeByAssemblyAndTypeName([NotNull] string assemblyName, [NotNull] string typeFqn) =>
    Get(MethodSelectors.ByName(nameof(GetTypeByAssemblyAndTypeName)),
      ValueMarshallers.String(DomainTypes.KnownTypes.ValueFactory, assemblyName),
      ValueMarshallers.String(DomainTypes.KnownTypes.ValueFactory, typeFqn)
    );

  /// <summary>
  /// The type value is passed through as is, and the field token travels as a 32-bit integer.
  /// </summary>
  [MustUseReturnValue]
  public ICallable<TValue> GetField([NotNull] TValue typeValue, int fieldToken) =>
    Get(MethodSelectors.ByName(nameof(GetField)),
      ValueMarshallers.Value(typeValue),
      ValueMarshallers.Int(DomainTypes.KnownTypes.ValueFactory, fieldToken)
    );

  /// <summary>
  /// Takes the same arguments as GetField but selects the handle-returning helper method.
  /// </summary>
  [MustUseReturnValue]
  public ICallable<TValue> GetFieldHandle([NotNull] TValue typeValue, int fieldToken) =>
    Get(MethodSelectors.ByName(nameof(GetFieldHandle)),
      ValueMarshallers.Value(typeValue),
      ValueMarshallers.Int(DomainTypes.KnownTypes.ValueFactory, fieldToken)
    );

  [MustUseReturnValue]
  public ICallable<TValue> MakeArrayType([NotNull] TValue typeValue) =>
    Get(MethodSelectors.ByName(nameof(MakeArrayType)),
      ValueMarshallers.Value(typeValue)
    );

  /// <summary>
  /// Arguments go in order: assembly name, type name, then method token.
  /// </summary>
  [MustUseReturnValue]
  public ICallable<TValue> GetMethodPointer([NotNull] string assemblyName, [NotNull] string typeName, int methodToken) =>
    Get(MethodSelectors.ByName(nameof(GetMethodPointer)),
      ValueMarshallers.String(DomainTypes.KnownTypes.ValueFactory, assemblyName),
      ValueMarshallers.String(DomainTypes.KnownTypes.ValueFactory, typeName),
      ValueMarshallers.Int(DomainTypes.KnownTypes.ValueFactory, methodToken)
    );

  /// <summary>
  /// Generic arguments are packed into one debuggee array whose element type is the reified type's
  /// metadata type; for example, two type values become a two-element array passed as the third
  /// argument.
  /// </summary>
  [MustUseReturnValue]
  public ICallable<TValue> GetMethod([NotNull] TValue methodOwnerType, int methodToken, TValue[] methodGenericArguments)
  {
    var typeReferenceType = DomainTypes.Type.ReifiedType.MetadataType;
      
    return Get(MethodSelectors.ByName(nameof(GetMethod)),
      ValueMarshallers.Value(methodOwnerType),
      ValueMarshallers.Int(DomainTypes.KnownTypes.ValueFactory, methodToken),
      ValueMarshallers.ValueArray(DomainTypes.KnownTypes.ValueFactory, DomainTypes.KnownTypes.RoleFactory, typeReferenceType, methodGenericArguments)
    );
  }

  /// <summary>
  /// Five arguments in order: owner type, method token, generic-argument array (built as in
  /// GetMethod), delegate type, and target object.
  /// </summary>
  [MustUseReturnValue]
  public ICallable<TValue> CreateDelegateForMethod([NotNull] TValue methodOwnerType, int methodToken, TValue[] methodGenericArguments, [NotNull] TValue delegateType, [NotNull] TValue targetObject)
  {
    var typeReferenceType = DomainTypes.Type.ReifiedType.MetadataType;
      
    return Get(MethodSelectors.ByName(nameof(CreateDelegateForMethod)),
      ValueMarshallers.Value(methodOwnerType),
      ValueMarshallers.Int(DomainTypes.KnownTypes.ValueFactory, methodToken),
      ValueMarshallers.ValueArray(DomainTypes.KnownTypes.ValueFactory, DomainTypes.KnownTypes.RoleFactory, typeReferenceType, methodGenericArguments),
      ValueMarshallers.Value(delegateType),
      ValueMarshallers.Value(targetObject)
    );
  }

  [MustUseReturnValue]
  public ICallable<TValue> CreateLambdaDebuggingHelperInstance() =>Get(MethodSelectors.ByName(nameof(CreateLambdaDebuggingHelperInstance)));
  
  /// <summary>
  /// AddValueToStorage and RemoveValueFromStorage pass the object straight through as the single
  /// argument.
  /// </summary>
  public ICallable<TValue> AddValueToStorage([NotNull] TValue obj) =>Get(MethodSelectors.ByName(nameof(AddValueToStorage)),
    ValueMarshallers.Value(obj));
  
  public ICallable<TValue> RemoveValueFromStorage([NotNull] TValue obj) =>Get(MethodSelectors.ByName(nameof(RemoveValueFromStorage)),
    ValueMarshallers.Value(obj));
  
  public ICallable<TValue> ActivatorCreateInstance([NotNull] TValue obj) =>Get(MethodSelectors.ByName(nameof(ActivatorCreateInstance)),
    ValueMarshallers.Value(obj));
  
  /// <summary>
  /// The selected name is "Create" rather than this wrapper's name, so it does not follow the
  /// nameof pattern.
  /// </summary>
  public ICallable<TValue> GetValueByRef() =>Get(MethodSelectors.ByName("Create"));
}
