/*
 * Grants one user admin, create, read, update and delete flags on one library. Library and User
 * are held as objects but serialized as their Ids, plus an email read through User. Equality and
 * hash go by Id only.
 */
using System.Runtime.Serialization;


namespace RegulationEditor.Models
{
    [DataContract(Namespace = "")]
    public class Permission : IDatabaseModel
    {
        [DataMember]
        public virtual int Id { get; set; }
        [DataMember]
        public virtual int LibraryId
        {
            get => Library?.Id ?? 0;
            // Assigning LibraryId or UserId swaps in a stub that carries only that Id; the getters
            // return 0 while the reference is null.
            set => Library = new Library { Id = value };
        }
        public virtual Library Library { get; set; }
        [DataMember]
        public virtual int UserId
        {
            get => User?.Id ?? 0;
            set => User = new User { Id = value };
        }
        public virtual User User { get; set; }
        [DataMember]
        public virtual string Email => User?.Email;
        [DataMember]
        public virtual bool Admin { get; set; }
        [DataMember]
        public virtual bool Create { get; set; }
        [DataMember]
        public virtual bool Read { get; set; }
        [DataMember]
        public virtual bool Update { get; set; }
        [DataMember]
        public virtual bool Delete { get; set; }

        protected bool Equals(Permission other)
        {
            return Id == other.Id;
        }
        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is Permission && Equals((Permission)obj);
        }
        public override int GetHashCode()
        {
            return Id;
        }
        public override string ToString()
        {
            return $"Id: {Id}, LibraryId: {LibraryId}, UserId: {UserId}, Admin: {Admin}, " +
                $"Create: {Create}, Read: {Read}, Update: {Update}, Delete: {Delete}";
        }
    }
}
