/*
 * Stores a user's password hash with its hash version, plus a reset hash and a nullable time at
 * which the reset was requested. Equality and hash go by Id only.
 */
using System;


namespace RegulationEditor.Models
{
    public class Password : IDatabaseModel
    {
        public virtual int Id { get; set; }
        public virtual User User { get; set; }
        public virtual string Hash { get; set; }
        public virtual int HashVersion { get; set; }
        public virtual string ResetHash { get; set; }
        public virtual DateTime? ResetRequestedAt { get; set; }

        protected bool Equals(Password other)
        {
            return Id == other.Id;
        }
        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is Password && Equals((Password)obj);
        }
        public override int GetHashCode()
        {
            return Id;
        }
        public override string ToString()
        {
            // Reads User.Id directly, so User must be set before this is called, unlike the Id
            // getters elsewhere, which return 0 for a null reference.
            return $"Id: {Id}, UserId: {User.Id}, Hash: {Hash}, HashVersion: {HashVersion}, " +
                $"ResetHash: {ResetHash}, ResetRequestedAt: {ResetRequestedAt}";
        }
    }
}
