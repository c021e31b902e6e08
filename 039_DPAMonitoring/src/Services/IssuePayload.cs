/*
 * Wraps issue data in a changeable data controller, keeps the value it was created with, and holds
 * a settable context object.
 */
using JetBrains.Common.Util.DataPipes;

namespace DPA.Monitoring.Services
{
  public class IssuePayload
  {
    private readonly object? initialValue;
    
    public IssuePayload(object? data)
    {
      initialValue = data;
      Data = DataProviders.Create(initialValue);
    }

    public object? InitialValue => initialValue;
    
    public IDataController<object?> Data { get; }
    public object? Context { get; set; }
  }
}
