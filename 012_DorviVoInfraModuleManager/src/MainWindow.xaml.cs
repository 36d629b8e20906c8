/*
 * Lists each value-pack module as a checkbox ticked from its loaded state, and on OK copies the
 * ticks back to modules matched by license name, then saves.
 */
using System.Windows;
using System.Windows.Controls;

namespace DorviVoInfraModuleManager {
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window {
		public MainWindow() {
			InitializeComponent();
		}

		private void MainWindow_Loaded(object sender, RoutedEventArgs e) {
			RaldaLia.ModuleManager.ReadModuleStatus();
			foreach(RaldaLia.ValuePackModule module in RaldaLia.ModuleManager.ValuePackModules) {
				CheckBox checkBox = new CheckBox();
				checkBox.IsChecked = module.IsLoaded;
				checkBox.Content = module.LicenseName;
				StackPanelModules.Children.Add(checkBox);
			}
		}

		private void ButtonOk_Click(object sender, RoutedEventArgs e) {
			foreach(CheckBox checkBoxModule in StackPanelModules.Children) {
				// Find returns the first module whose license name equals the checkbox text, so a
				// duplicate name only updates that first module.
				RaldaLia.ValuePackModule module = RaldaLia.ModuleManager.ValuePackModules.Find(x => x.LicenseName == checkBoxModule.Content.ToString());
				if(module != null) {
					// An indeterminate checkbox counts as not loaded.
					module.IsLoaded = checkBoxModule.IsChecked ?? false;
				}
			}
			RaldaLia.ModuleManager.WriteModuleStatus();
			Close();
		}

		private void buttonCancel_Click(object sender, RoutedEventArgs e) {
			// Closes without saving any checkbox changes.
			Close();
		}
	}
}
