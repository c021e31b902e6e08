/*
 * Icon declarations. The nested Highlighting class is a compiled icon, and its static Id
 * identifies the icon by that class's type.
 */
namespace DPA.Core.resources.DpaCore.ThemedIcons
{
    public sealed partial class DpaCoreThemedIcons
    {
        public sealed partial class Highlighting : JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsClass
        {
            public Highlighting()
            {
            }

            public static JetBrains.UI.Icons.IconId Id = new JetBrains.Application.Icons.CompiledIconsCs.CompiledIconCsId(typeof(DpaCoreThemedIcons.Highlighting));
        }
    }
}
