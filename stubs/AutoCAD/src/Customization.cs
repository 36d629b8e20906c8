// Stand-in for the CAD host's menu customization (Autodesk.AutoCAD.Customization). A menu file in
// the stand-in's plain form is a text file: its first line "MENUGROUP=name", then, for a main menu,
// one "PARTIAL=path" line per partial menu loaded into it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.AutoCAD.Customization
{
    public class PartialCuiFileCollection : IEnumerable
    {
        private readonly List<string> paths;

        internal PartialCuiFileCollection(List<string> paths) { this.paths = paths; }

        public bool Contains(string path) => paths.Any(p => string.Equals(p, path, StringComparison.OrdinalIgnoreCase));
        public IEnumerator GetEnumerator() => paths.ToList().GetEnumerator();
    }

    public class CustomizationSection
    {
        private readonly List<string> partials = new List<string>();


        /// <summary>Reads a menu file; a main menu that does not exist yet is empty.</summary>
        public CustomizationSection(string fileName)
        {
            CUIFileName = fileName;
            MenuGroupName = Path.GetFileNameWithoutExtension(fileName);
            if (!File.Exists(fileName)) return;
            foreach (var line in File.ReadAllLines(fileName))
            {
                if (line.StartsWith("MENUGROUP=")) MenuGroupName = line.Substring(10);
                else if (line.StartsWith("PARTIAL=")) partials.Add(line.Substring(8));
            }
        }

        public string CUIFileName { get; }
        public string MenuGroupName { get; set; }
        public PartialCuiFileCollection PartialCuiFiles => new PartialCuiFileCollection(partials);

        public bool AddPartialMenu(string fileName)
        {
            if (partials.Any(p => string.Equals(p, fileName, StringComparison.OrdinalIgnoreCase))) return false;
            partials.Add(fileName);
            return true;
        }

        public bool RemovePartialMenu(string fileName, string menuGroupName) =>
            partials.RemoveAll(p => string.Equals(p, fileName, StringComparison.OrdinalIgnoreCase)) > 0;

        public bool Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(CUIFileName)));
            File.WriteAllLines(CUIFileName, new[] { "MENUGROUP=" + MenuGroupName }.Concat(partials.Select(p => "PARTIAL=" + p)));
            return true;
        }
    }
}
