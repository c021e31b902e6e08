/*
 * Declares session-keyed operations: creating a server, disposing it by session id, and two
 * Lifetime-bound asynchronous calls, one returning a ulong.
 */
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;
using System.Threading.Tasks;

namespace JetBrains.Rider.DotNetIpc;

public interface IRiderDotNetIpcConnector
{
  CreateServerResult CreateServer();
  void DisposeServer(string sessionId);
  Task ResumeCurrentProcess(Lifetime lifetime, string sessionId);
  Task<ulong> AwaitNewProcessConnection(Lifetime lifetime, string sessionId);
}
