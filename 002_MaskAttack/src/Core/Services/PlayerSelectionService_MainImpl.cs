/*
 * Manages each local player's lobby choices (avatar index, colour index and ready flag) by
 * changing the LocalPlayerInfo objects held by the local player service in place. After each
 * change it publishes the changed player through OnPlayerSelectionChanged. Initialize resets
 * players as they are added and then resets those already present. While a player is ready, avatar
 * and colour changes are refused, and changes step through the configured counts with wrap-around.
 */
using System;
using MaskAttack.Core.Model;
using UniRx;
using Zenject;

namespace MaskAttack.Core.Services {
    public class PlayerSelectionService_MainImpl : IPlayerSelectionService, IInitializable, IDisposable {

        #region IPlayerSelectionService
        
        public IObservable<LocalPlayerInfo> OnPlayerSelectionChanged => m_OnPlayerSelectionChanged;
        
        #endregion

        #region Implementation

        private readonly ILocalPlayerService m_LocalPlayerService;
        private readonly PlayerSelectionConfig m_Config;
        
        private readonly Subject<LocalPlayerInfo> m_OnPlayerSelectionChanged = new();
        private readonly CompositeDisposable m_Disposables = new();

        public PlayerSelectionService_MainImpl(ILocalPlayerService localPlayerService, PlayerSelectionConfig config) {
            m_LocalPlayerService = localPlayerService;
            m_Config = config;
        }

        public void Initialize() {
            // A new player gets their selection reset and published as soon as they join.
            m_LocalPlayerService.OnPlayerAdded.Subscribe(p => {
                ResetSelection(p.PlayerId);
            }).AddTo(m_Disposables);
            
            m_LocalPlayerService.OnPlayerRemoved.Subscribe(p => {
            }).AddTo(m_Disposables);

            // Also resets players already in the list at Initialize, not only those reported
            // through OnPlayerAdded.
            InitializeForExistingPlayers();
        }
        
        public void InitializeForExistingPlayers() {
            var players = m_LocalPlayerService.Players;
            for (int i = 0; i < players.Count; i++) {
                ResetSelection(players[i].PlayerId);
            }
        }
        
        /// <summary>
        /// Clears ready and clamps the indexes rather than wrapping them, so a choice that is still
        /// valid is kept. With AvatarCount 4, index 2 stays 2 and index 6 becomes 3. It publishes
        /// even when nothing changed.
        /// </summary>
        public void ResetSelection(int playerId) {
            var player = FindPlayer(playerId);
            if (player == null)
                return;

            player.IsReady = false;
            player.AvatarIndex = ClampIndex(player.AvatarIndex, m_Config.AvatarCount);
            player.ColorIndex = ClampIndex(player.ColorIndex, m_Config.ColorCount);

            m_OnPlayerSelectionChanged.OnNext(player);
        }

        /// <summary>
        /// ToggleReady has no count check, so ready can be toggled even when the config has no
        /// avatars or colours.
        /// </summary>
        public void ToggleReady(int playerId) {
            var player = FindPlayer(playerId);
            if (player == null)
                return;

            player.IsReady = !player.IsReady;
            m_OnPlayerSelectionChanged.OnNext(player);
        }

        public void NextAvatar(int playerId) {
            ChangeAvatar(playerId, 1);
        }

        public void PreviousAvatar(int playerId) {
            ChangeAvatar(playerId, -1);
        }

        private void ChangeAvatar(int playerId, int delta) {
            var player = FindPlayer(playerId);
            if (player == null)
                return;

            if (m_Config.AvatarCount <= 0)
                return;

            // A ready player's choice is locked, so ToggleReady must clear ready before the avatar
            // can change again.
            if(player.IsReady)
                return;
            
            player.AvatarIndex = WrapIndex(player.AvatarIndex + delta, m_Config.AvatarCount);
            m_OnPlayerSelectionChanged.OnNext(player);
        }
        
        public void NextColor(int playerId) {
            ChangeColor(playerId, 1);
        }

        public void PreviousColor(int playerId) {
            ChangeColor(playerId, -1);
        }

        private void ChangeColor(int playerId, int delta) {
            var player = FindPlayer(playerId);
            if (player == null)
                return;

            if (m_Config.ColorCount <= 0)
                return;

            if(player.IsReady)
                return;
            
            player.ColorIndex = WrapIndex(player.ColorIndex + delta, m_Config.ColorCount);
            m_OnPlayerSelectionChanged.OnNext(player);
        }

        /// <summary>
        /// A null or empty list returns false, so an empty list never counts as all ready.
        /// </summary>
        public bool AreAllPlayersReady(IReadOnlyReactiveCollection<LocalPlayerInfo> players) {
            if (players == null || players.Count == 0)
                return false;

            for (int i = 0; i < players.Count; i++) {
                if (!players[i].IsReady)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Linear search by id. A missing id yields null, and every caller then returns without
        /// publishing.
        /// </summary>
        private LocalPlayerInfo FindPlayer(int playerId) {
            var players = m_LocalPlayerService.Players;
            for (int i = 0; i < players.Count; i++) {
                if (players[i].PlayerId == playerId)
                    return players[i];
            }

            return null;
        }

        /// <summary>
        /// Wraps in both directions. C# % keeps the sign of the dividend, so with count 4, -1 % 4
        /// is -1 and adding 4 gives 3, while 5 gives 1.
        /// </summary>
        private static int WrapIndex(int index, int count) {
            if (count <= 0)
                return 0;

            index %= count;
            if (index < 0)
                index += count;

            return index;
        }

        /// <summary>
        /// Pins an out-of-range index to the nearest end. With count 4, -2 gives 0 and 7 gives 3,
        /// and a count of zero or less gives 0.
        /// </summary>
        private static int ClampIndex(int index, int count) {
            if (count <= 0)
                return 0;

            if (index < 0)
                return 0;

            if (index >= count)
                return count - 1;

            return index;
        }

        /// <summary>
        /// Stops listening to the player service, then completes the subject so subscribers see the
        /// stream end before it is disposed.
        /// </summary>
        public void Dispose() {
            m_Disposables.Dispose();
            m_OnPlayerSelectionChanged.OnCompleted();
            m_OnPlayerSelectionChanged.Dispose();
        }

        #endregion
    }
}
