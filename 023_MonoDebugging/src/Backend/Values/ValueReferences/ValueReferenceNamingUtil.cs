/*
 * Supplies fixed display names for the this reference, indexed locals (local_0, local_1, …) and
 * the active exception.
 */
namespace Mono.Debugging.Backend.Values.ValueReferences
{
	public static class ValueReferenceNamingUtil
	{
		public static string GetThisName()
		{
			return "this";
		}

		public static string GetNameForIndexedLocal(int i)
		{
			return $"local_{i}";
		}

		public static string GetActiveExceptionName()
		{
			return "$exception";
		}
	}
}
