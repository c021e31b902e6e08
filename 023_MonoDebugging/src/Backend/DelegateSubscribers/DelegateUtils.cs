/*
 * Resolves which method a debugged delegate value points to, as metadata, and splits a multicast
 * delegate into its single subscribers. The resolver first tries a pure metadata match for lambdas
 * whose target lives in a nested type named like "Outer+<>c…". Only if that finds nothing does it
 * read the MetadataToken of a MethodInfo-like object from the debuggee. It then looks the token up
 * on the target's type or, when there is no target, through the declaring type's assembly in an
 * app domain. ReturnMoveNextIfAsyncLambda can then swap an async method for its state machine's
 * MoveNext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Backend.DelegateSubscribers
{
  /// <summary>
  /// For some cases this incorrectly gets wrong method and it seems there's no way to fix this in a more robust way.
  /// </summary>
  public static class DelegateUtils
  {
    [CanBeNull]
    public static IMetadataMethodLite TryGetMetadataWithoutRuntimeInvokes(
      IMetadataTypeLite delegateType, [CanBeNull] IMetadataTypeLite targetType)
    {
      // The target type must be nested and named after its declaring type plus "+<>c". For
      // example, "Foo+<>c" and "Foo+<>c__DisplayClass0_0" under "Foo" pass, while "Bar" nested in
      // "Foo" returns null.
      var target = targetType?.DeclaringType;
      if (target == null || !targetType.Name.StartsWith(target.Name + "+<>c"))
      {
        return null;
      }
      // Gives a method only when exactly one candidate matches, so the caller can fall back to the
      // runtime lookup otherwise.
      return GetMatchedWithDelegateSignatureMethodIfSingle();

      [CanBeNull]
      IMetadataMethodLite GetMatchedWithDelegateSignatureMethodIfSingle()
      {
        // Only JetMetadataTypeLite delegate types are compared; any other implementation ends at
        // the final null.
        if (delegateType is JetMetadataTypeLite jetMetadataTypeLite)
        {
          // Single throws if the delegate type has no Invoke method or more than one.
          var invokeMethodOfDelegate = ((JetMetadataMethodLite)delegateType.GetMethods()
            .Single(x => x.Name == "Invoke")).Method;

          // The substitution dictionaries map each type's generic parameters to its actual
          // arguments. A parameter typed T in Func<int>'s Invoke is then compared as int.
          var substitutionsForDelegate =
            MetadataUtil.GetSubstitutionDictionary((IMetadataClassType)jetMetadataTypeLite.MetadataType);
          var substitutionsForTarget =
            MetadataUtil.GetSubstitutionDictionary((IMetadataClassType)(
              (JetMetadataTypeLite)targetType).MetadataType);
          var matchedByName = targetType.GetMethods().ToArray();

          // Candidates need a compiler-generated name and the same arity, return type and
          // parameter types as Invoke.
          var withoutRuntimeInvokes = matchedByName
            .Where(x => DotNetCompilerNamingUtil.IsCompilerGeneratedMemberName(x.Name) &&
                        IsEqualSignature((JetMetadataMethodLite)x))
            .ToArray();

          // Zero or several matches are ambiguous, so null is returned rather than a guess.
          if (withoutRuntimeInvokes.Length != 1)
          {
            return null;
          }

          return withoutRuntimeInvokes.Single();

          bool IsEqualSignature(JetMetadataMethodLite y)
          {
            // Checking arity first also keeps the indexed loop below within both parameter arrays.
            if (invokeMethodOfDelegate.Parameters.Length != y.Method.Parameters.Length)
            {
              return false;
            }

            if (!MetadataTypeUtil.SubstituteGenericArguments(
                  invokeMethodOfDelegate.ReturnValue.Type, substitutionsForDelegate)
                .IsEqualTo(MetadataTypeUtil.SubstituteGenericArguments(
                  y.Method.ReturnValue.Type, substitutionsForTarget)))
            {
              return false;
            }

            for (var i = 0; i < invokeMethodOfDelegate.Parameters.Length; i++)
            {
              if (!MetadataTypeUtil.SubstituteGenericArguments(
                    invokeMethodOfDelegate.Parameters[i].Type, substitutionsForDelegate)
                  .IsEqualTo(MetadataTypeUtil.SubstituteGenericArguments(
                    y.Method.Parameters[i].Type, substitutionsForTarget)))
              {
                return false;
              }
            }

            return true;
          }
        }

        return null;
      }
    }

    /// <summary>
    /// Returns actual method info as kind of metadata
    /// </summary>
    [CanBeNull]
    public static IMetadataMethodLite GetDelegateMethodPropertyAsMetadata<TValue>(
      this IDelegateValueRole<TValue> valueRole, IValueFetchOptions options,
      Func<IDelegateValueRole<TValue>, IObjectValueRole<TValue>> methodInfoProvider,
      Func<IAppDomainInfo> domainProvider)
      where TValue : class
    {
      // The target is fetched once and reused for the Closure check, the metadata match and the
      // token lookup.
      var target = valueRole.GetTarget(options);
      // A target of type System.Runtime.CompilerServices.Closure yields null without any lookup.
      if (target?.Type.FullName.Equals("System.Runtime.CompilerServices.Closure") == true)
      {
        return null;
      }

      var methodWithoutSubscriberFormattingAsMetadata =
        TryGetMetadataWithoutRuntimeInvokes(valueRole.Type, target?.Type);

      if (methodWithoutSubscriberFormattingAsMetadata != null)
      {
        return methodWithoutSubscriberFormattingAsMetadata;
      }

      // A null MethodInfo object or a missing MetadataToken property gives null, not an exception.
      var methodInfo = methodInfoProvider(valueRole);
      if (methodInfo?.GetInstancePropertyReference("MetadataToken", true) == null)
      {
        return null;
      }

      // The token is read as a primitive and converted with Convert.ToUInt32, so it can be
      // compared with method tokens below.
      var methodToken = Convert.ToUInt32(methodInfo
        .GetInstancePropertyReference("MetadataToken", true)
        .AssertNotNull("Can't find MetadataToken property of a method")
        .AsPrimitive(options).GetPrimitive());

      // A zero token is treated as unresolvable and returns null.
      if (methodToken == 0)
      {
        return null;
      }

      // With a target, the method is searched on the target's type by token, and AssertNotNull
      // fails if none has it.
      if (target != null)
      {
        var method = target.Type
          .LookupMethod(x => x.MetadataToken == methodToken, true)
          .AssertNotNull($"Can't find the method with ${methodToken}");

        return method;
      }

      // Without a target, the method is found through its DeclaringType's assembly full name and
      // type token instead.
      var declaringType = methodInfo
        .GetInstancePropertyReference("DeclaringType", true)
        .AssertNotNull("DeclaringType")
        .AsObject(options);

      var fullName = (declaringType
          .GetInstancePropertyReference("Assembly", true)
          .AssertNotNull("Can't find Assembly property").AsObject(options)
          .GetInstancePropertyReference("FullName", true)
          .AssertNotNull("Can't find FullName property")).AsStringSafe(options);
      // A FullName that cannot be read as a string throws instead of returning null.
      var assemblyFullNameAsString =
        (fullName ?? throw new InvalidOperationException("Cant cast assembly full name property to string"))
        .GetString();

      var declaringTypeToken = Convert.ToInt32(declaringType
        .GetInstancePropertyReference("MetadataToken", true)
        .AssertNotNull("Can't find MetadataToken property of a type")
        .AsPrimitive(options).GetPrimitive());

      // The first module whose assembly full name equals the string is used. Its metadata resolves
      // the declaring type from the signed token, which is cast to uint for MetadataToken.
      var metadata = domainProvider()
        .GetAllModules()
        .FirstOrDefault(x => x.Metadata?.MetadataAssembly?.AssemblyName?.FullName == assemblyFullNameAsString)
        .AssertNotNull("Can't find a module for domain with id")
        .Metadata.AssertNotNull("Can't get metadata for the module").MetadataAssembly.GetTypeInfoFromToken(
          new MetadataToken((uint)declaringTypeToken));

      // First throws if the declaring type has no method with that token.
      return metadata.GetMethods().First(x => x.Token.Value == methodToken).ToLite(metadata.ToClassType());
    }

    /// <summary>
    /// Returns actual method info as kind of metadata, and this method can fail if there's some execution in progress
    /// </summary>
    [CanBeNull]
    public static IMetadataMethodLite GetDelegateMethodPropertyAsMetadata<TValue>(
      this IDelegateValueRole<TValue> valueRole, IValueFetchOptions options,
      Func<IDelegateValueRole<TValue>, IObjectValueRole<TValue>> methodInfoProvider)
      where TValue : class
    {
      // The domain provider runs only when the no-target path needs it. It resolves the app domain
      // of the frame that produced the value and asserts that it exists.
      return GetDelegateMethodPropertyAsMetadata(
        valueRole, options, methodInfoProvider,
        () =>
        {
          var appDomainId = valueRole.ValueReference.OriginatingFrame.GetAppDomainId();
          var domain = valueRole.ValueReference.OriginatingFrame.DebuggerSession.AppDomainsManager
            .GetAppDomainInfoById(appDomainId)
            .AssertNotNull("Can't get app domain with Id " + appDomainId);
          return domain;
        });
    }

    /// <summary>
    /// Methods without AsyncStateMachineAttribute are returned unchanged.
    /// </summary>
    public static IMetadataMethodLite ReturnMoveNextIfAsyncLambda(IMetadataMethodLite methodAsMetadata)
    {
      if (!methodAsMetadata.HasCustomAttribute(typeof(AsyncStateMachineAttribute).FullName))
      {
        return methodAsMetadata;
      }

      // The attribute's single constructor argument must be a type. SingleOrDefault throws if the
      // attribute appears more than once, and a non-type argument raises the exception below.
      var stateMachineType = methodAsMetadata.CustomAttributes.SingleOrDefault(
          x => x.UsedConstructor?.DeclaringType.FullName.Equals(
            "System.Runtime.CompilerServices.AsyncStateMachineAttribute", StringComparison.Ordinal) == true)
        .AssertNotNull("Can't get AsyncStateMachineAttribute").ConstructorArguments.Single().Value as
        IMetadataTypeLite;
      if (stateMachineType == null)
      {
        throw new InvalidOperationException(
          "AsyncStateMachineAttribute is expected to have Type of state machine as first parameter");
      }

      // The state machine must declare exactly one MoveNext; a second one throws inside
      // SingleOrDefault.
      var moveNextMethodOnStateMachine =
        stateMachineType.GetMethods().SingleOrDefault(x => x.Name == "MoveNext");
      if (moveNextMethodOnStateMachine == null)
      {
        throw new InvalidOperationException("Unable to find \"MoveNext\" method on AsyncStateMachine");
      }

      return moveNextMethodOnStateMachine;
    }

    /// <summary>
    /// Method returns subscribers of a multicast delegate (multiple things subscribed to same method by 'invocation list')
    /// </summary>
    public static IEnumerable<IDelegateValueRole<TValue>> GetSubscribers<TValue>(
      this IDelegateValueRole<TValue> valueRole, string nameOfDelegatesField, IValueFetchOptions options)
      where TValue : class
    {
      // This is an iterator, so nothing is read until enumeration. A null invocation-list field
      // means a single-cast delegate, which is yielded as itself.
      var field = valueRole.GetInstanceFieldReference(nameOfDelegatesField, true);
      if (field.IsNull(options))
      {
        yield return valueRole;
        yield break;
      }

      var invocationList = field
        .AsArray(options);

      // Only the first dimension is walked, and null slots are skipped rather than yielded.
      for (var i = 0; i < invocationList.Dimensions[0]; i++)
      {
        var elementReference = invocationList.GetElementReference(i);
        if (elementReference.IsNull(options))
        {
          continue;
        }

        yield return elementReference.AsDelegate(options);
      }
    }
  }
}
