using System.Windows;

namespace DorviVoInfraModuleManager {
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application {
	}
}
