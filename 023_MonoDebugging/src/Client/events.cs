/*
 * Declares delegates for exception handling, for debug log output with a level and category, and
 * for break event hits that return a bool.
 */
using System;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.Breakpoints;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Client
{
	public delegate bool ExceptionHandler(Exception ex);
	public delegate void DebugWriterDelegate (int level, string category, string message);
	
	public delegate bool BreakEventHitHandler(string actionId, BreakEvent be);
}
