using System;

namespace Mono.Debugging.Client.Values.Render
{
	/// <summary>
	/// Bit flags that callers combine with OR. None is bit 0 (value 1), not zero, so a value with
	/// no flags set is 0 and testing for None needs its own bit check.
	/// </summary>
	[Flags]
	public enum ValueFlags
	{
		None = 0b1,
		Public = 0b10,
		Private = 0b100,
		Protected = 0b1000,
		Internal = 0b10000,
		ProtectedInternal = 0b100000,
		PrivateProtected = 0b1000000,
		/// <summary>
		/// Static is one bit apart from the access bits, so a value can carry an access kind and
		/// Static together.
		/// </summary>
		Static = 0b10000000,
		HasGetter = 0b100000000,
		HasSetter = 0b1000000000,
		ValueType = 0b10000000000,
		ReferenceType = 0b100000000000,
		ExceptionIsThrown = 0b1000000000000,
		/// <summary>
		/// IsNull can be set together with ReferenceType or IsString, since flags describe both the
		/// value and its type.
		/// </summary>
		IsNull = 0b10000000000000,
		IsArray = 0b100000000000000,
		IsPointer = 0b1000000000000000,
		IsPrimitive = 0b10000000000000000,
		IsString = 0b100000000000000000,
		IsEnum = 0b1000000000000000000,
		IsDefaultTypePresentation = 0b10000000000000000000,
		IsVoid = 0b100000000000000000000,
		IsReadOnly = 0b1000000000000000000000,

		// Evaluator unable to fetch type properties -> there's no way to expand type
		NoChildren = 0b10000000000000000000000,
		CapturedValue = 0b100000000000000000000000,
		PinnableToTop = 0b1000000000000000000000000,
		
		/// <summary>
		/// The frame value, which was emitted because of enabled data breakpoint here.
		/// Assumed the value will change during stepping through the same frame.
		/// 
		/// This flag is only valid for frame self emitted values. Synthetic group flags assigned are not guranteed valid.
		/// </summary>
		DataBreakpointValue = 0b10000000000000000000000000,
		
		/// <summary>
		/// Marks a value whose text was shortened, for example by the string ellipsis options.
		/// </summary>
		EllipsizedValue = 0b100000000000000000000000000,

    /// <summary>
    /// The value may be watched (added to the watches) though it has no frame.
    /// </summary>
    CanWatch = 0b1000000000000000000000000000,
		
		/// <summary>
		/// Value obtained from snapshot might be obsolete, as it can be quite difficult (or too
		/// expensive in some cases) to determine if some variable is no longer reachable, but still might point to some garbage memory.
		/// This depends on debugger type (unlike WinDbgr, lldb and gdb memory read success doesn't mean it's valid value).
		/// </summary>
		UnreachableSnapshotValue = 0b1000000000000000000000000000,
		/// <summary>An evaluation error whose exception object lives in the debuggee.</summary>
		HasRealException = 0b10000000000000000000000000000,
		/// <summary>An evaluation error the debugger made up, with no exception object behind it.</summary>
		IsGeneratedException = 0b100000000000000000000000000000,
		CanSetValue = 0b1000000000000000000000000000000,
		/// <summary>A name shown as plain text, such as the key of a function's returned value.</summary>
		Literal = unchecked((int) 0b10000000000000000000000000000000),
	}
}
