// Stand-in for the DevExpress editors (DevExpress.XtraEditors): text, memo, combo box and check
// editors, a button and a split container, each built on the WinForms control that does the same
// work, with the DevExpress members the callers use (EditValue, Properties, ToolTip, ...).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    /// <summary>The tool tips of the editors, shown as WinForms shows them.</summary>
    internal static class Tips
    {
        private static readonly ToolTip tips = new ToolTip();

        internal static void Set(Control control, string text) => tips.SetToolTip(control, text);
    }

    /// <summary>A one-line text editor; its EditValue is its text.</summary>
    public class TextEdit : TextBox
    {
        private string toolTip;

        public TextEdit() { Properties = CreateProperties(); }

        protected virtual RepositoryItemTextEdit CreateProperties() => new RepositoryItemTextEdit(this);

        public RepositoryItemTextEdit Properties { get; }

        public object EditValue
        {
            get => Text;
            set => Text = Convert.ToString(value);
        }

        public event EventHandler EditValueChanged;

        public string ToolTip
        {
            get => toolTip;
            set => Tips.Set(this, toolTip = value);
        }

        /// <summary>Enter moves the focus to the next control.</summary>
        public bool EnterMoveNextControl { get; set; }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode != Keys.Enter || Multiline) return;
            if (Properties.ValidateOnEnterKey)
            {
                var validating = new CancelEventArgs();
                OnValidating(validating);
                if (!validating.Cancel) OnValidated(EventArgs.Empty);
            }
            if (EnterMoveNextControl && Parent != null) Parent.SelectNextControl(this, true, true, true, true);
        }
    }

    /// <summary>A text editor of several lines.</summary>
    public class MemoEdit : TextEdit
    {
        public MemoEdit()
        {
            Multiline = true;
            AcceptsReturn = true;
            ScrollBars = ScrollBars.Vertical;
        }

        protected override RepositoryItemTextEdit CreateProperties() => new RepositoryItemMemoEdit(this);

        public new RepositoryItemMemoEdit Properties => (RepositoryItemMemoEdit)base.Properties;

        public bool UseOptimizedRendering { get; set; }
    }

    /// <summary>
    /// A combo box whose value is its EditValue: SelectedItem is the EditValue, which may be a value
    /// that is not among the items, and SelectedIndex is that value's place among the items (-1 when
    /// it is not there). SelectedIndexChanged is raised when that place changes.
    /// </summary>
    public class ComboBoxEdit : ComboBox
    {
        private object editValue;
        private int raisedIndex = -1;
        private bool showing;
        private string toolTip;

        public ComboBoxEdit() { Properties = new RepositoryItemComboBox(this); }

        public RepositoryItemComboBox Properties { get; }

        public object EditValue
        {
            get => editValue;
            set
            {
                editValue = value;
                ShowValue();
                int index = SelectedIndex;
                if (index == raisedIndex) return;
                raisedIndex = index;
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public new event EventHandler SelectedIndexChanged;

        public new object SelectedItem
        {
            get => EditValue;
            set => EditValue = value;
        }

        public new int SelectedIndex
        {
            get => editValue == null ? -1 : Items.IndexOf(editValue);
            set => EditValue = value < 0 ? null : Items[value];
        }

        public string ToolTip
        {
            get => toolTip;
            set => Tips.Set(this, toolTip = value);
        }

        /// <summary>Changes the list; the items it moves are no pick of the user's, and the value stays.</summary>
        internal void ChangeItems(Action change)
        {
            showing = true;
            try
            {
                change();
            }
            finally
            {
                showing = false;
            }
            ShowValue();
        }

        private void ShowValue()
        {
            showing = true;
            base.SelectedIndex = SelectedIndex;
            if (base.SelectedIndex < 0 && DropDownStyle != ComboBoxStyle.DropDownList) Text = Convert.ToString(editValue);
            showing = false;
        }

        /// <summary>
        /// The user picked an item from the list: it becomes the value, its text selected in the
        /// editor as when the list closes (a read-only editor keeps its value).
        /// </summary>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (showing || base.SelectedIndex < 0) return;
            if (Properties.ReadOnly)
            {
                ShowValue();
                return;
            }
            SelectAll();
            EditValue = base.SelectedItem;
        }

        /// <summary>The user typed into the editor (a text that comes with a picked item is left to OnSelectedIndexChanged).</summary>
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (showing || DropDownStyle == ComboBoxStyle.DropDownList || Text == Convert.ToString(editValue)) return;
            if (base.SelectedIndex >= 0 && Text == GetItemText(base.SelectedItem)) return;
            if (Properties.ReadOnly) ShowValue();
            else EditValue = Text;
        }
    }

    /// <summary>A check box with its caption.</summary>
    public class CheckEdit : CheckBox
    {
        private string toolTip;

        public CheckEdit() { Properties = new RepositoryItemCheckEdit(this); }

        public RepositoryItemCheckEdit Properties { get; }

        public string ToolTip
        {
            get => toolTip;
            set => Tips.Set(this, toolTip = value);
        }
    }

    /// <summary>A push button; its DialogResult closes its dialog.</summary>
    public class SimpleButton : Button
    {
        private string toolTip;

        public string ToolTip
        {
            get => toolTip;
            set => Tips.Set(this, toolTip = value);
        }
    }

    /// <summary>One of the two panels of a SplitContainerControl.</summary>
    public class SplitGroupPanel : Panel
    {
        /// <summary>The least width (or height) the splitter leaves the panel.</summary>
        public int MinSize { get; set; }
    }

    /// <summary>
    /// Two panels side by side (Horizontal) or one above the other, SplitterPosition pixels given to
    /// the first; the splitter between them is dragged with the mouse.
    /// </summary>
    public class SplitContainerControl : Control, ISupportInitialize
    {
        private const int SplitterWidth = 5;
        private bool horizontal = true;
        private int splitterPosition = 100;
        private int dragOffset = -1;

        public SplitContainerControl()
        {
            Panel1 = new SplitGroupPanel();
            Panel2 = new SplitGroupPanel();
            Controls.Add(Panel1);
            Controls.Add(Panel2);
        }

        public SplitGroupPanel Panel1 { get; }
        public SplitGroupPanel Panel2 { get; }

        public bool Horizontal
        {
            get => horizontal;
            set { horizontal = value; Cursor = value ? Cursors.VSplit : Cursors.HSplit; PerformLayout(); }
        }

        public int SplitterPosition
        {
            get => splitterPosition;
            set { splitterPosition = value; PerformLayout(); }
        }

        void ISupportInitialize.BeginInit() { }

        /// <summary>
        /// The designer places the panels' controls before the container has its size: the panels
        /// are laid out now and each control is put back where it was placed, so that its anchors
        /// keep the places it was given.
        /// </summary>
        void ISupportInitialize.EndInit()
        {
            var placed = new List<KeyValuePair<Control, Rectangle>>();
            foreach (Control control in Panel1.Controls) placed.Add(new KeyValuePair<Control, Rectangle>(control, control.Bounds));
            foreach (Control control in Panel2.Controls) placed.Add(new KeyValuePair<Control, Rectangle>(control, control.Bounds));
            OnLayout(new LayoutEventArgs(this, null));
            foreach (var control in placed) control.Key.Bounds = control.Value;
        }

        private int Length => horizontal ? ClientSize.Width : ClientSize.Height;

        protected override void OnLayout(LayoutEventArgs levent)
        {
            int position = Math.Max(Panel1.MinSize, Math.Min(splitterPosition, Length - SplitterWidth - Panel2.MinSize));
            position = Math.Max(0, position);
            int rest = Math.Max(0, Length - position - SplitterWidth);
            if (horizontal)
            {
                Panel1.SetBounds(0, 0, position, ClientSize.Height);
                Panel2.SetBounds(position + SplitterWidth, 0, rest, ClientSize.Height);
            }
            else
            {
                Panel1.SetBounds(0, 0, ClientSize.Width, position);
                Panel2.SetBounds(0, position + SplitterWidth, ClientSize.Width, rest);
            }
            base.OnLayout(levent);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            dragOffset = (horizontal ? e.X : e.Y) - splitterPosition;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragOffset >= 0 && e.Button == MouseButtons.Left) SplitterPosition = (horizontal ? e.X : e.Y) - dragOffset;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            dragOffset = -1;
        }
    }
}
