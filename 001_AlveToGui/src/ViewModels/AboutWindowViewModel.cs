/*
 * Collects the version strings shown in an about window: the launcher and connector versions come
 * from their assembly names, and the GUI and UjApi versions come from the updater's product
 * entries.
 */
using AlveTo.Connector;
using AlveTo.GameLauncher;

namespace AlveTo.Gui.ViewModels
{
	internal class AboutWindowViewModel
	{
		public AboutWindowViewModel()
		{
			LauncherVersion = GameLauncher.GameLauncher.GetAssembly().GetName().Version.ToString();
			ConnectorVersion = Connector.Connector.GetAssembly().GetName().Version.ToString();
			GuiVersion = Services.Updater.ConnectorProduct.Version;
			UjApiVersion = Services.Updater.UjApiProduct.Version;
		}

		public string GuiVersion { get; }

		public string LauncherVersion { get; }

		public string ConnectorVersion { get; }

		public string UjApiVersion { get; }

		public bool IsDebug { get; }
	}
}
