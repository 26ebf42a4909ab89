using System;
using MaskAttack.Core.Model;
using UniRx;

namespace MaskAttack.Core.Services {
    /// <summary>
    /// The players joined on this machine, one per device.
    /// </summary>
    public interface ILocalPlayerService {
        IReadOnlyReactiveCollection<LocalPlayerInfo> Players { get; }

        /// <summary>
        /// Tells of a player after it is in Players.
        /// </summary>
        IObservable<LocalPlayerInfo> OnPlayerAdded { get; }

        /// <summary>
        /// Tells of a player after it has left Players.
        /// </summary>
        IObservable<LocalPlayerInfo> OnPlayerRemoved { get; }

        /// <summary>
        /// The player who drives the shared UI: the lowest joined id, or -1 with nobody joined.
        /// </summary>
        IReadOnlyReactiveProperty<int> NavigationPlayerId { get; }

        bool TryGetPlayer(int playerId, out LocalPlayerInfo player);
    }
}
