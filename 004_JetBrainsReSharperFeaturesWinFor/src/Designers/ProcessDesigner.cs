/*
 * Designer for Process components. Its property filter first runs the base filter. It then
 * replaces SynchronizingObject with a shadow property served by this designer. Last, it merges a
 * fixed attribute table that hides runtime-only process state, such as ids, handles, memory
 * counters, times and streams, from the grid and from serialization. The same table makes
 * EnableRaisingEvents and StartInfo browsable. Reading the shadow property can assign the design
 * root as the process's synchronizing object.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Converters;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Designers.Attributes;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Editors;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Designers
{
    internal class ProcessDesigner : ComponentDesigner
    {
        /// <summary>
        /// Built once in the static constructor and shared by every instance. It lists both the
        /// 64-bit and the older 32-bit memory counters, because they are separate properties.
        /// </summary>
        private static readonly DesignerAttributesStorage ourDesignerAttributes;

        static ProcessDesigner()
        {
            // EnableRaisingEvents gets DefaultValue(false), so false counts as unchanged.
            // StartInfo is serialized by Content, so its settings are written as assignments on
            // the existing object.
            ourDesignerAttributes = new DesignerAttributesStorage
            {
                {nameof(Process.BasePriority), DesignerAttributesStorage.Hidden},
                {nameof(Process.ExitCode), DesignerAttributesStorage.Hidden},
                {nameof(Process.ExitTime), DesignerAttributesStorage.Hidden},
                {nameof(Process.HandleCount), DesignerAttributesStorage.Hidden},
                {nameof(Process.Handle), DesignerAttributesStorage.Hidden},
                {nameof(Process.HasExited), DesignerAttributesStorage.Hidden},
                {nameof(Process.Id), DesignerAttributesStorage.Hidden},
                {nameof(Process.MachineName), DesignerAttributesStorage.Hidden},
                {nameof(Process.MainModule), DesignerAttributesStorage.Hidden},
                {nameof(Process.Modules), DesignerAttributesStorage.Hidden},
                {nameof(Process.MainWindowHandle), DesignerAttributesStorage.Hidden},
                {nameof(Process.MainWindowTitle), DesignerAttributesStorage.Hidden},
                {nameof(Process.MaxWorkingSet), DesignerAttributesStorage.Hidden},
                {nameof(Process.MinWorkingSet), DesignerAttributesStorage.Hidden},
                {nameof(Process.NonpagedSystemMemorySize64), DesignerAttributesStorage.Hidden},
                {nameof(Process.PagedMemorySize64), DesignerAttributesStorage.Hidden},
                {nameof(Process.PagedSystemMemorySize64), DesignerAttributesStorage.Hidden},
                {nameof(Process.PeakPagedMemorySize64), DesignerAttributesStorage.Hidden},
                {nameof(Process.PeakWorkingSet64), DesignerAttributesStorage.Hidden},
                {nameof(Process.PeakVirtualMemorySize64), DesignerAttributesStorage.Hidden},
                {nameof(Process.PriorityBoostEnabled), DesignerAttributesStorage.Hidden},
                {nameof(Process.PriorityClass), DesignerAttributesStorage.Hidden},
                {nameof(Process.PrivateMemorySize64), DesignerAttributesStorage.Hidden},
                {nameof(Process.PrivilegedProcessorTime), DesignerAttributesStorage.Hidden},
                {nameof(Process.ProcessName), DesignerAttributesStorage.Hidden},
                {nameof(Process.ProcessorAffinity), DesignerAttributesStorage.Hidden},
                {nameof(Process.Responding), DesignerAttributesStorage.Hidden},
                {nameof(Process.SafeHandle), DesignerAttributesStorage.Hidden},
                {nameof(Process.SessionId), DesignerAttributesStorage.Hidden},
                {nameof(Process.StandardError), DesignerAttributesStorage.Hidden},
                {nameof(Process.StandardInput), DesignerAttributesStorage.Hidden},
                {nameof(Process.StandardOutput), DesignerAttributesStorage.Hidden},
                {nameof(Process.StartTime), DesignerAttributesStorage.Hidden},
                {nameof(Process.Threads), DesignerAttributesStorage.Hidden},
                {nameof(Process.TotalProcessorTime), DesignerAttributesStorage.Hidden},
                {nameof(Process.UserProcessorTime), DesignerAttributesStorage.Hidden},
                {nameof(Process.VirtualMemorySize64), DesignerAttributesStorage.Hidden},
                {nameof(Process.WorkingSet64), DesignerAttributesStorage.Hidden},
                {nameof(Process.NonpagedSystemMemorySize), DesignerAttributesStorage.Hidden},
                {nameof(Process.PagedMemorySize), DesignerAttributesStorage.Hidden},
                {nameof(Process.WorkingSet), DesignerAttributesStorage.Hidden},
                {nameof(Process.PagedSystemMemorySize), DesignerAttributesStorage.Hidden},
                {nameof(Process.PeakPagedMemorySize), DesignerAttributesStorage.Hidden},
                {nameof(Process.PeakWorkingSet), DesignerAttributesStorage.Hidden},
                {nameof(Process.PeakVirtualMemorySize), DesignerAttributesStorage.Hidden},
                {nameof(Process.PrivateMemorySize), DesignerAttributesStorage.Hidden},
                {nameof(Process.VirtualMemorySize), DesignerAttributesStorage.Hidden},

                {nameof(Process.EnableRaisingEvents),
                    new Attribute[] {System.ComponentModel.BrowsableAttribute.Yes, DesignerAttributesStorage.DefaultValue(false)}},
                {nameof(Process.StartInfo), new Attribute[]
                {
                    System.ComponentModel.BrowsableAttribute.Yes,
                    new System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)
                }}
            };
        }
        
        /// <summary>
        /// The base filter runs first so the entries exist. The shadow's name is not in the table,
        /// so the two later steps touch different entries.
        /// </summary>
        protected override void PreFilterProperties(IDictionary properties)
        {
            base.PreFilterProperties(properties);
            // nameof refers to this designer's private property, whose name equals
            // Process.SynchronizingObject, so the key matches the component's property.
            JetRuntimeAttributeHelper.CreateShadowProperties<ProcessDesigner>(properties, nameof(SynchronizingObject));
            // Descriptors are recreated with Process as the component type. Names missing from the
            // dictionary are skipped.
            JetRuntimeAttributeHelper.AddAttributes<Process>(properties, ourDesignerAttributes);
        }

        /// <summary>
        /// If the process has no synchronizing object, the getter assigns the design host's root
        /// component when that root implements ISynchronizeInvoke, as every Control does. It
        /// returns null when there is no host or the root does not implement it.
        /// </summary>
        private ISynchronizeInvoke SynchronizingObject
        {
            get
            {
                var process = (Process)Component;
                if (process.SynchronizingObject == null)
                {
                    var host = GetService(typeof(IDesignerHost)) as IDesignerHost;
                    var synchronizeInvoke = host?.RootComponent as ISynchronizeInvoke;
                    if (synchronizeInvoke != null)
                        process.SynchronizingObject = synchronizeInvoke;
                }

                return process.SynchronizingObject;
            }
            // The setter writes straight through. A null clears the value, but the next read may
            // fill it from the root again.
            set => ((Process)Component).SynchronizingObject = value;
        }
    }
}
