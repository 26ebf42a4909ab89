using System;
using MaskAttack.Core.Model;

namespace MaskAttack.Core.Services {
    /// <summary>
    /// Reports each change of a local player's selection (avatar, colour, ready flag).
    /// </summary>
    public interface IPlayerSelectionService {
        IObservable<LocalPlayerInfo> OnPlayerSelectionChanged { get; }
    }
}
