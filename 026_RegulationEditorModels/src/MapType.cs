/*
 * Describes a map type with a code and description, linked to a regulation type that is serialized
 * only as RegulationTypeId. Equals and GetHashCode depend on Id alone, so distinct objects that
 * share an Id collapse into one in a set.
 */
using System.Runtime.Serialization;


namespace RegulationEditor.Models
{
    [DataContract(Namespace = "")]
    public class MapType : IDatabaseModel
    {
        [DataMember]
        public virtual int Id { get; set; }
        [DataMember]
        public virtual int Code { get; set; }
        [DataMember]
        public virtual string Description { get; set; }
        [DataMember]
        public virtual int RegulationTypeId
        {
            get => RegulationType?.Id ?? 0;
            // Writing 4 swaps in a new RegulationType whose only value is Id 4, losing any fields
            // loaded before; reads yield 0 when the reference is null.
            set => RegulationType = new RegulationType { Id = value };
        }
        public virtual RegulationType RegulationType { get; set; }
        protected bool Equals(MapType other)
        {
            return Id == other.Id;
        }
        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is MapType && Equals((MapType)obj);
        }
        public override int GetHashCode()
        {
            return Id;
        }
        public override string ToString()
        {
            return $"Id: {Id}, Code: {Code}, Description: {Description}, RegulationTypeId: {RegulationTypeId}";
        }
    }
}
