/*
 * Keeps an observable list of LAN games in step with the connector. When the connector becomes
 * ready, the list is rebuilt from ConnectorService.Games, and when it stops being ready, the list
 * is cleared. Added and Removed game messages change single entries. When App.Current is null, no
 * handlers are registered and the list stays empty.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Messaging;
using AlveTo.Connector.Models;
using AlveTo.Connector.Models.Lan;
using AlveTo.Gui.ViewModel;
using AlveTo.Gui.Models.Messages;

namespace AlveTo.Gui.ViewModels
{
	internal class GameListViewModel
	{
		public GameListViewModel()
		{
			Games = new ObservableCollection<GameListGameViewModel>();
			if (App.Current != null)
			{
				App.Current.ApplicationMessenger.Register<ConnectorReadyStateMessage>(this, (_, message) =>
				{
					if (message.NewState)
						SyncGames();
					else
						Games.Clear();
				});
				App.Current.ApplicationMessenger.Register<ConnectorGameMessage>(this, (_, message) =>
				{
					switch (message.Action)
					{
						case ConnectorGameAction.Added:
							AddGame(message.Game); 
							break;
						case ConnectorGameAction.Removed:
							RemoveGame(message.Game);
							break;
					}
				});
				SyncGames();
			}
		}

		public ObservableCollection<GameListGameViewModel> Games { get; }

		private void AddGame(LanGame game)
		{
			// Assigning a LanGame to a LanGameDescription goes through a conversion between the
			// two types, which supplies the id, name and version.
			LanGameDescription description = game;
			Games.Add(new GameListGameViewModel
			{
				GameId = description.GameId,
				Name = description.GameName,
				Version = description.GameVersion
			});
		}

		private void RemoveGame(LanGame game)
		{
			LanGameDescription description = game;
			// The item removed is a new instance built from the same fields. Whether an entry is
			// actually removed depends on how GameListGameViewModel defines equality.
			Games.Remove(new GameListGameViewModel
			{
				GameId = description.GameId,
				Name = description.GameName,
				Version = description.GameVersion
			});
		}

		private void SyncGames()
		{
			// Clearing first keeps repeated ready messages from duplicating entries.
			Games.Clear();
			foreach (LanGame game in App.Current.ConnectorService.Games)
			{
				AddGame(game);
			}
		}
	}
}
