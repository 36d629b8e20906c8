namespace RegulationEditor.Models.Api
{
    /// <summary>
    /// A regulation as the service's regulation list returns it.
    /// </summary>
    public class ApiRegulation : Regulation
    {
    }
}
