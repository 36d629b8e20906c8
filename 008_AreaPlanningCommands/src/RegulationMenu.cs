using System.IO;
using System.Text;
using AreaPlanningRegulations;
using VNSF.TreeMenu;

namespace AreaPlanningCommands {
    /// <summary>
    /// The regulation menu: the menu file of regDb's plan type in the user directory, as
    /// RegulationDatabase.WriteRegulationsFile writes it; a chosen regulation's macro is queued.
    /// </summary>
    public class RegulationMenu : TreeMenuHandler {
        public RegulationDatabase regDb;

        /// <summary>The menu, or null when the file has not been fetched yet.</summary>
        public TreeMenu ReadListFromFile() {
            string file = Path.Combine(RegulationDatabase.FindUserDirectory(), regDb.regulationMenuFileName);
            if (!File.Exists(file))
                return null;
            using (StreamReader reader = new StreamReader(file, Encoding.GetEncoding(1252)))
                return TreeMenu.Read(reader);
        }
    }
}
