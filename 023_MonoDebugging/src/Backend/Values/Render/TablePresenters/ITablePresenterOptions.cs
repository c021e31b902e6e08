/*
 * Options for table presentation: a filter string and an integer ceiling.
 */
namespace Mono.Debugging.Backend.Values.Render.TablePresenters;

public interface ITablePresenterOptions
{
    public string Filter { get; }
    public int Ceiling { get; }
}
