using System.Runtime.Serialization;


namespace RegulationEditor.Models
{
    /// <summary>
    /// Kind of plan a library serves (1 general plan, 2 area plan); libraries and regulation types
    /// point to it.
    /// </summary>
    [DataContract(Namespace = "")]
    public class LibraryType : IDatabaseModel
    {
        [DataMember]
        public virtual int Id { get; set; }

        protected bool Equals(LibraryType other)
        {
            return Id == other.Id;
        }
        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is LibraryType && Equals((LibraryType)obj);
        }
        public override int GetHashCode()
        {
            return Id;
        }
    }
}
