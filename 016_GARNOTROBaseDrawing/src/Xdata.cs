namespace GARNOTRO.Base.Drawing
{
    /// <summary>
    /// One named value of extended data that an application attaches to an entity.
    /// </summary>
    public class Xdata
    {
        /// <summary>
        /// The kind of the value, numbered as the drawing's extended data group codes.
        /// </summary>
        public enum Types
        {
            String = 1000,
            string_value = String,
            VALUE_STRING = String
        }

        private string appName = "";
        private string name = "";
        private Types type = Types.String;
        private string value = null;

        /// <summary>
        /// Empty: no application, no name and no value.
        /// </summary>
        public Xdata()
        {
        }

        public Xdata(string appName, string name, Types type, string value)
        {
            this.appName = appName;
            this.name = name;
            this.type = type;
            this.value = value;
        }

        public string AppName { get { return appName; } }

        public string Name { get { return name; } }

        public Types Type { get { return type; } }

        public string Value { get { return value; } }
    }
}
