/*
 * Checks how array values are laid out as tables. An array whose element type is a class gets one
 * column per public member, and an array of a primitive type gets a single column with an empty
 * name. Element types are read from this test assembly's own metadata. The array role, stack
 * frame, session and app-domain manager are fakes that answer only the getters the presenter
 * reads, and null for everything else.
 */
using System;
using System.Linq;
using System.Threading;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Values.Render.TablePresenters;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Client;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using static Mono.Debugging.Tests.ILCodeInterpreterTests;

namespace Mono.Debugging.Tests
{
  public class TablePresenterTests
  {
    /// <summary>
    /// Id is a public field and Name a public property, so both become columns. The private
    /// mySecret is left out because the options ask for public members.
    /// </summary>
    public class Row
    {
      public int Id;
      public string Name { get; set; }
      private int mySecret;
    }

    /// <summary>
    /// Loads the assembly file on disk that defines the type. It then finds the type by its
    /// metadata token and turns it into the lightweight class type the presenters work with.
    /// </summary>
    private static IMetadataTypeLite TypeLite(Type type) =>
      new MetadataLoader(Array.Empty<VirtualFileSystemPath>())
        .TryLoadFrom(FileSystemPath.Parse(type.Assembly.Location).ToVirtualFileSystemPath())
        .GetTypeInfoFromToken((uint) type.MetadataToken).ToClassType().ToLite();

    [Fact]
    public void ArrayOfObjectsShowsOneColumnPerPublicMemberAndArrayOfSimpleValuesOneUnnamedColumn()
    {
      var session = Answers.Create<IDebuggerSession>(name => name == "get_AppDomainsManager" ? Answers.Create<IAppDomainsManager>(_ => null) : null);
      // The frame's physical adapter reports app domain 1, and the session's app-domain manager
      // answers every call with null.
      var adapter = Answers.Create<IFramePhysicalAdapter>(name => name == "get_AppDomainId" ? 1UL : null);
      var frame = Answers.Create<IStackFrameInternal>(name => name switch { "get_DebuggerSession" => session, "get_PhysicalAdapter" => (object) adapter, _ => null });
      // Each array fake is one-dimensional and reports only its element type.
      IArrayValueRole<object> Array(IMetadataTypeLite elementType) =>
        Answers.Create<IArrayValueRole<object>>(name => name switch { "get_ElementType" => elementType, "get_Rank" => (object) 1, _ => null });
      var presenter = new ArrayTablePresenter<object>();
      var options = new PresentationOptions { PublicMembers = true };
      var rows = Array(TypeLite(typeof(Row)));

      Assert.True(presenter.IsApplicable(rows, options));
      // Column names are asked through a table presentation over the rows array, the way a frame
      // would show it.
      var columns = new TablePresentation<object>(presenter, rows, frame).GetColumnNames(options, CancellationToken.None);
      Assert.Equal(new[] { "Id", "Name" }, columns.Select(column => column.Name));

      var numbers = Array(TypeLite(typeof(int)));
      // For int elements the presenter yields exactly one column, with an empty name; no
      // presentation object is needed for this call.
      Assert.Equal("", Assert.Single(presenter.ColumnNames(numbers, null, options, frame, CancellationToken.None)).Name);
    }
  }
}
