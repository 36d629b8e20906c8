/*
 * Describes one regulation entry: code, layer, text, scale, two description strings and two flags,
 * linked to a library, a library type, a regulation type, a map type and a legend type. Each link
 * is an object reference that serializes only through its Id property, and ToString lists those
 * Ids rather than the objects. Equality and hash use Id alone.
 */
using System.Runtime.Serialization;


namespace RegulationEditor.Models
{
    [DataContract(Namespace = "")]
    public class Regulation : IDatabaseModel
    {
        [DataMember]
        public virtual int Id { get; set; }
        [DataMember]
        public virtual string Code { get; set; }
        [DataMember]
        public virtual string Layer { get; set; }
        [DataMember]
        public virtual string Text { get; set; }
        /// <summary>
        /// Held as a single-precision float, so a value such as 0.1 is not stored exactly.
        /// </summary>
        [DataMember]
        public virtual float Scale { get; set; }
        [DataMember]
        public virtual bool AllowTruncation { get; set; }
        [DataMember]
        public virtual string DescriptionFin { get; set; }
        [DataMember]
        public virtual string DescriptionSwe { get; set; }
        [DataMember]
        public virtual bool Shortcut { get; set; }
        [DataMember]
        public virtual int LibraryId
        {
            get => Library?.Id ?? 0;
            // As with the other four links, setting the Id builds a new stub with only Id filled
            // in, so setting LibraryId to 3 leaves Library.Name null; reading returns 0 when the
            // reference is null.
            set => Library = new Library { Id = value };
        }
        public virtual Library Library { get; set; }
        [DataMember]
        public virtual int LibraryTypeId
        {
            get => LibraryType?.Id ?? 0;
            set => LibraryType = new LibraryType { Id = value };
        }
        public virtual LibraryType LibraryType { get; set; }
        [DataMember]
        public virtual int RegulationTypeId
        {
            get => RegulationType?.Id ?? 0;
            set => RegulationType = new RegulationType { Id = value };
        }
        public virtual RegulationType RegulationType { get; set; }
        [DataMember]
        public virtual int MapTypeId
        {
            get => MapType?.Id ?? 0;
            set => MapType = new MapType { Id = value };
        }
        public virtual MapType MapType { get; set; }
        [DataMember]
        public virtual int LegendTypeId
        {
            get => LegendType?.Id ?? 0;
            set => LegendType = new LegendType { Id = value };
        }
        public virtual LegendType LegendType { get; set; }

        protected bool Equals(Regulation other)
        {
            return Id == other.Id;
        }
        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The type check also accepts subclasses of Regulation, so a derived instance with the
            // same Id equals this one.
            return obj is Regulation && Equals((Regulation)obj);
        }
        public override int GetHashCode()
        {
            return Id;
        }
        public override string ToString()
        {
            // Reads the five Id properties, which give 0 instead of throwing when a link is unset.
            return $"Id: {Id}, Code: {Code}, Layer: {Layer}, Text: {Text}, Scale: {Scale}, " +
                $"AllowTruncation: {AllowTruncation}, DescriptionFin: {DescriptionFin}, " +
                $"DescriptionSwe: {DescriptionSwe}, Shortcut: {Shortcut}, LibraryId: {LibraryId}, " +
                $"LibraryTypeId: {LibraryTypeId}, RegulationTypeId: {RegulationTypeId}, " +
                $"MapTypeId: {MapTypeId}, LegendTypeId: {LegendTypeId}";
        }
    }
}
