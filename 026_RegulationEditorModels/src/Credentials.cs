/*
 * Pairs an email with a password as a plain serializable object, with no logic.
 */
using System.Runtime.Serialization;


namespace RegulationEditor.Models
{
    [DataContract(Namespace = "")]
    public class Credentials
    {
        [DataMember]
        public virtual string Email { get; set; }

        [DataMember]
        public virtual string Password { get; set; }
    }
}
