/*
 * Exposes a settable integer Id that the entity classes implement and compare by.
 */
namespace RegulationEditor.Models
{
    public interface IDatabaseModel
    {
        int Id { get; set; }
    }
}
