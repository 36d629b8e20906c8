using VidLibNet;

namespace GARNOTRO.Base.Drawing
{
    /// <summary>
    /// A text that carries an attribute's value.
    /// </summary>
    public class AttributeText : Entity.Text
    {
        public AttributeText(string text, Point3d point, double height)
            : base(text, point, height)
        {
        }
    }
}
