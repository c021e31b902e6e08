/*
 * Comparisons that can be applied to a breakpoint hit count, including MultipleOf.
 */
namespace Mono.Debugging.Client
{
	public enum HitCountMode
	{
		None,
		LessThan,
		LessThanOrEqualTo,
		EqualTo,
		GreaterThan,
		GreaterThanOrEqualTo,
		MultipleOf
	}
}
