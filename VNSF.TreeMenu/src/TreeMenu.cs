using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.Windows;

namespace VNSF.TreeMenu {

    /// <summary>
    /// A menu read from menu file rows: "|windowTitle=title" names the window, and every other row
    /// is "folder\...\name|icon=n|mode=text|command=macro|tooltip=text", the path split at '\';
    /// an item keeps its command and tooltip.
    /// </summary>
    public class TreeMenu {
        public string WindowTitle = "";
        public List<TreeMenuItem> Items = new List<TreeMenuItem>();

        public static TreeMenu Read(TextReader reader) {
            TreeMenu menu = new TreeMenu();
            string row;
            while ((row = reader.ReadLine()) != null) {
                if (row.Trim() == "")
                    continue;
                string[] parts = row.Split('|');
                if (parts[0] == "") {
                    foreach (string part in parts)
                        if (part.StartsWith("windowTitle="))
                            menu.WindowTitle = part.Substring("windowTitle=".Length);
                    continue;
                }
                // Folders are made on first use; the last part of the path is the item.
                string[] path = parts[0].Split('\\');
                List<TreeMenuItem> items = menu.Items;
                for (int i = 0; i < path.Length - 1; i++) {
                    TreeMenuItem folder = items.Find(x => x.Name == path[i] && x.Command == null);
                    if (folder == null)
                        items.Add(folder = new TreeMenuItem { Name = path[i] });
                    items = folder.Items;
                }
                TreeMenuItem item = new TreeMenuItem { Name = path[path.Length - 1], Command = "" };
                for (int i = 1; i < parts.Length; i++) {
                    int eq = parts[i].IndexOf('=');
                    string key = eq < 0 ? parts[i] : parts[i].Substring(0, eq), value = eq < 0 ? "" : parts[i].Substring(eq + 1);
                    if (key == "command") item.Command = value;
                    else if (key == "tooltip") item.ToolTip = value.Replace("\\n", "\n");
                }
                items.Add(item);
            }
            return menu;
        }
    }

    /// <summary>A folder (Command null, holding Items) or an item with its command macro.</summary>
    public class TreeMenuItem {
        public string Name;
        public string Command;
        public string ToolTip = "";
        public List<TreeMenuItem> Items = new List<TreeMenuItem>();
    }

    /// <summary>Runs the commands chosen in a tree menu: queues the macro on the active drawing's command line.</summary>
    public abstract class TreeMenuHandler {
        public virtual void ExecuteCommand(string command) {
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            doc?.SendStringToExecute(command + "\n", true, false, true);
        }
    }

    /// <summary>The palette window of a tree menu, one per window title, filled anew each time it is shown.</summary>
    public static class TreeMenuPalette {
        static Dictionary<string, TreeView> trees = new Dictionary<string, TreeView>();
        static Dictionary<string, PaletteSet> palettes = new Dictionary<string, PaletteSet>();

        public static void ShowTreeMenu(TreeMenu menu, TreeMenuHandler handler) {
            TreeView tree;
            if (!trees.TryGetValue(menu.WindowTitle, out tree)) {
                tree = new TreeView { ShowNodeToolTips = true };
                PaletteSet palette = new PaletteSet(menu.WindowTitle) { Dock = DockSides.Left };
                palette.Add(menu.WindowTitle, tree);
                trees[menu.WindowTitle] = tree;
                palettes[menu.WindowTitle] = palette;
            }
            tree.Tag = handler;
            tree.AfterSelect -= TreeAfterSelect;
            tree.AfterSelect += TreeAfterSelect;
            tree.BeginUpdate();
            tree.Nodes.Clear();
            AddNodes(tree.Nodes, menu.Items);
            tree.EndUpdate();
            palettes[menu.WindowTitle].Visible = true;
        }

        static void AddNodes(TreeNodeCollection nodes, List<TreeMenuItem> items) {
            foreach (TreeMenuItem item in items) {
                TreeNode node = nodes.Add(item.Name);
                node.Tag = item;
                node.ToolTipText = item.ToolTip;
                AddNodes(node.Nodes, item.Items);
            }
        }

        // A chosen item with a command hands it to the menu's handler.
        static void TreeAfterSelect(object sender, TreeViewEventArgs e) {
            TreeMenuItem item = e.Node?.Tag as TreeMenuItem;
            TreeMenuHandler handler = ((TreeView)sender).Tag as TreeMenuHandler;
            if (item != null && !string.IsNullOrEmpty(item.Command) && handler != null)
                handler.ExecuteCommand(item.Command);
        }
    }
}
