namespace SolteVel.Stabilization
{
    /// <summary>
    /// The handle of a column circle, used as the key of an area's column lists; two keys with the
    /// same handle text are equal.
    /// </summary>
    public class clsCircleHandle
    {
        public string Handle { get; set; }

        public clsCircleHandle(string handle)
        {
            Handle = handle;
        }

        public override bool Equals(object obj)
        {
            clsCircleHandle other = obj as clsCircleHandle;
            return other != null && other.Handle == Handle;
        }

        public override int GetHashCode()
        {
            return Handle == null ? 0 : Handle.GetHashCode();
        }
    }
}
