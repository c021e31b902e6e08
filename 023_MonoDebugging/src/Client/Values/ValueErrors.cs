/*
 * Factory methods that build value exceptions for failures while reading or writing debugger
 * values. Most pass the caller's message through unchanged, while the null-pointer, expired-value
 * and read-only factories supply fixed or default texts. Every factory returns the exception
 * instead of throwing it.
 */
namespace Mono.Debugging.Client.Values {
	public static class ValueErrors {
		public static ValueException NullPointerDereferenceError() {
			return new ValueException("Failed to dereference a pointer because its value is null");
		}

		public static ValueException ValueError(string message) {
			return new ValueException(message);
		}

		public static ValueException ArgumentReadError(string message) {
			return new ValueException(message);
		}

		public static ValueException LocalVariableReadError(string message) {
			return new ValueException(message);
		}
		
		public static ValueException FieldReadError(string message) {
			return new ValueException(message);
		}

		public static ValueException ExpiredValue() {
			return new ValueException("The value is invalid");
		}

		/// <summary>
		/// Callers such as SetValueFromExpression pass the same text as the default.
		/// </summary>
		public static ValueException ReadOnlyReference(string message = "The value is read-only") {
			return new ValueException(message);
		}
	}
}
