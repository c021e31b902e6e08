namespace DPA.Core.ShellComponents.DPA
{
  /// <summary>
  /// Kept in the backend: a DPA.Core.ShellComponents.DPA namespace inside DPA.Core would hide DPA.Core from its ShellComponents code.
  /// The shell's registry of the database drivers the SQL issues are collected through; the shell scope keeps one.
  /// </summary>
  public class DbDriverManager
  {
  }
}
