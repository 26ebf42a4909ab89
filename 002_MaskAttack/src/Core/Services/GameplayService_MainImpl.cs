using System;
using UniRx;

namespace MaskAttack.Core.Services {
    /// <summary>
    /// Passes on the punches that land and keeps the winner of the last match.
    /// </summary>
    public class GameplayService_MainImpl : IGameplayService, IDisposable {

        #region IGameplayService

        IObservable<Character> IGameplayService.OnCharacterGotPunch => m_OnCharacterGotPunch;

        /// <summary>
        /// The stored -1 means no winner yet and is filtered out, so a subscriber before any
        /// winner gets nothing and one after gets the winner at once.
        /// </summary>
        IObservable<int> IGameplayService.PlayerIdWinner => m_PlayerIdWinner.Where(playerId => playerId >= 0);

        void IGameplayService.ReportCharacterGotPunch(Character character) {
            m_OnCharacterGotPunch.OnNext(character);
        }

        void IGameplayService.SetWinner(int playerId) {
            m_PlayerIdWinner.Value = playerId;
        }

        #endregion

        #region IDisposable

        public void Dispose() {
            m_OnCharacterGotPunch.OnCompleted();
            m_OnCharacterGotPunch.Dispose();
            m_PlayerIdWinner.Dispose();
        }

        #endregion

        #region Implementation

        private readonly Subject<Character> m_OnCharacterGotPunch = new();
        private readonly ReactiveProperty<int> m_PlayerIdWinner = new(-1);

        #endregion
    }
}
