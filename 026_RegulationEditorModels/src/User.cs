using System.Runtime.Serialization;


namespace RegulationEditor.Models
{
    /// <summary>
    /// A user of the service, known by id and email; permissions, passwords and log records point
    /// to it.
    /// </summary>
    [DataContract(Namespace = "")]
    public class User : IDatabaseModel
    {
        [DataMember]
        public virtual int Id { get; set; }
        [DataMember]
        public virtual string Email { get; set; }

        protected bool Equals(User other)
        {
            return Id == other.Id;
        }
        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is User && Equals((User)obj);
        }
        public override int GetHashCode()
        {
            return Id;
        }

        public override string ToString()
        {
            return $"Id: {Id}, Email: {Email}";
        }
    }
}
