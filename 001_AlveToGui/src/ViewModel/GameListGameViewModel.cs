/*
 * Holds the view model for one game row: a name, a version, a reactive GameId and a remove
 * command. Equality and the hash code use only GameId, so two rows with the same id count as equal
 * in collection lookups even when their names or versions differ.
 */
using CommunityToolkit.Mvvm.Input;
using AlveTo.Gui.Commands;
using AlveTo.Connector.Models;
using AlveTo.GameLauncher.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

// ReSharper disable InconsistentNaming

namespace AlveTo.Gui.ViewModel
{
    internal class GameListGameViewModel : ReactiveObject
    {
        public string Name { get; set; }

        public string Version { get; set; }

        /// <summary>
        /// Fody weaves change notification only for GameId. Name and Version raise none.
        /// </summary>
        [Reactive]
        public ulong GameId { get; set; }

        public RemoveConnectorGameCommand RemoveConnectorGameCommand { get; }

        public GameListGameViewModel()
        {
            RemoveConnectorGameCommand = new RemoveConnectorGameCommand();
        }

        protected bool Equals(GameListGameViewModel other)
        {
            return GameId == other.GameId;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((GameListGameViewModel)obj);
        }

        public override int GetHashCode()
        {
            return GameId.GetHashCode();
        }
    }
}
