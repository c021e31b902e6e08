/*
 * Loads this process's own assemblies through the metadata loader and checks what the lite view,
 * the metadata tools and the type resolver report against what reflection says. Types are located
 * by their reflection metadata token, so the metadata read from disk and the runtime type name the
 * same definition. The last tests parse an assembly-qualified generic name and check that name
 * selectors hash as equal keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Debugger.Common.ManagedSymbols;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Evaluation.TypeResolution;
using Mono.Debugging.Tools;
using System.Reflection;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;
using Mono.Debugging.Tools.Impl;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.MetadataLite.API.Selectors;

namespace Mono.Debugging.Tests
{
  public class MetadataLiteTests
  {
    [Fact]
    public void TypeReadFromAnAssemblyShowsItsShapeInTheLiteView()
    {
      var type = typeof(JetMetadataAssemblyLite);
      var assembly = new MetadataLoader(Array.Empty<VirtualFileSystemPath>())
        .TryLoadFrom(FileSystemPath.Parse(type.Assembly.Location).ToVirtualFileSystemPath());
      var lite = assembly.GetTypeInfoFromToken((uint) type.MetadataToken).ToClassType().ToLite();

      Assert.Equal(type.FullName, lite.FullName);
      Assert.Equal("System.Object", lite.BaseType.FullName);
      Assert.Contains(typeof(IMetadataAssemblyLite).FullName, lite.ImplementedInterfaces.Select(i => i.FullName));
      Assert.True(lite.IsClass && lite.IsPublic && !lite.IsInterface && !lite.IsGenericType);
      Assert.Equal("Mono.Debugging", lite.Assembly.Name);
    }

    [Fact]
    public void MetadataToolsFindMethodsByNameAndFlagsInARealAssembly()
    {
      var type = typeof(DebuggerDisplayUtil);
      var assembly = new MetadataLoader(Array.Empty<VirtualFileSystemPath>())
        .TryLoadFrom(FileSystemPath.Parse(type.Assembly.Location).ToVirtualFileSystemPath());
      var classType = assembly.GetTypeInfoFromToken((uint) type.MetadataToken).ToClassType();
      var tools = new MetadataTools();

      // The lower-case name matches only when the third argument is false; the default call finds
      // nothing with it, and the correctly cased name finds nothing among instance members.
      var method = Assert.Single(tools.GetMethods(classType, "evaluateDisplayString", false, BindingFlags.Static | BindingFlags.Public));
      Assert.Empty(tools.GetMethods(classType, "evaluateDisplayString"));
      Assert.Empty(tools.GetMethods(classType, "EvaluateDisplayString", flags: BindingFlags.Instance));
      Assert.Equal("System.Collections.Generic.IReadOnlyList`1", tools.GetReturnType(method).FullName);
      Assert.True(tools.TypeIsAvailable(typeof(MetadataTools).FullName, method));
      Assert.False(tools.TypeIsAvailable("No.Such.Type", method));
    }

    /// <summary>The engines' resolver, with the metadata tools only.</summary>
    private class MetadataResolver(IRuntimeMetadataTools<IMetadataMethod> runtimeTools)
      : EvaluatorTypeResolver(new MetadataTools(), runtimeTools, null, null)
    {
      /// <summary>
      /// Never defers to an external resolver, so every name below is resolved from metadata and
      /// the runtime tools' answers alone.
      /// </summary>
      protected override bool NeedUseExternalResolver(IStackFrame stackFrame) => false;
    }

    [Fact]
    public void ATypeNameResolvesAsItIsOrInANamespaceTheFrameImportsOrItsCoreLibraryHas()
    {
      var type = typeof(DebuggerDisplayUtil);
      var assembly = new MetadataLoader(Array.Empty<VirtualFileSystemPath>())
        .TryLoadFrom(FileSystemPath.Parse(type.Assembly.Location).ToVirtualFileSystemPath());
      var method = new MetadataTools().GetMethods(assembly.GetTypeInfoFromToken((uint) type.MetadataToken).ToClassType())[0];
      // The runtime tools give that method as the current one and one import of
      // Mono.Debugging.Tools.Impl. Any other member gets a set holding Mono.Debugging.Tools.
      var resolver = new MetadataResolver(ILCodeInterpreterTests.Answers.Create<IRuntimeMetadataTools<IMetadataMethod>>(name => name switch
      {
        nameof(IRuntimeMetadataTools<IMetadataMethod>.GetCurrentMetadataMethod) => method,
        nameof(IRuntimeMetadataTools.GetAvailableImports) => new HashSet<IManagedImport> { new ManagedImport(null, "Mono.Debugging.Tools.Impl", null, default) },
        _ => new HashSet<string> { "Mono.Debugging.Tools" }
      }));

      // A full name resolves unchanged, while a short name and a name with its arity resolve
      // through the supplied namespaces. An unknown name gives null.
      Assert.Equal(typeof(MetadataTools).FullName, resolver.ResolveTypeName(null, typeof(MetadataTools).FullName));
      Assert.Equal(typeof(MetadataTools).FullName, resolver.ResolveTypeName(null, "MetadataTools"));
      Assert.Equal(typeof(IMetadataTools<,>).FullName, resolver.ResolveTypeName(null, "IMetadataTools`2"));
      Assert.Null(resolver.ResolveTypeName(null, "NoSuchType"));
    }

    [Fact]
    public void AssemblyQualifiedGenericNameParsesWithItsArgumentsAndAssemblies()
    {
      // The first generic argument names its assembly and the second does not; the outer name
      // carries mscorlib with a version.
      var parsed = (IMetadataClassType) "System.Collections.Generic.Dictionary`2[[System.String, mscorlib],[Ns.Outer+Inner]], mscorlib, Version=4.0.0.0".ParseTypeName();
      var lite = parsed.ToLite();

      Assert.Equal("mscorlib", parsed.Type.DeclaringAssemblyName.Name);
      Assert.Equal(new[] { "System.String", "Ns.Outer+Inner" }, lite.GenericArguments.Select(a => a.FullName));
      Assert.Equal("mscorlib", ((IMetadataClassType) parsed.Arguments[0]).Type.DeclaringAssemblyName.Name);
      // Ns.Outer+Inner has no assembly part, so its assembly name stays null rather than taking
      // mscorlib from the outer name.
      Assert.Null(((IMetadataClassType) parsed.Arguments[1]).Type.DeclaringAssemblyName);
      Assert.True(lite.IsConstructedGenericType);
      // The short name drops both the namespace and the arity suffix.
      Assert.Equal("Dictionary", lite.ShortName);
      // An unclosed argument bracket is rejected.
      Assert.Throws<FormatException>(() => "List`1[[A]".ParseTypeName());
    }

    [Fact]
    public void ByNameSelectorsWithOneNameAreOneKeyForTheDefaultComparer()
    {
      // Separately built ByName selectors for one name must hash and compare equal, so the second
      // Add reports a duplicate.
      var selectors = new HashSet<MethodSelector> { MethodSelectors.ByName("Load") };

      Assert.Contains(MethodSelectors.ByName("Load"), selectors);
      Assert.False(selectors.Add(MethodSelectors.ByName("Load")));
    }
  }
}
