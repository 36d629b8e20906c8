/*
 * Models a named, owned library of a given library type, with sets of regulations and permissions
 * that are not data members. Only Id, Name, Owner and LibraryTypeId are serialized. Equality and
 * hashing compare Id only.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace RegulationEditor.Models
{
    [DataContract(Namespace = "")]
    public class Library : IDatabaseModel
    {
        [DataMember]
        public virtual int Id { get; set; }
        [DataMember]
        public virtual string Name { get; set; }
        [DataMember]
        public virtual string Owner { get; set; }
        [DataMember]
        public virtual int LibraryTypeId
        {
            get => LibraryType?.Id ?? 0;
            // Assigning an Id attaches a fresh LibraryType stub, so a LibraryType object loaded
            // earlier is discarded; reading gives 0 when none is attached.
            set => LibraryType = new LibraryType { Id = value };
        }
        public virtual LibraryType LibraryType { get; set; }
        public virtual ISet<Regulation> Regulations { get; set; }
        public virtual ISet<Permission> Permissions { get; set; }

        protected bool Equals(Library other)
        {
            return Id == other.Id;
        }
        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is Library && Equals((Library)obj);
        }
        public override int GetHashCode()
        {
            return Id;
        }
        public override string ToString()
        {
            return $"Id: {Id}, Name: {Name}, Owner: {Owner}, LibraryTypeId: {LibraryTypeId}";
        }
    }
}
