using JetBrains.Annotations;
using Mono.Debugging.Client.Breakpoints;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Client
{
	/// <summary>
	/// Sets, queries and removes data breakpoints on values.
	/// </summary>
	public interface IDataBreakpoints
	{
		/// <summary>
		/// Check CanSetDataBreakpoint first; the result is never null.
		/// </summary>
		[NotNull]
		DataBreakpoint SetDataBreakpoint([NotNull] IValueEntity value);
		
		/// <summary>
		/// Removes the data breakpoint set on this value.
		/// </summary>
		void RemoveDataBreakpoint([NotNull] IValueEntity value);
		
		/// <summary>
		/// Gets data breakpoint for this value 
		/// </summary>
		[CanBeNull]
		DataBreakpoint GetDataBreakpointForValue([NotNull] IValueEntity value, [NotNull] IValueFetchOptions options);

		/// <value>
		/// Returns true if the value can be mapped to native memory address
		/// </value>
		bool CanSetDataBreakpoint([NotNull] IValueEntity value);
		
		/// <value>
		/// Returns true if the value can be mapped to native memory address
		/// </value>
		bool CanSetDataBreakpoints { get; }
	}
}
