/*
 * Defines an immutable value that describes a project: whether it is pure GDScript, the base path
 * of its main project, and an optional target framework id. Equality and hashing compare all three
 * fields. Read and Write serialize the fields in a fixed order, and the framework id goes through
 * a nullable wrapper so that null survives the round trip. Unlike the bindable types, it carries
 * no RdId and travels as plain data inside a property.
 */
#pragma warning disable 162
using System;
using JetBrains.Annotations;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Tasks;
using JetBrains.Rd.Util;
using JetBrains.Serialization;
using JetBrains.Collections.Viewable;
using JetBrains.Core;

namespace JetBrains.Rider.Model.Godot.FrontendBackend
{
  /// <summary>
  /// Private setters fix every field after construction, which keeps GetHashCode stable for the
  /// lifetime of an instance.
  /// </summary>
  public sealed class GodotDescriptor : IPrintable, IEquatable<GodotDescriptor>
  {
    public bool IsPureGdScriptProject { get; private set; }
    [NotNull] public string MainProjectBasePath { get; private set; }
    [CanBeNull] public RdTargetFrameworkId Tfm { get; private set; }
    
    /// <summary>
    /// A null path throws, but an empty path is accepted. The framework id may be null.
    /// </summary>
    public GodotDescriptor (bool isPureGdScriptProject, [NotNull] string mainProjectBasePath, [CanBeNull] RdTargetFrameworkId tfm)
    {
      if (mainProjectBasePath == null) throw new System.ArgumentNullException("mainProjectBasePath");
      IsPureGdScriptProject = isPureGdScriptProject;
      MainProjectBasePath = mainProjectBasePath;
      Tfm = tfm;
    }
    
    public void Deconstruct(out bool isPureGdScriptProject, [NotNull] out string mainProjectBasePath, [CanBeNull] out RdTargetFrameworkId tfm)
    {
      isPureGdScriptProject = IsPureGdScriptProject;
      mainProjectBasePath = MainProjectBasePath;
      tfm = Tfm;
    }
    
    public override bool Equals(object obj)
    {
      if (obj == null) return false;
      if (ReferenceEquals(this, obj)) return true;
      // The exact runtime type check makes Equals(object) return false for any object that is not
      // a GodotDescriptor.
      if (this.GetType() != obj.GetType()) return false;
      return Equals((GodotDescriptor) obj);
    }
    
    public bool Equals(GodotDescriptor other)
    {
      if (other == null) return false;
      if (ReferenceEquals(this, other)) return true;
      // Strings compare by ordinal value through ==, and static object.Equals treats two null
      // framework ids as equal.
      return IsPureGdScriptProject == other.IsPureGdScriptProject && MainProjectBasePath == other.MainProjectBasePath && Equals(Tfm, other.Tfm);
    }
    
    /// <summary>
    /// Folds the three fields with multiplier 31 and lets overflow wrap. Example: with false (hash
    /// 0), a path hash h and a null id, the result is ((0*31+0)*31+h)*31+0 = h*31, modulo 2^32.
    /// </summary>
    public override int GetHashCode()
    {
      unchecked
      {
        var hash = 0;
        hash = hash * 31 + IsPureGdScriptProject.GetHashCode();
        hash = hash * 31 + MainProjectBasePath.GetHashCode();
        hash = hash * 31 + (Tfm != null ? Tfm.GetHashCode() : 0);
        return hash;
      }
    }
    #region Serializer
    
    /// <summary>
    /// Reads the flag, then the path, then the nullable id, matching Write's order. A mismatch
    /// would misread every later field.
    /// </summary>
    public static JetBrains.Rd.CtxReadDelegate<GodotDescriptor> Read = (ctx, reader) =>
    {
      var isPureGdScriptProject = reader.ReadBool();
      var mainProjectBasePath = reader.ReadString();
      var tfm = ReadRdTargetFrameworkIdNullable(ctx, reader);
      return new GodotDescriptor(isPureGdScriptProject, mainProjectBasePath, tfm);
    };
    
    public static JetBrains.Rd.CtxWriteDelegate<GodotDescriptor> Write = (ctx, writer, value) =>
    {
      writer.Write(value.IsPureGdScriptProject);
      writer.Write(value.MainProjectBasePath);
      WriteRdTargetFrameworkIdNullable(ctx, writer, value.Tfm);
    };
    
    /// <summary>
    /// NullableClass wraps the framework id's own serializer so that a null id can be written and
    /// read back as null.
    /// </summary>
    public static JetBrains.Rd.CtxReadDelegate<RdTargetFrameworkId> ReadRdTargetFrameworkIdNullable = SerializersEx.NullableClass(RdTargetFrameworkId.Read);
    
    public static JetBrains.Rd.CtxWriteDelegate<RdTargetFrameworkId> WriteRdTargetFrameworkIdNullable = SerializersEx.NullableClass(RdTargetFrameworkId.Write);
    #endregion
    
    #region Additional methods
    /// <summary>
    /// Tfm is printed through PrintEx even when it is null.
    /// </summary>
    public void Print(PrettyPrinter printer)
    {
      printer.Println("GodotDescriptor (");
      using(printer.IndentCookie())
      {
        printer.Print("isPureGdScriptProject = "); IsPureGdScriptProject.PrintEx(printer); printer.Println();
        printer.Print("mainProjectBasePath = "); MainProjectBasePath.PrintEx(printer); printer.Println();
        printer.Print("tfm = "); Tfm.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    public override string ToString()
    {
      var printer = new SingleLinePrettyPrinter();
      Print(printer);
      return printer.ToString();
    }
    #endregion
  }
}
