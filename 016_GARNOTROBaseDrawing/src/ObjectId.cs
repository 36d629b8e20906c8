namespace GARNOTRO.Base.Drawing
{
    /// <summary>
    /// An object drawn in a drawing, whatever program holds it.
    /// </summary>
    public abstract class ObjectId
    {
    }
}
