/*
 * Bundles a secret, the Id of a Password record and a password string for serialization, with no
 * logic.
 */
using System.Runtime.Serialization;


namespace RegulationEditor.Models
{
    [DataContract(Namespace = "")]
    public class PasswordReset
    {
        [DataMember]
        public virtual string Secret { get; set; }

        [DataMember]
        public virtual int PasswordId { get; set; }

        [DataMember]
        public virtual string Password { get; set; }
    }
}
