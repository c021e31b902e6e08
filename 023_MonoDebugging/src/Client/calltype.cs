/*
 * Enumerates call kinds, including native, hidden, step-through and iterator state machine.
 */
namespace Mono.Debugging.Client
{
	public enum CallType
	{
		Normal,
		Native,
		DebuggerHidden,
		StepThrough,
		IteratorStateMachine
	}
}
