namespace DPA.Core.SolutionComponents
{
  /// <summary>
  /// The IDE's registry of the database drivers the SQL issues are collected through; the solution scope takes the one
  /// the IDE holds.
  /// </summary>
  public class DbDriverManager
  {
  }
}
