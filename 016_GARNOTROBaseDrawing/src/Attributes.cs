using System.Collections.Specialized;

namespace GARNOTRO.Base.Drawing
{
    /// <summary>
    /// A block's attribute values by tag.
    /// </summary>
    public class Attributes : NameValueCollection
    {
    }
}
