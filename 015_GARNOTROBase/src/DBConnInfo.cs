namespace GARNOTRO.Base
{
    /// <summary>
    /// One registered database login of DB.getDbConnectionId: what was asked for and the connect
    /// string that worked.
    /// </summary>
    public class DBConnInfo
    {
        public string user = string.Empty;
        public string password = string.Empty;
        public string datasource = string.Empty;
        public string connectString = string.Empty;
        public bool useOSAuthentication = false;

        public DBConnInfo()
        {
        }

        public DBConnInfo(string user, string password, string datasource, string connectString, bool useOSAuthentication)
        {
            this.user = user;
            this.password = password;
            this.datasource = datasource;
            this.connectString = connectString;
            this.useOSAuthentication = useOSAuthentication;
        }
    }
}
