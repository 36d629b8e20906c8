/*
 * Window where the user enters a WFS address and credentials and fetches the service's
 * capabilities into a bound client. It then hands that client to host-supplied callbacks that draw
 * boundaries, IDs or markings. The user name and service address are read from the current user's
 * registry key, but only the user name is written back, and the password is read from the password
 * box on each request. Old log files in the temp MMLWFS folder are deleted when the window is
 * built.
 */
namespace Cyvovo.Beldalio.KuntaGml.MmlWfs
{
    using System;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;
    using System.IO;
    using Microsoft.Win32;
    
    /// <summary>
    /// Interaction logic for MmlWfsWizard.xaml
    /// </summary>
    public partial class MmlWfsWizard : Window
    {
        private MmlWfsClient client;

        public delegate void DrawBoundariesAndIdsDelegate(MmlWfsClient client);
        /// <summary>
        /// Set by the host; when it is null the matching button only hides and reshows the window.
        /// </summary>
        public DrawBoundariesAndIdsDelegate DrawBoundariesAndIds;

        public delegate void DrawMarkingsDelegate(MmlWfsClient client);
        public DrawMarkingsDelegate DrawMarkings;

        public delegate bool? ShowWindowDelegate(Window w);
        /// <summary>
        /// Called after each drawing callback to bring the window back; its bool? result is
        /// ignored.
        /// </summary>
        public ShowWindowDelegate ShowWindow;

        public MmlWfsWizard()
        {
            ClearLogs();
            InitializeComponent();
            client = new MmlWfsClient();
            // Everything inside mainGrid binds against this client.
            mainGrid.DataContext = client;
            // No query string here: RequestCapabilities appends "?SERVICE=..." directly to this
            // address. The registry value ServiceUrl beside User points it elsewhere.
            client.ServiceUrl = (string)Registry.GetValue(@"HKEY_CURRENT_USER\Software\Cyvovo\Beldalio\FinnishValuePack\MMLWFSClient", "ServiceUrl", null) ?? "https://ws.nls.fi/ktjkii/wfs-2015/wfs";
            LoadUser();
        }

        /// <summary>
        /// Empties the folder that WfsClient.WriteLogToTemp writes to. Any error, such as a locked
        /// file, is swallowed and ends the loop, leaving the remaining files in place.
        /// </summary>
        private static void ClearLogs()
        {
            try
            {
                string path = Path.Combine(Path.GetTempPath(), "MMLWFS");
                if (Directory.Exists(path))
                {
                    Directory.GetFiles(path).ToList().ForEach(f => File.Delete(f));
                }
            }
            catch { }
        }

        private void LoadUser()
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Cyvovo\Beldalio\FinnishValuePack\MMLWFSClient");
            if (key != null)
            {
                object val = key.GetValue("User");
                // Without a stored value, the client keeps the user name it already had.
                if (val != null)
                {
                    client.User = val.ToString();
                }
            }
        }

        private void SaveUser()
        {
            // CreateSubKey opens the key, or creates it on the first save.
            RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Cyvovo\Beldalio\FinnishValuePack\MMLWFSClient");
            key.SetValue("User", client.User);
            key.Close();
        }

        private void ButtonGetCapabilities_Click(object sender, RoutedEventArgs e)
        {
            // The user name is stored before the request, so it persists even when the request
            // fails.
            SaveUser();
            client.Pwd = passwordBox.Password;
            // The bool this returns is not used here.
            client.RequestCapabilities();
        }

        private void ButtonGetBordersAndIds_Click(object sender, RoutedEventArgs e)
        {
            //Free the form
            Hide();
            //Call for Get Boundoaries and IDs action
            if (DrawBoundariesAndIds != null)
            {
                // Runs synchronously while the window is hidden.
                DrawBoundariesAndIds(client);
            }
            //After action is done, show the form again
            ShowWindow(this);
        }

        private void ButtonGetMarkings_Click(object sender, RoutedEventArgs e)
        {
            //Free the form
            Hide();
            //Call for Get Markings Action
            if (DrawMarkings != null)
            {
                DrawMarkings(client);
            }
            //After action is done, show the form again
            ShowWindow(this);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
