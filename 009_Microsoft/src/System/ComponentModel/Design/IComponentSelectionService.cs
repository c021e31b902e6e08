/*
 * Declares how to read and change the component selection: query the primary item and count, test
 * or list members, select one or many, clear, and subscribe to change events.
 */
using System.Collections.Generic;

namespace System.ComponentModel.Design
{
    public interface IComponentSelectionService
    {
        public IComponent PrimarySelection { get; }

        public int SelectionCount { get; }

        public event EventHandler? SelectionChanged;
        public event EventHandler? SelectionChanging;

        public bool GetComponentSelected(IComponent component);
        public IList<IComponent> GetSelectedComponents();
        /// <summary>
        /// The Normal default applies only to calls made through this interface type.
        /// </summary>
        public bool SetSelectedComponent(IComponent component, SelectionTypes selectionType = SelectionTypes.Normal);
        public bool SetSelectedComponents(IEnumerable<IComponent> components, SelectionTypes selectionType = SelectionTypes.Normal);
        public void ClearSelection();
    }
}
