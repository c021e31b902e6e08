/*
 * Flag set of debugger capabilities with one bit per feature; All sets all 32 bits of the uint.
 */
using System;

namespace Mono.Debugging.Client
{
	[System.Flags]
	public enum DebuggerFeatures : uint
	{
		None				= 0,
		ConditionalBreakpoints	= 1,
		Tracepoints				= 2,
		Catchpoints				= 4,
		Attaching				= 8,
		DebugFile				= 16,
		Stepping				= 32,
		Pause					= 64,
		Breakpoints				= 128,
		Disassembly				= 256,
		All						= 0xffffffff
	}
}
