/*
 * Process info that also carries an optional thread id, null when none is given.
 */
namespace Mono.Debugging.Client {
	public class ThreadResumableProcessInfo : ProcessInfo {
		public ThreadResumableProcessInfo(long id, string name, int? threadId) : base(id, name) {
			ThreadId = threadId;
		}

		public int? ThreadId { get; }
	}
}
