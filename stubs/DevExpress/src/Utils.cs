// Stand-in for the DevExpress utilities (DevExpress.Utils): formats, alignments and the appearance
// settings of the editors.
namespace DevExpress.Utils
{
    public enum FormatType { None, Numeric }

    public enum HorzAlignment { Default, Near, Far }

    public enum WordWrap { Default, Wrap }

    /// <summary>How an editor's value is formatted.</summary>
    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
    }

    /// <summary>How an editor's text is laid out.</summary>
    public class AppearanceObject
    {
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();
    }

    public class AppearanceOptions
    {
        public bool UseTextOptions { get; set; }
    }

    public class TextOptions
    {
        public WordWrap WordWrap { get; set; }
    }
}

namespace DevExpress.Data
{
    // The data namespace of the editors, named by the callers' using directives; its members are
    // not called.
    internal static class Namespace { }
}
