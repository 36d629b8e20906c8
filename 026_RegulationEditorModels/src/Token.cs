/*
 * Carries a JWT string together with an id, an email, an admin flag and the UTC time until which
 * it is valid, all as serializable data.
 */
using System;
using System.Runtime.Serialization;


namespace RegulationEditor.Models
{
    [DataContract(Namespace = "")]
    public class Token
    {
        [DataMember]
        public virtual string Jwt { get; set; }

        [DataMember]
        public virtual int Id { get; set; }

        [DataMember]
        public virtual string Email { get; set; }

        [DataMember]
        public virtual bool Admin { get; set; }

        [DataMember]
        public virtual DateTime ValidUntilUtc { get; set; }
    }
}
