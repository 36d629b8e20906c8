/*
 * Models a regulation type with a code and description, belonging to a library type that is
 * serialized as LibraryTypeId only. Equality and hashing rely on Id alone, so distinct objects
 * with the same Id collapse into one in sets.
 */
using System.Runtime.Serialization;


namespace RegulationEditor.Models
{
    [DataContract(Namespace = "")]
    public class RegulationType : IDatabaseModel
    {
        [DataMember]
        public virtual int Id { get; set; }
        [DataMember]
        public virtual int Code { get; set; }
        [DataMember]
        public virtual string Description { get; set; }
        [DataMember]
        public virtual int LibraryTypeId
        {
            get => LibraryType?.Id ?? 0;
            // Writing an Id installs a new LibraryType stub that holds just that Id, so 2 gives
            // LibraryType.Id 2 with every other field at its default; reads return 0 if the
            // reference is unset.
            set => LibraryType = new LibraryType { Id = value };
        }
        public virtual LibraryType LibraryType { get; set; }
        protected bool Equals(RegulationType other)
        {
            return Id == other.Id;
        }
        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is RegulationType && Equals((RegulationType)obj);
        }
        public override int GetHashCode()
        {
            return Id;
        }
        public override string ToString()
        {
            return $"Id: {Id}, Code: {Code}, Description: {Description}, LibraryTypeId: {LibraryTypeId}";
        }
    }
}
