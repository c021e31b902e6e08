/*
 * Binding states of a break event; the numbering starts at one, not zero.
 */
namespace Mono.Debugging.Client
{
	public enum BreakEventStatus
	{
		Disconnected = 1,
		NotBound = 2,
		Bound = 3,
		Invalid = 4,
		BindError = 5,
		ExternalCodeDisabled = 6,
	}
}
