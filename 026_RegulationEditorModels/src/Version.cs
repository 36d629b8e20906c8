/*
 * Holds a major and a minor number that compare by value, so two Versions are equal when both
 * numbers match.
 */
using System;
using System.Runtime.Serialization;


namespace RegulationEditor.Models
{
    [DataContract(Namespace = "")]
    public class Version
    {
        [DataMember]
        public virtual int Major { get; set; }
        [DataMember]
        public virtual int Minor { get; set; }
        protected bool Equals(Version other)
        {
            return Major == other.Major && Minor == other.Minor;
        }
        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is Version && Equals((Version)obj);
        }
        public override int GetHashCode()
        {
            unchecked
            {
                // Mixes both parts: Major 1 and Minor 2 give 397 ^ 2 = 399, and unchecked lets
                // large Major values wrap instead of throwing.
                return (Major * 397) ^ Minor;
            }
        }
    }
}
