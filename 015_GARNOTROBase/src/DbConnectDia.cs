using System.Windows.Forms;

namespace GARNOTRO.Base
{
    /// <summary>
    /// Asks for a database login: user, password, data source and whether the OS user logs in.
    /// DB.getDbConnectionId reads the fields after OK.
    /// </summary>
    public partial class DbConnectDia : Form
    {
        public DbConnectDia(string user, string passwd, string datasource)
        {
            InitializeComponent();
            textBoxUser.Text = user;
            textBoxPasswd.Text = passwd;
            textBoxDatasource.Text = datasource;
        }
    }
}
