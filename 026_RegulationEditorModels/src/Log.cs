/*
 * Records an operation on a model, named by its type string and id, with a Model string, the
 * acting user and a timestamp. It carries no DataContract attribute, and equality and hash go by
 * Id only.
 */
using System;


namespace RegulationEditor.Models
{
    public class Log : IDatabaseModel
    {
        public virtual int Id { get; set; }
        public virtual User User { get; set; }
        public virtual int ModelId { get; set; }
        public virtual string ModelType { get; set; }
        public virtual string Model { get; set; }
        public virtual string Operation { get; set; }
        public virtual DateTime Timestamp { get; set; }

        protected bool Equals(Log other)
        {
            return Id == other.Id;
        }
        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is Log && Equals((Log)obj);
        }
        public override int GetHashCode()
        {
            return Id;
        }
    }
}
