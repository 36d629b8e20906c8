// Stand-in for the DevExpress editors' parts (DevExpress.XtraEditors.Controls): the buttons of an
// editor and the text editing styles.
using System.Collections.ObjectModel;

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Combo }

    /// <summary>Standard: the text may be typed; DisableTextEditor: only picked from the list.</summary>
    public enum TextEditStyles { Standard, DisableTextEditor }

    /// <summary>A button of an editor; the combo box draws its own drop-down button.</summary>
    public class EditorButton
    {
        public EditorButton(ButtonPredefines kind) { }
    }

    public class EditorButtonCollection : Collection<EditorButton>
    {
        public void AddRange(EditorButton[] buttons)
        {
            foreach (EditorButton button in buttons) Add(button);
        }
    }

    /// <summary>The items of a combo box's list; a change keeps the box's value, which it shows again.</summary>
    public class ComboBoxItemCollection
    {
        private readonly ComboBoxEdit owner;

        internal ComboBoxItemCollection(ComboBoxEdit owner) { this.owner = owner; }

        public bool Contains(object item) => owner.Items.Contains(item);
        public void Clear() => owner.ChangeItems(() => owner.Items.Clear());
        public void Insert(int index, object item) => owner.ChangeItems(() => owner.Items.Insert(index, item));
        public void Add(object item) => owner.ChangeItems(() => owner.Items.Add(item));
        public void Remove(object item) => owner.ChangeItems(() => owner.Items.Remove(item));
    }
}
