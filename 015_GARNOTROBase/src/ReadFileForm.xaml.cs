/*
 * Drives a WPF window inside AutoCAD that resolves the configuration and symbol directories, loads
 * row formats and a layer definition, parses a chosen source file and hands the results to a
 * FileDrawer, which builds, previews and saves the drawing. The constructor selects paths and
 * loads formats before the XAML tree exists, so their log messages are queued and replayed once
 * the log panel is built. Each path and the parsed file has an error flag that starts set and is
 * cleared as its check passes; SafeToDraw reads these flags to gate the info boxes, drawing and
 * saving. The layer definition is also shown in an editable DataGrid whose rows map back to
 * entries of the DataHandler's data list, and each edit, addition or deletion sends the updated
 * layers to the drawer again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using FileIO = System.IO.File;
using System.IO;
using System.Diagnostics;
using static System.Math;
using Newtonsoft.Json;
using System.Data;
using System.Dynamic;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Globalization;

namespace GARNOTRO.Base
{
    /// <summary>
    /// Interaction logic for ReadFileForm.xaml
    /// </summary>
    public partial class ReadFileForm : System.Windows.Window
    {
        /// <summary>
        /// Set right after InitializeComponent. Before that, Log queues messages instead of writing
        /// them to controls that do not exist yet.
        /// </summary>
        bool _UICreated = false;
        /// <summary>
        /// Set at the end of the constructor. The symbols and layer path TextChanged handlers
        /// ignore changes until then, so filling the boxes during start-up does not trigger a
        /// second reload.
        /// </summary>
        bool _UIReady = false;
        /// <summary>
        /// LogRow flips this on every call, so consecutive log rows alternate between two
        /// background colours.
        /// </summary>
        bool _logDark = false;
        /// <summary>
        /// Directory paths keep a trailing backslash so file names can be appended directly, e.g.
        /// config directory + "gt" + ".dsj".
        /// </summary>
        string _configPath;
        string _layerDefinitionPath;
        string _symbolsPath;
        /// <summary>
        /// Source file chosen through BrowseFileButton_Click; FileChanged derives _savePath from
        /// it.
        /// </summary>
        string _filePath;
        string _savePath;
        /// <summary>
        /// Parsed layer definition. It stays null until a layer file has been read, and
        /// CreateLayersTable returns early while it is null.
        /// </summary>
        DataHandler _layerDefinition;
        /// <summary>
        /// View over the table built by CreateLayersTable; AddNewLayerDefinitionRow counts its
        /// columns to build a blank row.
        /// </summary>
        DataView _layerTableView;
        /// <summary>
        /// Becomes true at the end of the first FileChanged run; GetCheckedCheckboxes does nothing
        /// before that.
        /// </summary>
        bool _dataIsSet = false;
        DataGridRow _editedRow;
        /// <summary>
        /// Index that CreateLayersTable scrolls back into view after a rebuild. Cell edits set it
        /// to a grid row index and deletions set it to a data list index.
        /// </summary>
        int _editedIndex;
        /// <summary>
        /// Current state of the edit toggle, flipped together with the grid's read-only flag by
        /// ToggleLayerEditing.
        /// </summary>
        bool _editingLayerDefinition = false;
        /// <summary>
        /// Set by any edit, addition or deletion, and cleared only by a successful write in
        /// SaveLayersButton_Click. DrawButton_Click asks for confirmation while it is set.
        /// </summary>
        bool _layerDefinitionNotSaved = false;
        /// <summary>
        /// AddNewLayerRow_Click sets this after the new row has been added and the table rebuilt.
        /// The next CreateLayersTable call therefore skips scrolling to _editedIndex and clears the
        /// flag.
        /// </summary>
        bool _rowAdded = false;
        // in-file identifiers of the rows
        static readonly string GT = "gt";
        /// <summary>
        /// Each of these names is both a key into _dataStructure and the base name of its .dsj
        /// format file. ACL also names the default layer definition text file.
        /// </summary>
        static readonly string ACL = "layers";
        // file extensions
        static readonly string DSJEXTENSION = ".dsj";
        /// <summary>
        /// Layer definitions are read as .txt files. The save path swaps the source file's
        /// extension for .dwg.
        /// </summary>
        static readonly string ACLEXTENSION = ".txt";
        static readonly string DWGEXTENSION = ".dwg";
        // log event names
        static readonly string CONFPATHSEL = "ConfigurationPathSelection";
        static readonly string SYMPATHSEL = "SymbolsPathSelection";
        static readonly string ENVVARREAD = "EnvironmentVariableRead";
        static readonly string ENVVARNULLERR = "EnvironmentVariableNullError";
        static readonly string ENVVARSECERR = "EnvironmentVariableSecurityError";
        static readonly string ENVVARNOTSET = "EnvironmentVariableNotSet";
        static readonly string ENVVARCHECK = "EnvironmentVariableCheck";
        static readonly string ENVVARUSE = "EnvironmentVariableUse";
        static readonly string DEFPATHCHECK = "DefaultPathCheck";
        static readonly string DEFPATHUSE = "DefaultPathUse";
        static readonly string DSJREAD = "DSJRead";
        static readonly string DSJNULLERR = "DSJNullError";
        static readonly string DSJINVALID = "DSJInvalid";
        static readonly string DSJVALID = "DSJOk";
        static readonly string ACLNULLERR = "ACLNullError";
        static readonly string ACLVALID = "ACLValid";
        static readonly string ACLERRMSG = "ACLErrorMessage";
        static readonly string ACLINVALID = "ACLInvalid";
        static readonly string FILEPATHCHANGED = "FilePathChanged";
        static readonly string SYMBOLSPATHCHANGED = "SymbolsPathChanged";
        static readonly string ACLPATHCHANGED = "ACLPathChanged";
        static readonly string NOSUCHFILE = "NoSuchFile";
        static readonly string NOSUCHDIRECTORY = "NoSuchDirectory";
        static readonly string INFOBOXUPDATE = "InfoBoxUpdate";
        static readonly string UNSAFETODRAW = "UnsafeToDraw";
        static readonly string FILEPATHERR = "FilePathError";
        static readonly string ACLPATHERR = "ACLPathError";
        static readonly string SYMPATHERR = "SymbolsPathError";
        static readonly string FILEGENERR = "FileGeneralError";
        /// <summary>
        /// Log texts keyed by the event names above. Logging with a key missing from this map would
        /// throw KeyNotFoundException.
        /// </summary>
        Dictionary<string, string> _message = new Dictionary<string, string>()
        {
            { CONFPATHSEL, "Valitaan konfiguraatiotiedostojen polkua..." },
            { SYMPATHSEL, "Valitaan symboliikkahakemiston polkua..." },
            { ENVVARREAD, "Yritetään lukea ympäristömuuttujaa " },
            { ENVVARNULLERR, "Virhe, ympäristömuuttuja on tyhjä" },
            { ENVVARSECERR, "Security error ympäristömuuttujan kanssa" },
            { ENVVARNOTSET, "Ympäristömuuttujaa ei asetettu" },
            { ENVVARCHECK, "Tarkistetaan ympäristömuuttujan arvoa "},
            { ENVVARUSE, "Käytetään ympäristömuuttujan mukaista polkua" },
            { DEFPATHCHECK, "Tarkistetaan oletuspolkua "},
            { DEFPATHUSE, "Käytetään oletuspolkua" },
            { DSJREAD, "Luetaan datamuotomäärittelyä "},
            { DSJNULLERR, "Datamuotomäärittelyä ei löytynyt" },
            { DSJINVALID, "Virhe datamuotomäärittelyssä " },
            { DSJVALID, "Datamuotomäärittely OK, " },
            { ACLNULLERR, "Tasomäärittelyä ei löytynyt" },
            { ACLVALID, "Tasomäärittely OK "},
            { ACLERRMSG, "Tasomäärittelyssä virhe : " },
            { ACLINVALID, "Virhe tasomäärittelyssä " },
            { FILEPATHCHANGED, "Lähdetiedoston polku vaihdettiin " },
            { SYMBOLSPATHCHANGED, "Symboliikkahakemiston polku vaihdettiin " },
            { ACLPATHCHANGED, "Tasomäärittelyn polku vaihdettiin " },
            { NOSUCHFILE, "Tiedostoa ei löydetty "},
            { NOSUCHDIRECTORY, "Hakemistoa ei löydetty " },
            { INFOBOXUPDATE, "Infolaatikot päivitettiin"},
            { UNSAFETODRAW, "Piirto/tallennus ei mahdollista:" },
            { FILEPATHERR, "Lähdetiedoston polku ei kelvollinen" },
            { ACLPATHERR, "Tasomäärittelyn polku ei kelvollinen" },
            { SYMPATHERR, "Symboliikan polku ei kelvollinen" },
            { FILEGENERR, "Lähdetiedostossa virhe/virheitä" }

        };
        // variable names
        static string _configPathEnvironmentVariableName = "VP_READIN_CONFIG";
        /// <summary>
        /// Environment variables read by ChoosePath. When one is set to an existing directory, it
        /// takes precedence over the matching default below.
        /// </summary>
        static string _symbolsPathEnvironmentVariableName = "VP_READIN_SYMBOLS";
        //paths
        static string _basePath = "C:\\Program Files\\";
        static string _programPath = "Ixsato Systems\\AS Value Pack for Infra\\";
        /// <summary>
        /// Fallback directories built from the base and program paths. They are used only when the
        /// variable is unset or names a missing directory, and only if the fallback itself exists.
        /// </summary>
        static string _defaultConfigPath = _basePath + _programPath + "config\\readin\\";
        static string _defaultSymbolsPath = _basePath + _programPath + "Base\\geo\\sym\\";
        // log settings
        int _logMaxMessageCount = 1000;
        /// <summary>
        /// Time prefix for each log line, giving lines such as "14:05:09 : text".
        /// </summary>
        string _logTimeFormat = "HH:mm:ss";
        // layer table settings 
        DataTable _layerDataTable = new DataTable();
        /// <summary>
        /// Maps a grid row index to the index of the same entry in _layerDefinition.Data(). The two
        /// can differ because only entries in the "data" category become rows.
        /// </summary>
        Dictionary<int, int> _layerTableRowToDataIndex = new Dictionary<int, int>();
        /// <summary>
        /// Maps in-file field labels to display labels. The inverse map turns an edited column
        /// header back into the field name.
        /// </summary>
        Dictionary<string, string> _layerTableColumnLabels = new Dictionary<string, string>();
        Dictionary<string, string> _layerTableColumnLabelsInvert = new Dictionary<string, string>();
        // data structures which we might provide
        string[] _dataStructures = new string[] { GT, ACL };
        /// <summary>
        /// RowFormat for each structure name. A name has no entry when its .dsj file was missing or
        /// failed with a NullReferenceException.
        /// </summary>
        Dictionary<string, RowFormat> _dataStructure = new Dictionary<string, RowFormat>();
        // message queue cache
        List<string> _logQueue = new List<string>();
        /// <summary>
        /// Text of each line written by WriteLog, in order; CopyLog_Click copies it to the
        /// clipboard.
        /// </summary>
        List<string> _logHistory = new List<string>();
        // error flags
        bool _configPathError = true;
        bool _layerDefinitionPathError = true;
        bool _symbolsPathError = true;
        bool _filePathError = true;
        /// <summary>
        /// Set when the parsed source file reported any error, and cleared when a parse reports
        /// none.
        /// </summary>
        bool _fileError = true;
        /// <summary>
        /// Things we'll need
        /// </summary>
        FileDrawer _drawer = new FileDrawer();
        /// <summary>
        /// Things that need to be done before UI is created
        /// </summary>
        public ReadFileForm()
        {
            // Path selection and format loading run before InitializeComponent, so all their log
            // messages go to _logQueue.
            ChooseConfigPath();
            ChooseSymbolsPath();
            LoadDataStructures();
            LoadDefaultLayerDefinition();
            // The named XAML controls exist only after this call; every following step touches
            // them.
            InitializeComponent();
            _UICreated = true;
            // Gives the drawer the same log panel before anything else writes to it.
            SetUpLogConnection();
            // Replays the queued start-up messages now that WriteLog can reach the panel.
            HandleLogQueue();
            // Fills the path boxes while _UIReady is still false, so their TextChanged handlers do
            // not reload what was just loaded.
            UpdatePathBoxes();
            ConnectDrawer();
            CreateLayersTable();
            CreateIcons();
            // From here on, edits to the path boxes reload the symbols or the layer definition.
            _UIReady = true;
            Activate();
        }
        #region INITIALIZATION
        /// <summary>
        /// Determine to configuration path
        /// </summary>
        void ChooseConfigPath()
        {
            // Resolves the directory through ChoosePath. The error flag is cleared only when the
            // result, after the backslash is added, is not blank.
            Log(_message[CONFPATHSEL]);
            _configPath = ChoosePath(_configPathEnvironmentVariableName, _defaultConfigPath);
            // Adds a trailing backslash so that "gt.dsj", "layers.dsj" and "layers.txt" can be
            // appended directly later.
            _configPath = AddMissingBackslashToPath(_configPath);
            if (!String.IsNullOrWhiteSpace(_configPath))
            {
                _configPathError = false;
            }
        }
        /// <summary>
        /// Determine symbols path
        /// </summary>
        void ChooseSymbolsPath()
        {
            // Same steps as ChooseConfigPath for the symbols directory, which ConnectDrawer later
            // hands to the drawer.
            Log(_message[SYMPATHSEL]);
            _symbolsPath = ChoosePath(_symbolsPathEnvironmentVariableName, _defaultSymbolsPath);
            _symbolsPath = AddMissingBackslashToPath(_symbolsPath);
            if (!String.IsNullOrWhiteSpace(_symbolsPath))
            {
                _symbolsPathError = false;
            }
        }
        /// <summary>
        /// Determine a path from environment variable
        /// </summary>
        /// <param name="envVariable"></param>
        /// <param name="defaultPath"></param>
        /// <returns></returns>
        string ChoosePath(string envVariable, string defaultPath)
        {
            // use default path as fallback
            bool useDefaultPath = true;
            // Returns the environment directory if it is set and exists, otherwise the default
            // directory if that exists, otherwise the empty string. Example: variable unset and
            // default missing; both cases are logged and "" is returned.
            string path = "";
            // try read env variable
            Log(_message[ENVVARREAD] + envVariable);
            // An unset variable comes back as null and is treated the same as a blank one in the
            // check below.
            string envPath = GetEnvironmentVariable(envVariable);
            // if variable isn't set, things don't go well
            if (String.IsNullOrWhiteSpace(envPath))
            {
                Log(_message[ENVVARNOTSET]);
            }
            else
            {
                // check validity of env path
                Log(_message[ENVVARCHECK] + envPath);
                // DirectoryExists logs a missing directory itself, and useDefaultPath stays true
                // so the default is tried next.
                if (DirectoryExists(envPath))
                {
                    // validity checked, don't use default path
                    useDefaultPath = false;
                    Log(_message[ENVVARUSE]);
                    path = envPath;
                }
            }
            if (useDefaultPath)
            {
                Log(_message[DEFPATHCHECK] + defaultPath);
                if (DirectoryExists(defaultPath))
                {
                    Log(_message[DEFPATHUSE]);
                    path = defaultPath;
                }
            }
            return path;
        }

        /// <summary>
        /// Load all data structures
        /// </summary>
        void LoadDataStructures()
        {
            // Without a configuration directory no formats load, which leaves _dataStructure empty
            // for every later lookup.
            if (_configPathError)
            {
                return;
            }
            foreach (string dataStructure in _dataStructures)
            {
                // Example: configuration directory + "layers" + ".dsj".
                string filePath = _configPath + dataStructure + DSJEXTENSION;
                Log(_message[DSJREAD] + dataStructure + DSJEXTENSION);
                // FileExists logs a missing format file and the file is skipped, so that structure
                // gets no entry.
                if (FileExists(filePath))
                {
                    try
                    {
                        // Only a NullReferenceException from RowFormat counts as an invalid
                        // format; any other exception propagates out of the constructor.
                        _dataStructure[dataStructure] = new RowFormat(filePath);
                    }
                    catch (NullReferenceException)
                    {
                        Log(_message[DSJINVALID] + filePath);
                        // Moves on to the next structure so that the OK message is not logged for
                        // a failed one.
                        continue;
                    }
                    Log(_message[DSJVALID] + dataStructure + DSJEXTENSION);
                }
            }
        }
        /// <summary>
        /// Set default file format and try to read it
        /// </summary>
        void LoadDefaultLayerDefinition()
        {
            if (_configPathError)
            {
                return;
            }
            // The default definition is "layers.txt" in the configuration directory. The path is
            // stored even when the file is missing, so the path box still shows it.
            _layerDefinitionPath = _configPath + ACL + ACLEXTENSION;
            if (FileExists(_layerDefinitionPath))
            {
                _layerDefinitionPathError = false;
                // CreateLayerDefinition sets the error flag again if parsing reports errors.
                CreateLayerDefinition();
            }
        }

        void SetUpLogConnection()
        {
            // The drawer writes its own log output into the same stack panel and scroll viewer.
            _drawer.SetLog(logStackPanel, logScrollViewer);
        }
        void HandleLogQueue()
        {
            // Each replayed message goes straight to WriteLog because _UICreated is already true;
            // the queue itself is not cleared.
            foreach (string message in _logQueue)
            {
                Log(message);
            }
        }
        void UpdatePathBoxes()
        {
            UpdateLayerDefinitionPath();
            UpdateSymbolsPath();
        }
        void UpdateLayerDefinitionPath()
        {
            // Assigning Text raises LayerDefinitionPath_Changed, which reloads only once _UIReady
            // is set.
            layerDefinitionPathTextBox.Text = _layerDefinitionPath;
        }
        void UpdateSymbolsPath()
        {
            symbolsPathTextBox.Text = _symbolsPath;
        }

        void ConnectDrawer()
        {
            // Hands the start-up symbols directory to the drawer; later changes go through
            // SymbolsPath_Changed.
            _drawer.SetSymbols(_symbolsPath);
        }

        private void layersTable_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // The grid stays hidden while the underlying table is rebuilt, and is shown again
            // after a 100 ms sleep on the UI thread.
            LayersDataGrid.Visibility = Visibility.Hidden;
            try
            {
                // The grid row index is translated through _layerTableRowToDataIndex. A row
                // without a mapping is ignored, and the grid is simply shown again.
                int rowIndex = e.Row.GetIndex();
                _editedRow = e.Row;
                _editedIndex = rowIndex;
                if (_layerTableRowToDataIndex.ContainsKey(rowIndex))
                {
                    List<ExpandoObject> dataList = _layerDefinition.Data();
                    int dataIndex = _layerTableRowToDataIndex[rowIndex];
                    IDictionary<string, object> data = dataList[dataIndex];
                    TextBox celleditingelement = ((TextBox)e.EditingElement);
                    string newvalue = celleditingelement.Text;
                    // Column headers hold display labels, so the inverse map recovers the in-file
                    // field name used by the DataHandler.
                    string column = _layerTableColumnLabelsInvert[e.Column.Header.ToString()];
                    if (data.ContainsKey(column))
                    {
                        // The stored value is cast to string. Any exception in this block ends in
                        // the empty catch, and the edit is then not applied.
                        string oldValue = (String)data[column];
                        // Only a real change marks the definition unsaved; retyping the same text
                        // leaves the flag untouched.
                        if (newvalue != oldValue)
                        {
                            // Entries are addressed by their "rawId" field, not by their position
                            // in the data list.
                            _layerDefinition.ChangeValue((Int32)data["rawId"], column, newvalue);
                            _layerDefinitionNotSaved = true;
                        }
                    }
                    else
                    {
                        // A field the entry does not yet hold is always written, since there is no
                        // old value to compare.
                        _layerDefinition.ChangeValue((Int32)data["rawId"], column, newvalue);
                        _layerDefinitionNotSaved = true;
                    }
                    Log("Tasomäärittelyä muokattiin.");
                    // Reparses the source file against the edited layers so the info boxes and
                    // preview reflect the change, once a source file has been accepted.
                    if (!_filePathError)
                    {
                        FileChanged();
                    }
                    // The rebuild replaces the grid's ItemsSource and recreates the row-to-data
                    // map from the updated entries.
                    CreateLayersTable();
                }
            }
            catch
            {

            }
            // Blocks the UI thread for 100 ms before the grid becomes visible again.
            Thread.Sleep(100);
            LayersDataGrid.Visibility = Visibility.Visible;
        }

        #endregion
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // Returns the nested peer, which reports this window as a Window with a fixed name and
            // no children.
            return new CustomWindowAutomationPeer(this);
        }

        private string RemoveNewLineCharacetersFrom(string input)
        {
            // Removes line feeds, carriage returns and tabs; e.g. "a\r\n\tb" becomes "ab".
            string output = input.Replace("\n", String.Empty);
            output = output.Replace("\r", String.Empty);
            output = output.Replace("\t", String.Empty);
            return output;
        }
        private void AddNewLayerDefinitionRow()
        {
            LayersDataGrid.Visibility = Visibility.Hidden;
            try
            {
                // Builds a blank row in the layer file's own text syntax and lets the DataHandler
                // parse it like a row read from the file.
                var format = _layerDefinition.Format();
                var optional = format.GetDataCategory().Optional;
                string separator = format.Structure.category.data.separator;
                string spaceSeparator = " " + separator + " ";
                string row = "";
                int index = 0;
                foreach (DataColumn col in _layerTableView.Table.Columns)
                {
                    // Required fields get a "_" placeholder and optional ones stay empty, using
                    // the column position as the index into optional. Example: three columns,
                    // separator ";" and optional false,true,false give "_ ;  ; _".
                    if (!optional[index])
                    {
                        row = row + "_";
                    }
                    // The separator goes between columns only, never after the last one.
                    if (++index < _layerTableView.Table.Columns.Count)
                    {
                        row = row + spaceSeparator;
                    }
                }

                // After the row is added, the layers go to the drawer, the source file is reparsed
                // if one was accepted, and the table is rebuilt.
                _layerDefinition.AddDataPoint(row);
                _layerDefinitionNotSaved = true;
                SetLayers();
                if (!_filePathError)
                {
                    FileChanged();
                }
                CreateLayersTable();
                if (LayersDataGrid.Items.Count > 0)
                {
                    // The grid's first visual child is expected to be a Decorator that wraps the
                    // ScrollViewer. If the template differs, the casts give null and no scrolling
                    // happens.
                    Decorator decorator = VisualTreeHelper.GetChild(LayersDataGrid, 0) as Decorator;
                    if (decorator != null)
                    {
                        ScrollViewer scrollViewer = decorator.Child as ScrollViewer;
                        if (scrollViewer != null)
                        {
                            // The new entry is the last row, so scrolling to the end brings it
                            // into view.
                            scrollViewer.ScrollToEnd();
                        }
                    }
                }
            }
            catch
            {

            }
            Thread.Sleep(100);
            LayersDataGrid.Visibility = Visibility.Visible;
        }

        private void Button_Click_Close_Layers_Table_Tab(object sender, RoutedEventArgs e)
        {
            // Hides the layers tab and returns the selection to the modify tab.
            layersTabItem.Visibility = Visibility.Hidden;
            tabControl.SelectedItem = modifyTabItem;
        }
        private void Button_Click_Open_Layers_Table_Tab(object sender, RoutedEventArgs e)
        {
            // One button both opens and closes the layers tab, depending on its current
            // visibility.
            if (layersTabItem.Visibility != Visibility.Visible)
            {
                layersTabItem.Visibility = Visibility.Visible;
                tabControl.SelectedItem = layersTabItem;
            }
            else
            {
                layersTabItem.Visibility = Visibility.Hidden;
                tabControl.SelectedItem = modifyTabItem;
            }
        }

        // keydown functioning in CellEditEnding. This is to solve the fact that it wouldn't function when pressing enter
        private void layersTable_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // Marking the key handled stops the grid's own Enter or Tab handling. CommitEdit
                // then raises CellEditEnding, which applies the value.
                if (e.Key == Key.Return || e.Key == Key.Return || e.Key == Key.Tab)
                {
                    e.Handled = true;
                    LayersDataGrid.CommitEdit();
                }
            }
            catch
            {

            }
        }

        void CreateIcons()
        {
            // Two embedded base64 images are decoded into the open and close icons of the layers
            // tab buttons.
            string closeIconBase64 = @"iVBORw0KGgoAAAANSUhEUgAAAGQAAABkCAYAAABw4pVUAA
                ADFElEQVR4Xu3a4W6DMAwE4Pb9H3or0tjQBAqxfeczcX9WJHbuw3RV9371SyqBt1
                Q33cyrQcRuggZpELEExNrpCWkQsQTE2ukJaRCxBMTa6QlpELEExNqxTsjX5xzWtW
                IRwNoxZWQJdSu0vyzrYQkIbWzOaDbQY6FGOb8DXBnNgmwtuAoK3cWIVtzZWEAaBT
                AZEY8b992AuEWT9gzLwjoh+7nDGkkKMqJsaAZekNUfX6EYW5gRIKuihGNEgqyGAs
                GIBlkFBYaBAHk6ChQDBfJUFDgGEuRpKBQMNMhTUGgYDJDqKFQMFkhVFDoGE6QaSg
                oGG6QKShpGBog6SipGFogqSjpGJogaigRGNogKigyGAkg2ihSGCkgWihyGEggbRR
                JDDYSFIouhCIJGkcZQBUGhyGMog0SjlMBQB4lCKYNRAcSLUgqjCogVpRxGJZBZlJ
                IY1UDuopTFqAgyQimNURXkCmV7//8r6n+Xz/aGvFeu4UMKZ9NwDKnk2Uo2fQOl7L
                nKNv6DcjUlZc9VtvEPSD+yIJ9itk1HGPuu5W64cg1fTMZ+jv6z13aDm1fdCfzONe
                YG0AsrTchM0DPXojOe2r8KiCVgy5qp8BAXVwDxBOtZi8h7uKc6SESgEXsMg4y6QB
                kkMsjIvaKyP91HFQQRIGLPcBxFEGRwyL1DcNRAGIExaphxlECYQTFrTeGogGQElF
                FziKMAkhlMZm3Jv7IUAlHo4Rcnc0KUgpDpJQtEJoDBz8H0fOgFB79nDD/0wBek3y
                hskPQD3wBN7ZEJknrQGxDHS9J6ZYGkHXASIh2FAVIRY4eh944GoR/IMRFXS6lnQI
                JQDwKASHl8oUCehEF9fCFAnohBQ4kGeTIGBSUSZAUMOEoUyEoYUJQIkBUxYChekJ
                UxICgekMb4+6YSloUVJKwB8Bc65vYhmVhAQgozkyLWcmczC+IuSAwnq5Qro1mQ7Z
                DHgpb1WUEx65ozsga6FbSuZQaTWcuUUYeaSXZSu0EaRCwBsXZ6QhpELAGxdnpCGk
                QsAbF2ekIaRCwBsXZ6QhpELAGxdr4B+OWWZeFLSN4AAAAASUVORK5CYII=";
            string openIconBase64 = @"iVBORw0KGgoAAAANSUhEUgAAAGQAAABkCAYAAABw4
                pVUAAAC4ElEQVR4Xu2dUW6DQAxEycmSo4Wb5WZp+KiUJYA14Om65EXqR7VmsOfhb
                AROexl4lXLgUiobkhkAUuwiAAhAijlQLB06BCDFHCiWDh0CkGIOFEuHDgFIMQeKp
                UOH/Hcg9/v9mVnDS6+5KLL1M3PdozWvL9KQOyTTsMfjMbx+Tgtkqb6yQKZkp9dZg
                azVVxLIb7JnBbJVnx3I9XqNztGsj+PY/B51iKovJWMIjuqLTnl4D1ENixKe71Gqf
                lSwez2qLzo/QCKHxHWAiIa5wwHidljUB4homDscIG6HRX2AiIa5wwHidljUB4hom
                DscIG6HRX2AiIa5w7sCeb+JtrfQrXtZGfp788o6bl5fpLv71kmWWWtAsvQjA9zrf
                wIk06wlIJn6bsMjfTuQ2+2W+gh3nnC2fmSYe90OxF3At+vLe8i3G+auHyBuh0V9g
                IiGucMB4nZY1AeIaJg7HCBuh0V9gIiGucNlIJmjpFNxzPa2iLsCYbb3s9+6AWG2d
                /nNrwsQZnvXd6LDQNRRz+gBDqOk4seGo4YBZNtwOkS8IKPw6IKLjgdI5JC4DhDRM
                Hc4QNwOi/oAEQ1zhwPE7bCoDxDRMHc4QNwOi/oAEQ1zhwPE7bCo3xVIxoQhs71Jz
                0MyYEypMNubACQLxhqQTH3xHSc93D5Kmj17y2zvwQ5Jv4QQbByQ7/bin9cBgHj9l
                dUBIlvmPQAgXn9ldYDIlnkPAIjXX1kdILJl3gNkIMz2akD4u72aX9bopdnl6ITdO
                oTZ3mU0XYAw27veJ4eBMNvbmtv1AdWUCkAAEu2LXdfpkK72f54cIABp/6ELewh7S
                LGeAAhA3h3gK23b1wOberF+AQhA+JS1dQ107ZCMCUNme1u8u28uZsCYUmG2NwFIF
                ow1IJn6vbcYZnt7E5id3w6kWL2nS0feQ07nQLGCAAKQYg4US4cOAUgxB4qlQ4cAp
                JgDxdKhQwBSzIFi6dAhACnmQLF0fgBUnCSSLMZjKgAAAABJRU5ErkJggg==";
            // An invalid string here would make Convert.FromBase64String throw a FormatException
            // during construction.
            closeLayersTabButton.Source = Base64StringToImage(closeIconBase64);
            openLayersTabButton.Source = Base64StringToImage(openIconBase64);
        }
        BitmapImage Base64StringToImage(string data)
        {
            // The image is decoded from an in-memory stream between BeginInit and EndInit.
            byte[] binaryData = Convert.FromBase64String(data);
            var bi = (BitmapImage)new BitmapImage();

            bi.BeginInit();
            bi.StreamSource = new MemoryStream(binaryData);
            bi.EndInit();

            return bi;
        }
        private void layersTable_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Only the grid's delete command is acted on, and e.Handled is not set here.
                if (e.Command == DataGrid.DeleteCommand)
                {
                    var senderDataGrid = e.Source as System.Windows.Controls.Primitives.MultiSelector;
                    List<DataRowView> deleteTargets = new List<DataRowView>();
                    foreach (var target in senderDataGrid.SelectedItems)
                    {
                        try
                        {
                            // Selected items that are not DataRowView fail the cast and are
                            // skipped.
                            deleteTargets.Add((DataRowView)target);
                        }
                        catch (InvalidCastException) { }
                    }
                    List<ExpandoObject> data = _layerDefinition.Data();
                    List<int> deleteList = new List<int>(); 
                    foreach (var row in deleteTargets)
                    {
                        // Each selected row's grid position is mapped to its data index. Example:
                        // rows 0 and 2 with map {0→1, 1→2, 2→3} give deleteList [1, 3].
                        int rowIndex = LayersDataGrid.Items.IndexOf(row);
                        if (_layerTableRowToDataIndex.ContainsKey(rowIndex))
                        {
                            deleteList.Add(_layerTableRowToDataIndex[rowIndex]);
                        }
                    }

                    if (deleteList.Count > 0)
                    {
                        // The first data index to be deleted becomes the scroll target for the
                        // rebuilt table.
                        _editedIndex = deleteList[0];
                        // Entries are removed by testing each entry's IndexOf position against
                        // deleteList.
                        data.RemoveAll(x => deleteList.Contains(data.IndexOf(x)));
                        _layerDefinitionNotSaved = true;
                        // After deletion the layers go to the drawer, the table is rebuilt and the
                        // info boxes are refreshed through RefreshInfo. The source file is not
                        // reparsed here, unlike after an edit or addition.
                        SetLayers();
                        CreateLayersTable();
                        RefreshInfo();
                    }
                }
            }
            catch
            { }


        }
        private void ToggleLayerEditing()
        {
            // Leaving edit mode makes the grid read-only, hides the add button and dims the grid;
            // entering edit mode does the opposite. The grid's own new-row line stays off in both
            // modes, so new rows come only from AddNewLayerRow.
            if (_editingLayerDefinition)
            {
                LayersDataGrid.IsReadOnly = true;
                AddNewLayerRow.Visibility = Visibility.Hidden;
                LayersDataGrid.Opacity = 0.75;
                EditLayersButton.Content = "Muokkaa...";
                _editingLayerDefinition = false;
                LayersDataGrid.CanUserAddRows = false;
            }
            else
            {
                LayersDataGrid.IsReadOnly = false;
                AddNewLayerRow.Visibility = Visibility.Visible;
                LayersDataGrid.Opacity = 1;
                EditLayersButton.Content = "Lopeta muokkaus...";
                _editingLayerDefinition = true;
                LayersDataGrid.CanUserAddRows = false;
            }
        }
        private void EditLayersButtonClick(object sender, RoutedEventArgs e)
        {
            ToggleLayerEditing();
        }

        private void SaveLayersButton_Click(object sender, RoutedEventArgs e)
        {
            // Writes the exported layer definition to a .txt file the user chooses. Any exception
            // is shown in a message box, and the unsaved flag clears only when the write succeeds.
            var dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.FileName = "layers";
            dialog.DefaultExt = ".txt";
            dialog.Filter = "Text documents (.txt)|*.txt";

            bool? _result = dialog.ShowDialog();

            if (_result == true)
            {
                try
                {
                    string layerDefinitionText = _layerDefinition.Export();
                    System.IO.File.WriteAllText(dialog.FileName, layerDefinitionText);
                    _layerDefinitionNotSaved = false;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex);
                }
            }
        }

        private void readInMainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancels any cell edit still open in the layers grid as the window closes.
            LayersDataGrid.CancelEdit();
        }

        private void LayersDataGrid_PreviewMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Double clicks are marked handled at both the preview and bubble stages, so the grid
            // does not act on them.
            e.Handled = true;
        }

        private void LayersDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void LayersDataGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the second and later clicks of a click sequence are swallowed, so single clicks
            // still reach the grid.
            if (e.ClickCount > 1)
            {
                e.Handled = true;
            }
        }

        private void LayersDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each selection change waits 100 ms on the UI thread and then commits any open edit,
            // which runs CellEditEnding for it.
            e.Handled = true;
            Thread.Sleep(100);
            LayersDataGrid.CommitEdit();
        }

        private void LayersDataGrid_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // All four right-button handlers mark the event handled, so the grid does not react to
            // right clicks at either stage.
            e.Handled = true;
        }

        private void LayersDataGrid_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void LayersDataGrid_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void LayersDataGrid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void AddNewLayerRow_Click(object sender, RoutedEventArgs e)
        {
            // The flag is set after AddNewLayerDefinitionRow has already rebuilt the table, so it
            // affects the next rebuild.
            AddNewLayerDefinitionRow();
            _rowAdded = true;
        }

        /// <summary>
        /// Add missing backslash to path
        /// </summary>
        /// <param name="path">Path to check for backslash</param>
        /// <returns>Path</returns>
        string AddMissingBackslashToPath(string path) {
            // Appends a backslash only when it is missing, e.g. "sym" becomes "sym\" and "sym\"
            // stays the same. A null path would throw here.
            if (!path.EndsWith("\\"))
            {
                path += "\\";
            }
            return path;
        }

        private void OpenLayerConfigFile_Click(object sender, RoutedEventArgs e)
        {
            // Opens the current layer definition file in Notepad. Changes made there take effect
            // after RefreshLayerDefinitionTable_Click reloads the file.
            Process.Start("notepad.exe", _layerDefinitionPath);
        }
        private void RefreshLayerDefinitionTable_Click(object sender, RoutedEventArgs e)
        {
            // Reparses the layer file from disk, replacing the in-memory definition, then sends it
            // to the drawer and rebuilds the table.
            LayerDefinitionChanged();
        }

        /// <summary>
        /// Check if directory exists, log if not
        /// </summary>
        /// <param name="path">Path to directory to find</param>
        /// <returns>Boolean about the existence of path</returns>
        bool DirectoryExists(string path)
        {
            // Logs the missing directory here, so callers only need to react to the result.
            if (!Directory.Exists(path))
            {
                Log(_message[NOSUCHDIRECTORY] + path);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Check if file exists, log if not
        /// </summary>
        /// <param name="path">Path to file to find</param>
        /// <returns>Boolean about the existence of path</returns>
        bool FileExists(string path)
        {
            // Logs the missing file here, so callers only need to react to the result.
            if (!FileIO.Exists(path))
            {
                Log(_message[NOSUCHFILE] + path);
                return false;
            }
            return true;
        }
        /// <param name="message">Message to log into box</param>
        void Log(string message)
        {
            // Until InitializeComponent has run there is no log panel, so messages wait in
            // _logQueue.
            if (!_UICreated)
            {
                _logQueue.Add(message);
            }
            else
            {
                WriteLog(message);
            }
        }
        /// <summary>
        /// Construct a message box containing text  with selected attributes and contained in white or light gray box with thin padding
        /// </summary>
        /// <param name="message">Message to log into box</param>
        /// <returns>TextBlock from the constructor</returns>
        TextBlock LogRow(string message)
        {
            Color color;
            // The row colour alternates between light grey and white on each call, whatever the
            // message is.
            if (_logDark)
            {
                color = Color.FromRgb(239, 239, 239);
            }
            else
            {
                color = Color.FromRgb(255, 255, 255);
            }
            _logDark = !_logDark;
            return new TextBlock()
            {
                Text = message,
                TextWrapping = System.Windows.TextWrapping.Wrap,
                Padding = new Thickness(5),
                Background = new SolidColorBrush(color)
            };
        }
        /// <summary>
        /// Add message to LogTextBox and scroll the box to bottom
        /// </summary>
        void WriteLog(string message)
        {
            // The timestamped text goes both to _logHistory and to a new panel row.
            message = DateTime.Now.ToString(_logTimeFormat) + " : " + message;
            _logHistory.Add(message);
            logStackPanel.Children.Add(LogRow(message));
            // Once the panel holds more rows than _logMaxMessageCount, the oldest panel row and
            // the oldest history entry are removed together.
            if (logStackPanel.Children.Count > _logMaxMessageCount)
            {
                logStackPanel.Children.RemoveAt(0);
                _logHistory.RemoveAt(0);
            }
            ScrollLogToBottom();
        }

        /// <summary>
        /// Wait briefly and scroll log ScrollViewer to its end
        /// </summary>
        async void ScrollLogToBottom()
        {
            // The short delay lets layout measure the newly added row, so ExtentHeight includes
            // it. The method is async void, so WriteLog does not wait for it.
            await Task.Delay(10);
            double verticalOffset = logScrollViewer.ExtentHeight;
            logScrollViewer.ScrollToVerticalOffset(verticalOffset);
        }
        /// <summary>
        /// Get environment variable from machine
        /// </summary>
        /// <param name="name">Name of environment variable, e.g. path</param>
        /// <returns>Variable value</returns>
        string GetEnvironmentVariable(string name)
        {
            // Unset variables come back from the framework call as null. The empty string is
            // returned only when an exception was caught and logged.
            string variable = "";
            try
            {
                variable = Environment.GetEnvironmentVariable(name);
            }
            catch (ArgumentNullException e)
            {
                Log(_message[ENVVARNULLERR] + " : " + e);
            }
            catch (SecurityException e)
            {
                Log(_message[ENVVARSECERR] + " : " + e);
            }
            return variable;
        }

        string DrawAxes()
        {
            // Requires a selected ComboBoxItem. Its content text is passed to the drawer as the
            // axis setting when drawing or saving.
            return ((ComboBoxItem)drawAxes.SelectedItem).Content.ToString();
        }


        #region DRAWING_FUNCTIONS
        /// <summary>
        /// Create field file definitions object
        /// </summary>
        void CreateLayerDefinition()
        {
            // Requires the "layers" format to be loaded; without it the dictionary lookup throws
            // KeyNotFoundException.
            _layerDefinition = new DataHandler(_dataStructure[ACL], _layerDefinitionPath);
            var errors = _layerDefinition.GetErrors();
            // Any parse error marks the layer definition invalid, which blocks drawing through
            // SafeToDraw; each error is logged on its own line.
            if (errors.Count > 0)
            {
                Log(_message[ACLINVALID] + _layerDefinitionPath);
                foreach (var error in errors)
                {
                    Log(_message[ACLERRMSG] + error);
                }
                _layerDefinitionPathError = true;
            }
            else
            {
                Log(_message[ACLVALID] + _layerDefinitionPath);
                _layerDefinitionPathError = false;
            }

        }
        void SetLayers()
        {
            // The drawer receives the "acad" export of the current definition, so this must run
            // again after every change.
            _drawer.SetLayers(_layerDefinition.Export("acad"));
        }

        /// <summary>
        /// Check paths, read file and print info data
        /// </summary>
        void FileChanged()
        {
            // Callers reach this only after the source path passed its check. The flag is cleared
            // first so that the later checks in this run accept the path.
            _filePathError = false;
            SetLayers();
            // The source is parsed with the "gt" format, which must have been loaded at start-up.
            DataHandler data = new DataHandler(_dataStructure[GT], _filePath);
            List<string> errors = data.GetErrors();
            foreach (string error in errors)
            {
                Log(error);
            }
            if (errors.Count > 0)
            {
                _fileError = true;
            }
            else
            {
                _fileError = false;
            }


            // The same error list goes to the drawer, alongside the "acad" export of the parsed
            // data.
            _drawer.SetErrors(data.GetErrors());
            _drawer.SetData(data.Export("acad"));
            // The save path sits next to the source, e.g. "survey\site.txt" becomes
            // "survey\site.dwg".
            string fileName = Path.GetFileName(_filePath);
            fileName = Path.ChangeExtension(fileName, DWGEXTENSION);
            _savePath = Path.GetDirectoryName(_filePath) + "\\" + fileName;
            saveFileTextBox.Text = _savePath;
            PrintAllInfo();
            // _dataIsSet must be true before GetCheckedCheckboxes runs, or that call returns
            // without setting filters or drawing the preview.
            _dataIsSet = true;
            GetCheckedCheckboxes();
        }

        void LayerDefinitionChanged()
        {
            // Reparses, sends the result to the drawer and rebuilds the grid, in that order, so
            // the table shows what the drawer now holds.
            CreateLayerDefinition();
            SetLayers();
            CreateLayersTable();
        }

        #endregion
        #region LAYER_TABLE_INTERACTION
        /// <summary>
        /// Create table data from the current dataStructure or error if none is available
        /// </summary>
        void CreateLayersTable()
        {
            if (_layerDefinition == null)
            {
                return;
            }
            // The grid's automation peer drops its cached children before the new table is
            // attached.
            AutomationPeer peer = UIElementAutomationPeer.FromElement(LayersDataGrid);
            if (peer != null)
            {
                peer.ResetChildrenCache();
            }

            // dictionaries for output row number -> _layerDefinition.Data() index of output row, labelling
            _layerTableRowToDataIndex = new Dictionary<int, int>();
            _layerTableColumnLabels = new Dictionary<string, string>();
            _layerTableColumnLabelsInvert = new Dictionary<string, string>();

            _layerDataTable = new DataTable();
            RowFormat format = _layerDefinition.Format();
            string[] inFileLabels = format.Structure.category.data.field.label;
            List<ExpandoObject> labelInfo = _layerDefinition.Export("finnishLabelsForDataGrid");
            // Display labels come from the "output" array of the first element of this special
            // export and are matched to in-file labels by position. The array must be at least as
            // long as the label list.
            string[] finnishLabels = (string[])((IDictionary<string, object>)labelInfo[0])["output"];

            // create columns by getting nice labels from data file
            for (int i = 0; i < inFileLabels.Length; i++)
            {
                string nonCodeLabel = finnishLabels[i];
                string inFileLabel = inFileLabels[i];
                _layerTableColumnLabels[inFileLabel] = nonCodeLabel;
                _layerTableColumnLabelsInvert[nonCodeLabel] = inFileLabel;
                // use nice label to name columns
                DataColumn col = new DataColumn(nonCodeLabel);
                _layerDataTable.Columns.Add(col);
            }

            // add data in columns
            List<ExpandoObject> dataObject = _layerDefinition.Data();
            int dataObjectIndex = 0, outputIndex = 0;
            foreach (dynamic row in dataObject)
            {
                // Only entries in the "data" category become rows. Example: data list [header,
                // data, data] gives grid rows 0 and 1, mapped to indices 1 and 2.
                if (row.category.Name == "data")
                {
                    DataRow newRow = _layerDataTable.NewRow();
                    foreach (var column in row)
                    {
                        try
                        {
                            // A field without a label mapping makes the lookup throw, and the
                            // empty catch skips that field.
                            var name = _layerTableColumnLabels[column.Key];
                            var value = column.Value;
                            newRow[name] = value;
                        }
                        catch
                        {

                        }
                    }
                    _layerDataTable.Rows.Add(newRow);
                    _layerTableRowToDataIndex.Add(outputIndex++, dataObjectIndex);
                }
                // Advances for every entry, row or not, so it always equals the entry's position
                // in the data list.
                dataObjectIndex++;
            }

            // make table available to show
            _layerTableView = new DataView(_layerDataTable);
            LayersDataGrid.ItemsSource = _layerTableView;
            if (!_rowAdded)
            {
                LayersDataGrid.UpdateLayout();
                // The bounds check prevents scrolling to an index past the rebuilt table, e.g.
                // after the last rows were deleted.
                if (_editedIndex >= 0 && _editedIndex < LayersDataGrid.Items.Count)
                {
                    LayersDataGrid.ScrollIntoView(LayersDataGrid.Items[_editedIndex]);
                }
            }
            else
            {
                _rowAdded = false;
            }
            PrintAllInfo();
        }
        #endregion
        /// <summary>
        /// Print all information from FileDrawerClass
        /// </summary>
        void PrintAllInfo()
        {
            // Info boxes are filled only when no error flag is set. Passing false keeps the check
            // silent and leaves the selected tab unchanged.
            if (SafeToDraw(false))
            {
                PrintInfo(InfoFile, _drawer.GetInfo("file"));
                PrintInfo(InfoCoding, _drawer.GetInfo("layers"));
                PrintInfo(InfoSymbols, _drawer.GetInfo("symbols"));
                PrintInfo(InfoErrors, _drawer.GetInfo("errors"));
                PrintInfo(InfoFinal, _drawer.GetInfo("final"));
            }
        }

        /// <summary>
        /// Clear target and print all lines given in printInfo to it
        /// </summary>
        /// <param name="target">Target TextBlock to print to</param>
        /// <param name="infoList">List of test lines to print</param>
        async void PrintInfo(TextBlock target, List<string> infoList)
        {
            // The box is cleared, then cleared again after a 50 ms wait, so text added by an
            // overlapping call during the wait is dropped and lines are not doubled. Each line
            // ends with "\n".
            target.Text = "";
            await Task.Delay(50);
            target.Text = "";
            foreach (string message in infoList)
            {
                target.Text = target.Text + message + "\n";
            }
        }

        /// <summary>
        /// Determine which checkboxes are checked and add them to drawer filters
        /// </summary>
        void GetCheckedCheckboxes()
        {
            if (_dataIsSet)
            {
                // Filter keys are the surface codes "1", "2" and "9". Each is true only when its
                // checkbox is checked; unchecked and indeterminate both give false.
                Dictionary<string, bool> filter = new Dictionary<string, bool>();
                filter.Clear();
                filter["1"] = surface1Checkbox.IsChecked == true;
                filter["2"] = surface2Checkbox.IsChecked == true;
                filter["9"] = surface9Checkbox.IsChecked == true;
                _drawer.SetFilter(filter);
                PrintAllInfo();
                try
                {
                    // Any exception from drawing the preview is swallowed, so the filter update
                    // still completes.
                    DrawPreview(previewImage);
                }
                catch (Exception)
                {
                }

            }
        }

        /// <summary>
        /// Refresh data box, force filter recheck in order to update surface availability boxes
        /// </summary>
        void RefreshInfo()
        {
            // The drawer recomputes its state first, and then the info boxes are rewritten from
            // it.
            _drawer.Refresh();
            PrintAllInfo();
        }

        /// <summary>
        /// Check if any path or the file has errors, in case of errors, log problems as appropriate
        /// </summary>
        /// <param name="log">Boolean about whether to log errors</param>
        /// <returns>Boolean about safety of drawing</returns>
        bool SafeToDraw(bool log = true)
        {
            // Any one of the four flags blocks drawing. With log true, each reason is logged and
            // the log tab is selected so the user sees why.
            if (_filePathError || _layerDefinitionPathError || _symbolsPathError || _fileError)
            {
                if (log)
                {
                    Log(_message[UNSAFETODRAW]);
                    if (_filePathError)
                    {
                        Log(_message[FILEPATHERR]);
                    }
                    if (_layerDefinitionPathError)
                    {
                        Log(_message[ACLPATHERR]);
                    }
                    if (_symbolsPathError)
                    {
                        Log(_message[SYMPATHERR]);
                    }
                    if (_fileError)
                    {
                        Log(_message[FILEGENERR]);
                    }
                    tabControl.SelectedItem = LogTab;
                }
                return false;
            }
            else
            {
                return true;
            }
        }


        #region EVENT_HANDLING

        /// <summary>
        /// Refresh info button trigger
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void RefreshInfoClick(Object sender, RoutedEventArgs args)
        {
            Log(_message[INFOBOXUPDATE]);
            // The log message is written every time, but the refresh runs only once a source path
            // has been accepted.
            if (!_filePathError)
            {
                RefreshInfo();
            }
        }
        /// <summary>
        /// Close Window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void CloseButton_Click(Object sender, RoutedEventArgs args)
        {
            // Cancels any open cell edit before the window closes.
            LayersDataGrid.CancelEdit();
            Close();
        }

        /// <summary>
        /// Confirm drawing and perform drawing if it's safe
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void DrawButton_Click(Object sender, RoutedEventArgs args)
        {
            if (SafeToDraw(true))
            {
                // An unsaved layer definition does not block drawing; the user confirms with OK or
                // cancels.
                if (_layerDefinitionNotSaved)
                {
                    var result = MessageBox.Show("Muokattua tasomäärittelyä ei ole tallennettu, haluatko jatkaa tallentamatta?", "Tasomäärittely", MessageBoxButton.OKCancel);
                    if (result != MessageBoxResult.OK)
                    {
                        return;
                    }
                }

                // Passes false, unlike the save handlers, which pass true and keep the returned
                // Document to save it. The window closes after drawing.
                _drawer.CreateLayersAndDrawing(false, DrawAxes());
                Close();
            }
        }

        /// <summary>
        /// Allow user to search file with dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void BrowseFileButton_Click(Object sender, RoutedEventArgs args)
        {
            using (var dialog = new System.Windows.Forms.OpenFileDialog())
            {
                dialog.Multiselect = false;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The field is assigned before the text box, because setting the text raises
                    // FilePath_Changed, which reads _filePath.
                    _filePath = dialog.FileName;
                    selectFileTextBox.Text = _filePath;
                }
            }
        }

        /// <summary>
        /// Sets filepath as given in textbox when the textbox's contents change
        /// </summary>
        /// <param name="sender">Trigger object</param>
        /// <param name="args"></param>
        void FilePath_Changed(Object sender, System.Windows.Controls.TextChangedEventArgs args)
        {
            // Validates the _filePath field rather than the text box content. An existing file
            // starts a full parse through FileChanged; a missing one only sets the error flag.
            Log(_message[FILEPATHCHANGED] + _filePath);
            if (FileExists(_filePath))
            {
                _filePathError = false;
                FileChanged();
            }
            else
            {
                _filePathError = true;
            }
        }
        /// <summary>
        /// Allow user to search layerDefinition file with dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void BrowseLayerDefinitionButton_Click(Object sender, RoutedEventArgs args)
        {
            using (var dialog = new System.Windows.Forms.OpenFileDialog())
            {
                dialog.Multiselect = false;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Same order as for the source file: LayerDefinitionPath_Changed reads
                    // _layerDefinitionPath, so the field is set before the box.
                    _layerDefinitionPath = dialog.FileName;
                    layerDefinitionPathTextBox.Text = _layerDefinitionPath;
                }
            }
        }
        /// <summary>
        /// Allow user to select a symbol folder with a dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void BrowseSymbolsButton_Click(Object sender, RoutedEventArgs args)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                System.Windows.Forms.DialogResult result = dialog.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    // A folder from the dialog gets the same trailing backslash as the start-up
                    // path.
                    _symbolsPath = AddMissingBackslashToPath(dialog.SelectedPath);
                    symbolsPathTextBox.Text = _symbolsPath;
                }
            }
        }

        /// <summary>
        /// Sets symbols folder as given in textbox when the textbox's contents change
        /// </summary>
        /// <param name="sender">Trigger object</param>
        /// <param name="args"></param>
        void SymbolsPath_Changed(Object sender, System.Windows.Controls.TextChangedEventArgs args)
        {
            // Ignored until the constructor finishes, since the constructor itself fills this box.
            if (_UIReady)
            {
                Log(_message[SYMBOLSPATHCHANGED] + _symbolsPath);
                if (DirectoryExists(_symbolsPath))
                {
                    _symbolsPathError = false;
                    // A valid folder goes to the drawer, and RefreshInfo then updates the info
                    // boxes against it.
                    _drawer.SetSymbols(_symbolsPath);
                    RefreshInfo();
                }
                else
                {
                    _symbolsPathError = true;
                }
            }
        }
        /// <summary>
        /// Sets layerDefinition file as given in textbox when the textbox's contents change
        /// </summary>
        /// <param name="sender">Trigger object</param>
        /// <param name="args"></param>
        void LayerDefinitionPath_Changed(Object sender, System.Windows.Controls.TextChangedEventArgs args)
        {
            if (_UIReady)
            {
                Log(_message[ACLPATHCHANGED] + _layerDefinitionPath);
                // Existing file: reparsed, sent to the drawer and shown in the grid, then the info
                // boxes are refreshed. A missing file only sets the error flag.
                if (FileExists(_layerDefinitionPath))
                {
                    _layerDefinitionPathError = false;
                    LayerDefinitionChanged();
                    RefreshInfo();
                }
                else
                {
                    _layerDefinitionPathError = true;
                }
            }
        }
        /// <summary>
        /// Determine filters based on checkboxes and set data as filtered 
        /// </summary>
        void Surface1Checkbox_Checked(Object sender, RoutedEventArgs args)
        {
            // All three checkboxes share GetCheckedCheckboxes, which rereads every box rather than
            // only the one that changed.
            GetCheckedCheckboxes();
        }
        /// <summary>
        /// Determine filters based on checkboxes and set data as filtered 
        /// </summary>
        void Surface2Checkbox_Checked(Object sender, RoutedEventArgs args)
        {
            GetCheckedCheckboxes();
        }
        /// <summary>
        /// Determine filters based on checkboxes and set data as filtered 
        /// </summary>
        void Surface9Checkbox_Checked(Object sender, RoutedEventArgs args)
        {
            GetCheckedCheckboxes();
        }
        /// <summary>
        /// Save to existing path
        /// </summary>
        /// <param name="sender">Object trigger</param>
        /// <param name="args"></param>
        void SaveButton_Click(Object sender, RoutedEventArgs args)
        {
            if (SafeToDraw(true))
            {
                // Builds the drawing document and saves it to the _savePath derived in
                // FileChanged; Activate brings this window back to the front.
                Document doc = _drawer.CreateLayersAndDrawing(true, DrawAxes());
                _drawer.SaveDrawing(_savePath, doc);
                Activate();
            }
        }
        /// <summary>
        /// Save as
        /// </summary>
        void SaveAsButton_Click(Object sender, RoutedEventArgs args)
        {
            if (SafeToDraw(true))
            {
                // Same steps as SaveButton_Click, but the target .dwg path comes from a dialog;
                // nothing is built if the dialog is cancelled.
                var saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                saveFileDialog.Filter = "DWG (*.dwg)|*.dwg";
                saveFileDialog.FilterIndex = 1;
                saveFileDialog.RestoreDirectory = true;
                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Document doc = _drawer.CreateLayersAndDrawing(true, DrawAxes());
                    _drawer.SaveDrawing(saveFileDialog.FileName, doc);
                    Activate();
                }
            }
        }
        /// <summary>
        /// Copy log to clipboard
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void CopyLog_Click(Object sender, RoutedEventArgs args)
        {
            string text = "";
            foreach(string message in _logHistory)
            {
                // Each history line is followed by "\n", including the last one.
                text = text + message + "\n";
            }
            Clipboard.SetText(text);
        }

        void DrawPreview(Image target)
        {
            // Scales the drawer's preview points and lines uniformly into the target image, with a
            // margin, and marks the minimum and maximum extents with small crosses and labels. The
            // result is rendered into a bitmap that replaces the image source.
            List<Dictionary<string, double>> points = _drawer.GetPreviewPoints();
            Dictionary<string, double> extents = _drawer.GetExtents();
            List<Dictionary<string, double>> lines = _drawer.GetPreviewLines();
            double margin = 15;
            double textSize = 10;
            // Local helper that builds grey Verdana labels at textSize, using a fixed "en-us"
            // culture and a pixels-per-dip of 1.
            FormattedText Text(string text)
            {
                return new FormattedText(
                    text,
                    CultureInfo.GetCultureInfo("en-us"),
                    FlowDirection.LeftToRight,
                    new Typeface("Verdana"),
                    textSize,
                    Brushes.Gray,
                    1);
            }
            double axisEnd = 5;
            double minX = extents["minX"];
            double minY = extents["minY"];
            double maxX = extents["maxX"];
            double maxY = extents["maxY"];
            double drawingLengthX = maxX - minX;
            double drawingLengthY = maxY - minY;
            // The drawing area is the target size minus the margin on each side; e.g. 300×200
            // gives 270×170.
            double areaDimensionX = target.Width - margin * 2;
            double areaDimensionY = target.Height - margin * 2;
            // These are the X and Y fit ratios, and the smaller one is used so both directions fit
            // at one scale. Example: lengths 100 and 50 give 2.7 and 3.4, so 2.7 is used. A zero X
            // length gives an infinite X ratio, so the Y ratio is chosen.
            double scalingFactorNoMargin = areaDimensionX / drawingLengthX;
            double scalingFactorWithMargin = areaDimensionY / drawingLengthY;
            double scalingFactor = scalingFactorNoMargin < scalingFactorWithMargin ? scalingFactorNoMargin : scalingFactorWithMargin;
            // Offsets are the area centres plus the margin; for 300×200 they are 150 and 100.
            double offsetX = areaDimensionX / 2 + margin;
            double offsetY = areaDimensionY / 2 + margin;
            DrawingVisual drawingVisual = new DrawingVisual();
            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                // Bind x and y preview axes
                Pen blackPen = new Pen(Brushes.Black, 1);
                Pen grayPen = new Pen(Brushes.Gray, 1);
                // Pens are frozen before use in the drawing context.
                blackPen.Freeze();
                grayPen.Freeze();
                FormattedText formattedMinX = Text(minX.ToString());
                FormattedText formattedMinY = Text(minY.ToString());
                FormattedText formattedMaxX = Text(maxX.ToString());
                FormattedText formattedMaxY = Text(maxY.ToString());
                FormattedText formattedText = Text("x");
                double textWidthMinX = formattedMinX.WidthIncludingTrailingWhitespace;
                double textWidthMinY = formattedMinY.WidthIncludingTrailingWhitespace;
                double textWidthMaxX = formattedMaxX.WidthIncludingTrailingWhitespace;
                double textWidthMaxY = formattedMaxY.WidthIncludingTrailingWhitespace;
                // These are the screen positions of minX and of maxY. With the example above, minX
                // maps to 15 and maxY to 32.5, so the first cross marks the top-left corner.
                double previewXAxisY = -drawingLengthX / 2 * scalingFactor + offsetX;
                double previewYAxisX = (minY - maxY) / 2 * scalingFactor + offsetY;
                // Mirrored through the image size to give the positions of minY and maxX (167.5
                // and 285 in the example), which place the second cross at the bottom-right
                // corner.
                double previewXAxisYInverse = areaDimensionY + margin * 2 - previewYAxisX;
                double previewYAxisXInverse = areaDimensionX + margin * 2 - previewXAxisY;
                drawingContext.DrawLine(grayPen, new System.Windows.Point(previewXAxisY - axisEnd, previewYAxisX), new System.Windows.Point(previewXAxisY + axisEnd, previewYAxisX));
                drawingContext.DrawLine(grayPen, new System.Windows.Point(previewXAxisY, previewYAxisX - axisEnd), new System.Windows.Point(previewXAxisY, previewYAxisX + axisEnd));
                drawingContext.DrawLine(grayPen, new System.Windows.Point(previewYAxisXInverse - axisEnd, previewXAxisYInverse), new System.Windows.Point(previewYAxisXInverse + axisEnd, previewXAxisYInverse));
                drawingContext.DrawLine(grayPen, new System.Windows.Point(previewYAxisXInverse, previewXAxisYInverse - axisEnd), new System.Windows.Point(previewYAxisXInverse, previewXAxisYInverse + axisEnd));

                // Bind draing points and lines
                foreach (Dictionary<string, double> point in points)
                {
                    // Points are centred on the drawing's midpoint and scaled. In the example, x =
                    // minX gives 15 and x = maxX gives 285.
                    double posX = (point["x"] - minX - drawingLengthX / 2) * scalingFactor + offsetX;
                    // Y is flipped so larger values are drawn higher. In the example, maxY gives
                    // 32.5 and minY gives 167.5.
                    double posY = (minY - point["y"] + drawingLengthY / 2) * scalingFactor + offsetY;
                    drawingContext.DrawEllipse(Brushes.Black, null, new System.Windows.Point(posX, posY), 1, 1);
                }
                foreach (Dictionary<string, double> line in lines)
                {
                    double startX = (line["startX"] - minX - drawingLengthX / 2) * scalingFactor + offsetX;
                    double startY = (minY - line["startY"] + drawingLengthY / 2) * scalingFactor + offsetY;
                    double endX = (line["endX"] - minX - drawingLengthX / 2) * scalingFactor + offsetX;
                    double endY = (minY - line["endY"] + drawingLengthY / 2) * scalingFactor + offsetY;
                    drawingContext.DrawLine(blackPen, new System.Windows.Point(startX, startY), new System.Windows.Point(endX, endY));
                }

                // Bind axes texts
                drawingContext.DrawText(formattedMaxY, new System.Windows.Point(previewXAxisY + axisEnd, previewYAxisX - textSize - axisEnd));
                drawingContext.DrawText(formattedMinY, new System.Windows.Point(previewYAxisXInverse - axisEnd - textWidthMinY, previewXAxisYInverse + axisEnd));
                RotateTransform rotateTransform = new RotateTransform();
                rotateTransform.Angle = 90;
                // The X labels are drawn under a 90-degree rotation, so their positions are given
                // in rotated coordinates, with the former X coordinate negated.
                drawingContext.PushTransform(rotateTransform);
                drawingContext.DrawText(formattedMinX, new System.Windows.Point(axisEnd + previewYAxisX, -(previewXAxisY - axisEnd)));
                drawingContext.DrawText(formattedMaxX, new System.Windows.Point(previewXAxisYInverse - axisEnd - textWidthMaxX, -previewYAxisXInverse - axisEnd - textSize));
                drawingContext.Pop();
            }
            // The bitmap matches the target's width and height at 96 DPI, truncated to whole
            // pixels.
            RenderTargetBitmap bitmapSource = new RenderTargetBitmap((int)(areaDimensionX + margin * 2), (int)(areaDimensionY + margin * 2), 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
            bitmapSource.Render(drawingVisual);
            target.Source = bitmapSource;
        }

        #endregion

        // Custom AutomationPeer class to set AutomationControlType for the windows
        public class CustomWindowAutomationPeer : System.Windows.Automation.Peers.FrameworkElementAutomationPeer
        {
            /// <summary>
            /// Peer that OnCreateAutomationPeer returns for this window; it only passes the owner
            /// to the base class.
            /// </summary>
            public CustomWindowAutomationPeer(System.Windows.FrameworkElement owner)
                : base(owner)
            {
            }

            protected override string GetNameCore()
            {
                // Every window using this peer reports the same fixed automation name.
                return "CustomWindowAutomationPeer";
            }

            protected override System.Windows.Automation.Peers.AutomationControlType GetAutomationControlTypeCore()
            {
                // Reports the element as a Window control type.
                return AutomationControlType.Window;
            }

            protected override List<AutomationPeer> GetChildrenCore()
            {
                // An empty list means UI Automation sees no child elements under the window
                // through this peer.
                return new List<AutomationPeer>(); // No child elements in your case
            }
        }
    }
}
