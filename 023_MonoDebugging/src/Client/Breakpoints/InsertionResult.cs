namespace Mono.Debugging.Client.Breakpoints
{
  /// <summary>
  /// One binding an engine made for a break event, or the reason it could make none.
  /// </summary>
  public class InsertionResult<TModule>
  {
    public InsertionResult(IBindingBreakEvent<TModule> bindingBreakEvent)
    {
      BindingBreakEvent = bindingBreakEvent;
    }

    public InsertionResult(string errorMessage)
    {
      ErrorMessage = errorMessage;
    }

    public IBindingBreakEvent<TModule> BindingBreakEvent { get; }

    public string ErrorMessage { get; }

    public bool IsSuccess => BindingBreakEvent != null;

    public InsertionResult<TModule>[] WrapInArray() => new[] { this };
  }
}
