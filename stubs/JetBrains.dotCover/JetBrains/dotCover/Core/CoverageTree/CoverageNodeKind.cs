// Stands in for the coverage engine's kinds of coverage tree node, each with an id and a sort priority.

namespace JetBrains.dotCover.Core.CoverageTree;

public sealed class CoverageNodeKind
{
  private CoverageNodeKind(int id, string name, int priority)
  {
    Id = id;
    Name = name;
    Priority = priority;
  }

  public int Id { get; }

  public string Name { get; }

  public int Priority { get; }

  public override string ToString() => Name;

  public static readonly CoverageNodeKind Root = new(1, nameof(Root), 1);
  public static readonly CoverageNodeKind SolutionRoot = new(2, nameof(SolutionRoot), 2);
  public static readonly CoverageNodeKind SolutionFolder = new(3, nameof(SolutionFolder), 3);
  public static readonly CoverageNodeKind Project = new(4, nameof(Project), 4);
  public static readonly CoverageNodeKind Assembly = new(5, nameof(Assembly), 5);
  public static readonly CoverageNodeKind Namespace = new(6, nameof(Namespace), 6);
  public static readonly CoverageNodeKind Class = new(7, nameof(Class), 7);
  public static readonly CoverageNodeKind Record = new(8, nameof(Record), 8);
  public static readonly CoverageNodeKind Interface = new(9, nameof(Interface), 9);
  public static readonly CoverageNodeKind Method = new(10, nameof(Method), 10);
  public static readonly CoverageNodeKind LocalFunction = new(11, nameof(LocalFunction), 11);
  public static readonly CoverageNodeKind Property = new(12, nameof(Property), 12);
  public static readonly CoverageNodeKind AutoProperty = new(13, nameof(AutoProperty), 13);
  public static readonly CoverageNodeKind PropertyGetter = new(14, nameof(PropertyGetter), 14);
  public static readonly CoverageNodeKind PropertySetter = new(15, nameof(PropertySetter), 15);
  public static readonly CoverageNodeKind PropertyInitOnlySetter = new(16, nameof(PropertyInitOnlySetter), 16);
  public static readonly CoverageNodeKind Event = new(17, nameof(Event), 17);
  public static readonly CoverageNodeKind EventAdder = new(18, nameof(EventAdder), 18);
  public static readonly CoverageNodeKind EventRemover = new(19, nameof(EventRemover), 19);
  public static readonly CoverageNodeKind EventRaiser = new(20, nameof(EventRaiser), 20);
  public static readonly CoverageNodeKind Indexer = new(21, nameof(Indexer), 21);
  public static readonly CoverageNodeKind Constructor = new(22, nameof(Constructor), 22);
  public static readonly CoverageNodeKind AnonymousMethod = new(23, nameof(AnonymousMethod), 23);
  public static readonly CoverageNodeKind OwnCoverage = new(24, nameof(OwnCoverage), 24);
  public static readonly CoverageNodeKind ExtensionMethod = new(25, nameof(ExtensionMethod), 25);
  public static readonly CoverageNodeKind InternalCompiledMethod = new(26, nameof(InternalCompiledMethod), 26);
  public static readonly CoverageNodeKind UnresolvedStateMachineMethod = new(27, nameof(UnresolvedStateMachineMethod), 27);
}
