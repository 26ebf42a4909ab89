using System;

namespace MaskAttack.Core.Services {
    /// <summary>
    /// Match events: the punches that land and the winner.
    /// </summary>
    public interface IGameplayService {
        /// <summary>
        /// Each character a punch reached, after its life was taken.
        /// </summary>
        IObservable<Character> OnCharacterGotPunch { get; }

        /// <summary>
        /// The winner's PlayerId; a later subscriber gets the stored winner, and nothing comes
        /// before a winner is set.
        /// </summary>
        IObservable<int> PlayerIdWinner { get; }

        void ReportCharacterGotPunch(Character character);
        void SetWinner(int playerId);
    }
}
