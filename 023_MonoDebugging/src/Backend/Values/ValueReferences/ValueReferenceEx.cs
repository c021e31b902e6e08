/*
 * Extension methods that turn debugger value references into rendered values and narrow a
 * reference's primary role to one specific kind. Most role helpers come in pairs: the Safe variant
 * returns null when the primary role is not of the requested type, and the plain variant throws
 * instead. Every role helper obtains the role through GetPrimaryRole with the caller's fetch
 * options. Other helpers read an enum's underlying number through its value__ field, clear a
 * reference's cache, and wrap a reference in decorators that bind it to a stack frame, a name, an
 * origin kind or a type.
 */
using JetBrains.Annotations;
using Mono.Debugging.Backend.ObjectId;
using Mono.Debugging.Backend.SyntheticVariable;
using Mono.Debugging.Backend.Values.Render;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mono.Debugging.Backend.Values.ValueReferences
{
    public static partial class ValueReferenceEx
    {
        [NotNull]
        public static IValue<TValue> ToValue<TValue>
            ([NotNull] this IValueReference<TValue> valueReference, [NotNull] IValueServicesFacade<TValue> valueServices)
            where TValue : class
        {
            // Unpacks the facade into its three services and delegates to the overload below, so
            // both overloads build the same Value wrapper.
            return valueReference.ToValue (valueServices.RoleFactory, valueServices.ValueRenderers, valueServices.ValueMetadataProvider);
        }

        [NotNull]
        public static IValue<TValue> ToValue<TValue>
            ([NotNull] this IValueReference<TValue> valueReference, [NotNull] IValueRoleFactory<TValue> roleFactory, [NotNull] IValueRenderers<TValue> valueRenderers, [NotNull] IValueMetadataProvider<TValue> valueMetadataProvider)
            where TValue : class
        {
            // Only wraps the reference together with the services; no role or value is fetched at
            // this point.
            return new Value<TValue> (valueReference, roleFactory, valueRenderers, valueMetadataProvider);
        }

        public static IEnumerable<IValue<TValue>> ToValues<TValue>
            (this IEnumerable<IValueReference<TValue>> valueReferences, IValueServicesFacade<TValue> valueServices)
            where TValue : class
        {
            return valueReferences.ToValues (valueServices.RoleFactory, valueServices.ValueRenderers, valueServices.ValueMetadataProvider);
        }

        public static IEnumerable<IValue<TValue>> ToValues<TValue>
            (this IEnumerable<IValueReference<TValue>> valueReferences, IValueRoleFactory<TValue> roleFactory, IValueRenderers<TValue> valueRenderers, IValueMetadataProvider<TValue> valueMetadataProvider)
            where TValue : class
        {
            // Iterator method, so conversion is lazy: each reference is wrapped only when the
            // sequence is enumerated, and enumerating it again creates new Value objects.
            foreach (var valueReference in valueReferences)
                yield return valueReference.ToValue(roleFactory, valueRenderers, valueMetadataProvider);
        }

        /// <summary>
        /// Return primary role of given type. If value doesn't have the requested role an expired value error is thrown.
        /// </summary>
        [NotNull]
        public static TRole GetExactPrimaryRole<TValue, TRole>([NotNull] this IValueReference<TValue> valueReference, IValueFetchOptions options)
            where TRole : class, IValueRole
        {
            // The as-cast yields null both when the role has another type and when GetPrimaryRole
            // itself returns null; both cases are reported as an expired value rather than as a
            // type mismatch.
            var role = valueReference.GetPrimaryRole(options) as TRole;
            if (role == null)
                throw ValueErrors.ExpiredValue();
            return role;
        }

        [NotNull]
        public static TRole GetExactPrimaryRole<TRole>([NotNull] this IValueReference valueReference, IValueFetchOptions options)
            where TRole : class, IValueRole
        {
            // Untyped counterpart of the overload above, with the same rule that a missing or
            // mismatched role means an expired value.
            var role = valueReference.GetPrimaryRole(options) as TRole;
            if (role == null)
                throw ValueErrors.ExpiredValue();
            return role;
        }

        [CanBeNull]
        public static TRole  GetExactPrimaryRoleSafe<TValue, TRole>([NotNull] this IValueReference<TValue> valueReference, IValueFetchOptions options)
            where TRole : class, IValueRole
        {
            // Same cast as GetExactPrimaryRole, but a mismatch returns null instead of throwing.
            return valueReference.GetPrimaryRole(options) as TRole;
        }

        
        [CanBeNull]
        public static IObjectValueRole AsObjectSafe([NotNull] this IValueReference valueReference, IValueFetchOptions options)
        {
            return valueReference.GetPrimaryRole(options) as IObjectValueRole;
        }

        [CanBeNull]
        public static IObjectValueRole<TValue> AsObjectSafe<TValue>([NotNull] this IValueReference<TValue> valueReference, 
            IValueFetchOptions options) where TValue : class
        {
            return valueReference.GetPrimaryRole(options) as IObjectValueRole<TValue>;
        }

        /// <summary>
        /// Wraps AsObjectSafe and swallows only EvaluatorException and ValueException raised while
        /// fetching the role, returning null for those as well as for non-object roles; any other
        /// exception still propagates.
        /// </summary>
        [CanBeNull]
        public static IObjectValueRole<TValue> AsObjectNoThrow<TValue>([NotNull] this IValueReference<TValue> valueReference,
            IValueFetchOptions options) where TValue : class
        { try { return valueReference.AsObjectSafe(options); } catch (Exception ex) when (ex is EvaluatorException || ex is ValueException) { } return null; }

        [NotNull]
        public static IObjectValueRole<TValue> AsObject<TValue>([NotNull] this IValueReference<TValue> valueReference,
            IValueFetchOptions options) where TValue : class
        {
            // A mismatch raises a value error naming the expected kind, unlike
            // GetExactPrimaryRole, which reports the value as expired.
            return (valueReference.GetPrimaryRole(options) as IObjectValueRole<TValue>) 
                ?? throw ValueErrors.ValueError("The value is not an object");
        }

        [NotNull]
        public static IObjectValueRole AsObject([NotNull] this IValueReference valueReference, IValueFetchOptions options)
        {
            return valueReference.AsObjectSafe(options) ?? throw ValueErrors.ValueError("The value is not an object");
        }

        [CanBeNull]
        public static IStringValueRole AsStringSafe([NotNull] this IValueReference valueReference, IValueFetchOptions options)
        {
            return valueReference.GetPrimaryRole(options) as IStringValueRole;
        }

        public static IStringValueRole AsString([NotNull] this IValueReference valueReference, IValueFetchOptions options)
        {
            // Unlike the other throwing helpers here, a mismatch raises InvalidCastException
            // directly instead of an error built through ValueErrors.
            return valueReference.GetPrimaryRole(options) as IStringValueRole ?? throw new InvalidCastException("valueReference is not IStringValueRole");
        }

        [CanBeNull]
        public static IPrimitiveValueRole AsPrimitiveSafe([NotNull] this IValueReference valueReference, IValueFetchOptions options)
        {
            return valueReference.GetPrimaryRole(options) as IPrimitiveValueRole;
        }

        [NotNull]
        public static IPrimitiveValueRole AsPrimitive<TValue>([NotNull] this IValueReference<TValue> valueReference, IValueFetchOptions options) where TValue :class 
        {
            // TValue plays no part in which role is accepted, because IPrimitiveValueRole is not
            // generic; this overload behaves like the untyped one below.
            return (valueReference.GetPrimaryRole(options) as IPrimitiveValueRole)
                ?? throw ValueErrors.ValueError("The value is not an primitive");
           
        }

        [NotNull]
        public static IPrimitiveValueRole AsPrimitive([NotNull] this IValueReference valueReference, IValueFetchOptions options) 
        {
            return (valueReference.GetPrimaryRole(options) as IPrimitiveValueRole)
                ?? throw ValueErrors.ValueError("The value is not an primitive");

        }

        [NotNull]
        public static IArrayValueRole<TValue> AsArray<TValue>([NotNull] this IValueReference<TValue> valueReference,
            IValueFetchOptions options) where TValue : class
        {
            // Built on AsArraySafe, so the role cast lives in one place and this method only adds
            // the error for a null result.
            return valueReference.AsArraySafe(options) 
                   ?? throw ValueErrors.ValueError("The value is not an array");
        }

        [CanBeNull]
        public static IArrayValueRole<TValue> AsArraySafe<TValue>([NotNull] this IValueReference<TValue> valueReference,
            IValueFetchOptions options) where TValue : class
        {
            return valueReference.GetPrimaryRole(options) as IArrayValueRole<TValue>;
        }

        [NotNull]
        public static IDelegateValueRole<TValue> AsDelegate<TValue>([NotNull] this IValueReference<TValue> valueReference,
            IValueFetchOptions options) where TValue : class
        {
            // Same pattern as AsArray: the Safe variant does the cast and a null result becomes a
            // value error.
            return valueReference.AsDelegateSafe(options) 
                   ?? throw ValueErrors.ValueError("The value is not a delegate");
        }

        [CanBeNull]
        public static IDelegateValueRole<TValue> AsDelegateSafe<TValue>([NotNull] this IValueReference<TValue> valueReference,
            IValueFetchOptions options) where TValue : class
        {
            return valueReference.GetPrimaryRole(options) as IDelegateValueRole<TValue>;
        }

        public static long GetEnumValueAsLong<TValue>(this IObjectValueRole<TValue> role, IValueFetchOptions options) where TValue : class
        {
            // Convert.ToInt64 widens whatever integral type the enum is based on, e.g. a
            // byte-based value of 3 becomes 3L; a ulong value above long.MaxValue throws
            // OverflowException.
            return Convert.ToInt64(GetEnumValue(role, options));
        }

        public static object GetEnumValue<TValue>(this IObjectValueRole<TValue> role, IValueFetchOptions options) where TValue : class
        {
            // By CLI convention an enum instance keeps its number in an instance field named
            // value__ that is marked both special-name and runtime-special-name; only the first
            // matching field is used.
            var valuePropertyReference = role.GetInstanceFieldReferences(field => field.IsSpecialName && field.IsRTSpecialName && field.Name == "value__").FirstOrDefault();
            if (valuePropertyReference == null)
                throw new InvalidOperationException("The enum object doesn't have 'value__' field");
            // The field's own primary role must be primitive; its boxed primitive is returned as
            // object, so the caller sees the enum's underlying type.
            var primitiveRole = valuePropertyReference.GetPrimaryRole(options) as IPrimitiveValueRole;
            if (primitiveRole == null)
                throw new InvalidOperationException("The enum 'value__' property is not primitive");
            return primitiveRole.GetPrimitive();
        }

        public static T GetPrimitive<T>([NotNull] this IPrimitiveValueRole role) where T : unmanaged
        {
            // GetPrimitiveSafe yields a nullable T, and null is treated as a type mismatch,
            // producing a message such as "The value is not an Int32".
            var result = role.GetPrimitiveSafe<T>();
            if (result == null)
                throw ValueErrors.ValueError("The value is not an " + typeof(T).Name);
            return result.Value;
        }

        public static bool IsNull(this IValueReference reference, IValueFetchOptions options)
        {
            // Null is detected from the kind of role the reference resolves to, not by comparing a
            // raw value with null.
            return reference.GetPrimaryRole(options) is INullReferenceRole;
        }

        [NotNull]
        public static IMetadataTypeLite GetValueType<TValue>(this IValueReference<TValue> valueReference, IValueFetchOptions options,
            IValueMetadataProvider<TValue> metadataProvider)
        {
            // The value is fetched with the given options and the metadata provider derives the
            // type from that fetched value.
            var value = valueReference.GetValue(options);
            return metadataProvider.GetValueType(value);
        }

        [NotNull]
        public static FetchedCachedValue<TValue> CreateCachedValue<TValue>([NotNull] this ICachedValueReference<TValue> reference,
            [CanBeNull] Func<TValue, bool> isValidCheck = null) where TValue : class
        {
            // Passes GetValueNoCache as a delegate, so the cached value fetches through the
            // reference without going through the reference's own cache; isValidCheck stays null
            // when not supplied.
            return new FetchedCachedValue<TValue>(reference.GetValueNoCache, isValidCheck);
        }

        [NotNull]
        public static IValueReference<TValue> Reset<TValue>([NotNull] this IValueReference<TValue> reference)
        {
            // Fixes TRef to the interface type, so callers holding a plain IValueReference need
            // not spell out both type arguments.
            return reference.Reset<IValueReference<TValue>, TValue>();
        }

        [NotNull]
        public static TRef Reset<TRef, TValue>([NotNull] this TRef reference) where TRef : IValueReference<TValue>
        {
            // Only references that implement ICachedValueReference have a cache to clear; any
            // other reference is returned untouched. The same instance is returned in both cases,
            // so the call can be chained.
            if (reference is ICachedValueReference<TValue> cachedValueReference)
                cachedValueReference.ResetCache();
            return reference;
        }

        public static FrameBoundValueReference<TValue> ToFrameBound<TValue>([NotNull] this IUserVariableReference<TValue> reference,
            [NotNull] IStackFrame stackFrame) where TValue : class
        {
            // Both ToFrameBound overloads pass the source reference's own RoleFactory, so the
            // frame-bound wrapper builds roles with the same factory as the reference it wraps.
            return new FrameBoundValueReference<TValue>(reference, reference.RoleFactory, stackFrame);
        }

        public static FrameBoundValueReference<TValue> ToFrameBound<TValue>([NotNull] this IImmediateSyntheticVariable<TValue> reference,
            [NotNull] IStackFrame stackFrame) where TValue : class
        {
            return new FrameBoundValueReference<TValue>(reference, reference.RoleFactory, stackFrame);
        }

        public static NameBoundValueReference<TValue> ToNameBound<TValue>([NotNull] this IValueReference<TValue> reference,
            [NotNull] string name) where TValue : class
        {
            return new NameBoundValueReference<TValue>(reference, name);
        }

        public static ValueOriginKindBoundValueReference<TValue> ValueOriginKindBound<TValue>([NotNull] this IValueReference<TValue> reference,
            ValueOriginKind valueOriginKind) where TValue : class
        {
            return new ValueOriginKindBoundValueReference<TValue>(reference, valueOriginKind);
        }

        public static TypeBoundValueReference<TValue> ToTypeBound<TValue>([NotNull] this IValueReference<TValue> reference,
            IMetadataTypeLite type) where TValue : class
        {
            return new TypeBoundValueReference<TValue>(reference, type);
        }

        public static bool HasFrame(this IValueReference reference)
        {
            // HasFrame and HasValue are true unless the reference implements the matching marker
            // interface.
            return !(reference is INoFrameReference);
        }

        public static bool HasValue(this IValueReference reference)
        {
            return !(reference is INoRealValueReference);
        }

        /// <summary>
        /// If given value is of requested type return it otherwise throw exception
        /// </summary>
        [NotNull]
        public static IValueReference<T> As<T>([NotNull] this IValueReference valueReference)
        {
            // The error message names both the reference's runtime type and the requested T, which
            // shows which cast failed.
            return valueReference as IValueReference<T> ?? throw new InvalidOperationException($"Given value reference of type: {valueReference.GetType()} cannot be casted to {typeof (T)}");
        }
    }
}
