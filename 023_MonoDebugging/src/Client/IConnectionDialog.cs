/*
 * Disposable dialog updated with connection messages and attempt numbers, which raises
 * UserCancelled.
 */
using System;

namespace Mono.Debugging.Client
{
	public interface IConnectionDialog: IDisposable
	{
		event EventHandler UserCancelled;

		void SetMessage (DebuggerStartInfo dsi, string message, bool listening, int attemptNumber);

	}
}
