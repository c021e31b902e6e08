/*
 * Adds design-time metadata to several framework component types so the WinForms designer shows
 * them with suitable defaults, designers, toolbox bitmaps and hidden properties. Initialize first
 * attaches type-level attributes through TypeDescriptor. It then installs description providers
 * that rewrite per-property attributes for Process, ProcessStartInfo and Control, and a provider
 * with an empty table for Component. Each provider wraps whichever provider is registered for its
 * type at the moment of the call, so the order of these calls decides how the layers stack.
 * Calling Initialize again stacks another set of attributes and providers on the same types.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Converters;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Editors;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Designers.Attributes
{
  internal static class FixNetCoreTypeAttributes
  {
    /// <summary>
    /// Descriptors obtained before this runs are built without these attributes and providers.
    /// </summary>
    public static void Initialize()
    {
      // Type-level attributes such as DefaultEvent and Designer are appended to the type's
      // metadata and work apart from the property overrides installed below.
      foreach (var (type, attributes) in GetMissingTypesAttributes())
        JetRuntimeAttributeHelper.AddAttributes(type, attributes);

      // Process and ProcessStartInfo get providers whose descriptors merge the tables from the two
      // methods below into the properties with matching names.
      JetRuntimeAttributeHelper.OverrideTypeDescriptor<Process>(GetProcessAttributes());
      JetRuntimeAttributeHelper.OverrideTypeDescriptor<ProcessStartInfo>(GetProcessStartInfoAttributes());

      {
        // DefaultValue(true) on Enabled and Visible gives the designer a value to compare these
        // properties against when deciding whether they differ from their default.
        var localAttributes = new DesignerAttributesStorage()
        {
          {nameof(Control.Enabled), new Attribute[] {DesignerAttributesStorage.DefaultValue(true)}},
          {nameof(Control.Visible), new Attribute[] {DesignerAttributesStorage.DefaultValue(true)}},
        };
        
        JetRuntimeAttributeHelper.OverrideTypeDescriptor<Control>(localAttributes);        
        // Component gets the empty table, so its properties pass through unchanged. Its extended
        // descriptor still hides the Name property added by the designer's name extender.
        JetRuntimeAttributeHelper.OverrideTypeDescriptor<System.ComponentModel.Component>();
      }
    }
    
    /// <summary>
    /// Type-level attributes keyed by type. Designer types are given as strings and resolved by
    /// name at design time, so the compiler does not catch a misspelled name. Each toolbox bitmap
    /// is a resource name looked up relative to the designer type given as the type argument.
    /// </summary>
    private static Dictionary<Type, Attribute[]> GetMissingTypesAttributes()
    {
      // The ExpandableObjectConverter on ProcessStartInfo lets the property grid expand a
      // StartInfo value into its own sub-properties.
      return new Dictionary<Type, Attribute[]>
      {
        {
          typeof(PrintDocument),
          new Attribute[]
          {
            DesignerAttributesStorage.DefaultEvent("PrintPage"),
            DesignerAttributesStorage.DefaultProperty("DocumentName")
          }
        },
        {
          typeof(System.ComponentModel.BackgroundWorker),
          new Attribute[]
          {
            DesignerAttributesStorage.Designer("System.Windows.Forms.Design.BackgroundWorkerDesigner"),
            DesignerAttributesStorage.ToolboxBitmap<BackgroundWorkerDesigner>("BackgroundWorker.bmp"),
            DesignerAttributesStorage.DefaultEvent("DoWork")
          }
        },
        {
          typeof(FileSystemWatcher),
          new Attribute[]
          {
            DesignerAttributesStorage.Designer("System.Windows.Forms.Design.FileSystemWatcherDesigner"),
            DesignerAttributesStorage.ToolboxBitmap<FileSystemWatcherDesigner>("FileSystemWatcher.bmp"),
            DesignerAttributesStorage.DefaultEvent(nameof(FileSystemWatcher.Changed))
          }
        },
        {
          typeof(Process),
          new Attribute[]
          {
            DesignerAttributesStorage.ToolboxBitmap<ProcessDesigner>("Processes.bmp"),
            DesignerAttributesStorage.DefaultEvent(nameof(Process.Exited))
          }
        },
        {
          typeof(ProcessStartInfo),
          new Attribute[]
          {
            DesignerAttributesStorage.TypeConverter<System.ComponentModel.ExpandableObjectConverter>()
          }
        }
      };
    }

    /// <summary>
    /// StartInfo is serialized by Content, so generated code assigns its sub-properties on the
    /// existing object. StartInfo and EnableRaisingEvents are non-browsable at this layer.
    /// ProcessDesigner's property filter adds Browsable(true) for both names again.
    /// </summary>
    private static DesignerAttributesStorage GetProcessAttributes()
    {
      return new DesignerAttributesStorage
      {
        {
          nameof(Process.StartInfo),
          new Attribute[]
          {
            new System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content),
            new System.ComponentModel.BrowsableAttribute(false)
          }
        },
        {
          nameof(Process.EnableRaisingEvents),
          new Attribute[] {new System.ComponentModel.BrowsableAttribute(false)}
        }
      };
    }


    /// <summary>
    /// Hidden entries drop out of both the grid and the generated code. Every other entry carries
    /// NotifyParentProperty(false), so edits to it do not notify the parent property. Several also
    /// carry a DefaultValue the designer treats as unchanged, such as true for UseShellExecute and
    /// false for the redirect flags.
    /// </summary>
    private static DesignerAttributesStorage GetProcessStartInfoAttributes()
    {
      // ArgumentList and StandardInputEncoding are matched by string rather than nameof. An entry
      // whose name matches no property is never looked up and has no effect. FileName and
      // WorkingDirectory get custom editors, and Arguments, FileName, Verb and WorkingDirectory
      // get custom converters. Arguments and WorkingDirectory are also marked settings-bindable.
      return new DesignerAttributesStorage
      {
        {"ArgumentList", DesignerAttributesStorage.Hidden},

        {
          nameof(ProcessStartInfo.Arguments),
          new Attribute[]
          {
            DesignerAttributesStorage.DefaultValue(""), 
            System.ComponentModel.SettingsBindableAttribute.Yes,
            DesignerAttributesStorage.TypeConverter<StringValueConverter>(),
            DesignerAttributesStorage.NotifyParentProperty(false)
          }
        },

        {
          nameof(ProcessStartInfo.CreateNoWindow),
          new Attribute[]
          {
            DesignerAttributesStorage.NotifyParentProperty(false),
            DesignerAttributesStorage.DefaultValue(false)
          }
        },

        {
          nameof(ProcessStartInfo.Domain),
          new Attribute[]
          {
            DesignerAttributesStorage.NotifyParentProperty(false)
          }
        },

        {
          nameof(ProcessStartInfo.FileName),
          new Attribute[]
          {
            DesignerAttributesStorage.Editor<StartFileNameEditor>(),
            DesignerAttributesStorage.TypeConverter<StringValueConverter>(),
            DesignerAttributesStorage.NotifyParentProperty(false),
            DesignerAttributesStorage.DefaultValue("")
          }
        },

        {nameof(ProcessStartInfo.EnvironmentVariables), DesignerAttributesStorage.Hidden},

        {
          nameof(ProcessStartInfo.ErrorDialog),
          new Attribute[]
          {
            DesignerAttributesStorage.NotifyParentProperty(false),
            DesignerAttributesStorage.DefaultValue(false)
          }
        },

        {nameof(ProcessStartInfo.Environment), DesignerAttributesStorage.Hidden},
        {nameof(ProcessStartInfo.ErrorDialogParentHandle), DesignerAttributesStorage.Hidden},

        {
          nameof(ProcessStartInfo.LoadUserProfile),
          new Attribute[] {DesignerAttributesStorage.NotifyParentProperty(false)}
        },

        {nameof(ProcessStartInfo.PasswordInClearText), DesignerAttributesStorage.Hidden},
        {nameof(ProcessStartInfo.Password), DesignerAttributesStorage.Hidden},

        {
          nameof(ProcessStartInfo.RedirectStandardError),
          new Attribute[]
          {
            DesignerAttributesStorage.NotifyParentProperty(false),
            DesignerAttributesStorage.DefaultValue(false)
          }
        },

        {
          nameof(ProcessStartInfo.RedirectStandardInput),
          new Attribute[]
          {
            DesignerAttributesStorage.NotifyParentProperty(false),
            DesignerAttributesStorage.DefaultValue(false)
          }
        },

        {
          nameof(ProcessStartInfo.RedirectStandardOutput),
          new Attribute[]
          {
            DesignerAttributesStorage.NotifyParentProperty(false),
            DesignerAttributesStorage.DefaultValue(false)
          }
        },

        {"StandardInputEncoding", DesignerAttributesStorage.Hidden},
        {nameof(ProcessStartInfo.StandardErrorEncoding), DesignerAttributesStorage.Hidden},
        {nameof(ProcessStartInfo.StandardOutputEncoding), DesignerAttributesStorage.Hidden},

        {
          nameof(ProcessStartInfo.UseShellExecute),
          new Attribute[]
          {
            DesignerAttributesStorage.NotifyParentProperty(false),
            DesignerAttributesStorage.DefaultValue(true)
          }
        },

        {
          nameof(ProcessStartInfo.UserName),
          new Attribute[] {DesignerAttributesStorage.NotifyParentProperty(false)}
        },

        {
          nameof(ProcessStartInfo.Verb),
          new Attribute[]
          {
            DesignerAttributesStorage.TypeConverter<VerbConverter>(),
            DesignerAttributesStorage.NotifyParentProperty(false),
            DesignerAttributesStorage.DefaultValue("")
          }
        },

        {
          nameof(ProcessStartInfo.WorkingDirectory),
          new Attribute[]
          {
            DesignerAttributesStorage.Editor<WorkingDirectoryEditor>(),
            DesignerAttributesStorage.TypeConverter<StringValueConverter>(), System.ComponentModel.SettingsBindableAttribute.Yes,
            DesignerAttributesStorage.NotifyParentProperty(false),
            DesignerAttributesStorage.DefaultValue("")
          }
        },
        {nameof(ProcessStartInfo.Verbs), DesignerAttributesStorage.Hidden},
        {nameof(ProcessStartInfo.WindowStyle), new Attribute[] {DesignerAttributesStorage.NotifyParentProperty(false)}}
      };
    }
  }
}
