// Stand-in for the platform's caller description: file, member and a hint of the operation.
namespace JetBrains.Util.Threading
{
  public readonly struct CallerInfo
  {
    private CallerInfo(string filePath, string memberName, string hint)
    {
      FilePath = filePath;
      MemberName = memberName;
      Hint = hint;
    }

    public string FilePath { get; }
    public string MemberName { get; }
    public string Hint { get; }

    public static CallerInfo CreateWithHint(string filePath, string memberName, string hint) => new CallerInfo(filePath, memberName, hint);

    public override string ToString() => $"{MemberName ?? Hint} ({System.IO.Path.GetFileName(FilePath ?? "")})";
  }
}
