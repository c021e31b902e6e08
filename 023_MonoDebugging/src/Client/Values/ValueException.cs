/*
 * Exception for failures when reading, writing or dereferencing debugger values, with the standard
 * constructor set including serialization.
 */
using System;
using System.Runtime.Serialization;
using JetBrains.Annotations;

namespace Mono.Debugging.Client.Values {
	public class ValueException : Exception {
		public ValueException() {
		}

		public ValueException(string message) : base(message) {
		}

		public ValueException(string message, Exception innerException) : base(message, innerException) {
		}

		/// <summary>
		/// Serialization constructor, protected so that only deserialization and subclasses can
		/// reach it.
		/// </summary>
		protected ValueException([NotNull] SerializationInfo info, StreamingContext context) : base(info, context) {
		}
	}
}
