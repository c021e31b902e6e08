/*
 * Named group of array element entities that adds nothing to the simple entity group.
 */
using System.Collections.Generic;

namespace Mono.Debugging.Client.Values {
	public class ArrayValueGroup : SimpleEntityGroup {
		public ArrayValueGroup(string name, IEnumerable<IValueEntity> children) : base(name, children) {
		}
	}
}
