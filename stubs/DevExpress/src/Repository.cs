// Stand-in for the DevExpress editors' settings (DevExpress.XtraEditors.Repository): each editor's
// Properties, passed on to the WinForms control under it.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>The settings of one editor.</summary>
    public abstract class RepositoryItem : ISupportInitialize
    {
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        private readonly TextBox owner;

        public RepositoryItemTextEdit(TextBox owner) { this.owner = owner; }

        public int MaxLength
        {
            get => owner.MaxLength;
            set => owner.MaxLength = value;
        }

        /// <summary>A read-only editor shows its text but takes no typing.</summary>
        public bool ReadOnly
        {
            get => owner.ReadOnly;
            set => owner.ReadOnly = value;
        }

        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public FormatInfo EditFormat { get; } = new FormatInfo();

        /// <summary>Enter validates the editor, as leaving it does.</summary>
        public bool ValidateOnEnterKey { get; set; }
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
        private readonly TextBox owner;

        public RepositoryItemMemoEdit(TextBox owner) : base(owner) { this.owner = owner; }

        public int LinesCount { get; set; }

        public bool WordWrap
        {
            get => owner.WordWrap;
            set => owner.WordWrap = value;
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public AppearanceObject AppearanceDisabled { get; } = new AppearanceObject();
        public AppearanceObject AppearanceFocused { get; } = new AppearanceObject();
    }

    public class RepositoryItemComboBox : RepositoryItem
    {
        private readonly ComboBoxEdit owner;

        public RepositoryItemComboBox(ComboBoxEdit owner)
        {
            this.owner = owner;
            Items = new ComboBoxItemCollection(owner);
        }

        public ComboBoxItemCollection Items { get; }

        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();

        /// <summary>A read-only combo box keeps its value whatever is picked or typed.</summary>
        public bool ReadOnly { get; set; }

        /// <summary>DisableTextEditor: a value is only picked from the list.</summary>
        public TextEditStyles TextEditStyle
        {
            get => owner.DropDownStyle == ComboBoxStyle.DropDownList ? TextEditStyles.DisableTextEditor : TextEditStyles.Standard;
            set => owner.DropDownStyle = value == TextEditStyles.DisableTextEditor ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
        }

        public int DropDownRows
        {
            get => owner.MaxDropDownItems;
            set => owner.MaxDropDownItems = value;
        }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        private readonly CheckBox owner;

        public RepositoryItemCheckEdit(CheckBox owner) { this.owner = owner; }

        public string Caption
        {
            get => owner.Text;
            set => owner.Text = value;
        }

        /// <summary>Far puts the check box after the caption.</summary>
        public HorzAlignment GlyphAlignment
        {
            get => owner.CheckAlign == ContentAlignment.MiddleRight ? HorzAlignment.Far : HorzAlignment.Near;
            set => owner.CheckAlign = value == HorzAlignment.Far ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft;
        }

        /// <summary>A read-only check box does not change when clicked.</summary>
        public bool ReadOnly
        {
            get => !owner.AutoCheck;
            set => owner.AutoCheck = !value;
        }
    }
}
