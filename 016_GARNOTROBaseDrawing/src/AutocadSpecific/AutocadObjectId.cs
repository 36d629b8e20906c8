namespace GARNOTRO.Base.Drawing.AutocadSpecific
{
    /// <summary>
    /// An object of the CAD host's drawing.
    /// </summary>
    public class AutocadObjectId : ObjectId
    {
        public AutocadObjectId(Autodesk.AutoCAD.DatabaseServices.ObjectId id)
        {
            AcadObjId = id;
        }

        public Autodesk.AutoCAD.DatabaseServices.ObjectId AcadObjId { get; }
    }
}
