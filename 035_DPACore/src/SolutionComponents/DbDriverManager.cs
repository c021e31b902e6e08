namespace DPA.Core.SolutionComponents
{
  /// <summary>
  /// The IDE's registry of the database drivers the SQL issues are collected through; the solution scope takes the one
  /// the IDE holds; the backend's shell scope keeps one of its own.
  /// </summary>
  public class DbDriverManager
  {
  }
}
