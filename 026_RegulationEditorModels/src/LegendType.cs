/*
 * Describes a legend entry that belongs to a regulation type. Only DataMember properties are
 * serialized, so the linked RegulationType travels as its Id alone. Equality and hash use Id
 * alone, so two unsaved instances that both have Id 0 compare equal.
 */
using System.Runtime.Serialization;


namespace RegulationEditor.Models
{
    [DataContract(Namespace = "")]
    public class LegendType : IDatabaseModel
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
            // Setting 7 replaces RegulationType with a new object whose only data is Id 7, and any
            // loaded Code or Description is dropped; the getter returns 0 while the reference is
            // null.
            set => RegulationType = new RegulationType { Id = value };
        }
        public virtual RegulationType RegulationType { get; set; }
        protected bool Equals(LegendType other)
        {
            return Id == other.Id;
        }
        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is LegendType && Equals((LegendType)obj);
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
