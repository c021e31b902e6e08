using System;
using JetBrains.Annotations;
using JetBrains.Lifetimes;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.ValueDump;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Backend.Values.Render.TablePresenters;

namespace Mono.Debugging.Evaluation
{
  /// <summary>
  /// An operation run in the debuggee that can be aborted and waited on with a timeout.
  /// </summary>
  public interface IAsyncOperation
	{
		void BeginInvoke();
		void Abort ();
		/// <summary>
		/// Returns false when the timeout ends before the operation completes.
		/// </summary>
		bool WaitForCompleted (int timeout);
	}
	
	public interface IAsyncOperationBase
	{
		public System.Threading.Tasks.Task RawTask { get; }
		public String Description { get; }
		void Abort();
		
		bool WasStoppedAtBreakEvent { get; }
		/// <summary>
		/// Ending CancellationDef cancels the operation; EvaluationDef covers the evaluation
		/// itself.
		/// </summary>
		public LifetimeDefinition CancellationDef { get; }
		public LifetimeDefinition EvaluationDef { get; }
		
		// Answers a question, whether we should call `SelectedLongThread.UnsetTemporaryBreakEvent()`
		// It's, essentialy, a special flag to support `AdhocTest` in ExpressionEvaluation.Test
		// Set from runtime test code.
		public bool NeedToRestoreAfterInterruption { get; set; }
	}

	public interface IAsyncOperationManager
	{
		/// <summary>
		/// Runs the operation and waits for it for at most the given timeout.
		/// </summary>
		OperationResult<TValue> Invoke<TValue>(AsyncOperationBase<TValue> mc, int timeout);
		void Dispose();
	}
}
