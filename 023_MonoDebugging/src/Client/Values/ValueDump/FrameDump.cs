/*
 * Records that capture a frame's values for dumping. Each entity keeps its type, key, member name
 * and text, and entities are grouped by string key into locals, arguments, and fields or
 * properties.
 */
using System.Collections.Generic;

namespace Mono.Debugging.Client.Values.ValueDump {
	public record ValueEntityDumpInfo(string ClrType, string PrettyType, string Key, string MemberName, string Value, bool HasDefaultPresentation);

	public record struct FrameDump(
		IReadOnlyDictionary<string, IReadOnlyList<ValueEntityDumpInfo>> LocalVariables,
		IReadOnlyDictionary<string, IReadOnlyList<ValueEntityDumpInfo>> Arguments,
		IReadOnlyDictionary<string, IReadOnlyList<ValueEntityDumpInfo>> FieldsAndProperties);
}
