/*
 * Carries a secret, a user id and a password as one serializable request body with no behaviour of
 * its own.
 */
using System.Runtime.Serialization;


namespace RegulationEditor.Models
{
    [DataContract(Namespace = "")]
    public class Activation
    {
        [DataMember]
        public virtual string Secret { get; set; }

        [DataMember]
        public virtual int UserId { get; set; }

        [DataMember]
        public virtual string Password { get; set; }
    }
}
