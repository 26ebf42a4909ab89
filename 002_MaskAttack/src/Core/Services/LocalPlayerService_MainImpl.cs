using System;
using MaskAttack.Core.Model;
using UniRx;
using UnityEngine;
using UnityEngine.InputSystem;
using Zenject;

namespace MaskAttack.Core.Services {
    /// <summary>
    /// Joins a player for each device that presses a button, with the lowest free id, its own
    /// copy of the action asset and the configured colour and avatars; a removed device's player
    /// leaves.
    /// </summary>
    public class LocalPlayerService_MainImpl : ILocalPlayerService, IInitializable, IDisposable {

        #region ILocalPlayerService

        IReadOnlyReactiveCollection<LocalPlayerInfo> ILocalPlayerService.Players => m_Players;
        IObservable<LocalPlayerInfo> ILocalPlayerService.OnPlayerAdded => m_OnPlayerAdded;
        IObservable<LocalPlayerInfo> ILocalPlayerService.OnPlayerRemoved => m_OnPlayerRemoved;
        IReadOnlyReactiveProperty<int> ILocalPlayerService.NavigationPlayerId => m_NavigationPlayerId;

        bool ILocalPlayerService.TryGetPlayer(int playerId, out LocalPlayerInfo player) {
            player = FindPlayer(playerId);
            return player != null;
        }

        #endregion

        #region IInitializable

        public void Initialize() {
            InputSystem.onAnyButtonPress
                .Subscribe(control => OnAnyButtonPress(control))
                .AddTo(m_Disposables);

            InputSystem.onDeviceChange += OnDeviceChange;
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Completing the subjects tells subscribers no more players will come before they are
        /// disposed.
        /// </summary>
        public void Dispose() {
            InputSystem.onDeviceChange -= OnDeviceChange;
            m_Disposables.Dispose();

            m_OnPlayerAdded.OnCompleted();
            m_OnPlayerAdded.Dispose();
            m_OnPlayerRemoved.OnCompleted();
            m_OnPlayerRemoved.Dispose();
        }

        #endregion

        #region Implementation

        private readonly IInputActionsFactory m_InputActionsFactory;
        private readonly PlayerSelectionConfig m_Config;

        private readonly ReactiveCollection<LocalPlayerInfo> m_Players = new();
        private readonly Subject<LocalPlayerInfo> m_OnPlayerAdded = new();
        private readonly Subject<LocalPlayerInfo> m_OnPlayerRemoved = new();
        private readonly ReactiveProperty<int> m_NavigationPlayerId = new(-1);

        private readonly CompositeDisposable m_Disposables = new();

        public LocalPlayerService_MainImpl(IInputActionsFactory inputActionsFactory, PlayerSelectionConfig config) {
            m_InputActionsFactory = inputActionsFactory;
            m_Config = config;
        }

        /// <summary>
        /// A press from a device that already has a player does nothing, so each device joins
        /// once.
        /// </summary>
        private void OnAnyButtonPress(InputControl control) {
            InputDevice device = control.device;
            if (device == null || FindPlayerByDevice(device) != null)
                return;

            int playerId = GetLowestFreePlayerId();
            InputActionAsset actions = m_InputActionsFactory.CreateForPlayer(playerId);
            LocalPlayerInfo player = new LocalPlayerInfo(playerId, device, actions, GetPlayerColor(playerId), GetAvatars());

            m_Players.Add(player);
            UpdateNavigationPlayerId();
            Debug.Log($"[LocalPlayerService] P{playerId} joined with {device.displayName}");

            // Sent after the player is in Players, so subscribers can look it up by id.
            m_OnPlayerAdded.OnNext(player);
        }

        private void OnDeviceChange(InputDevice device, InputDeviceChange change) {
            if (change != InputDeviceChange.Removed)
                return;

            LocalPlayerInfo player = FindPlayerByDevice(device);
            if (player == null)
                return;

            m_Players.Remove(player);
            UpdateNavigationPlayerId();
            Debug.Log($"[LocalPlayerService] P{player.PlayerId} left");

            m_OnPlayerRemoved.OnNext(player);
        }

        /// <summary>
        /// Ids freed by leaving players are given again: with 0 and 2 joined, the next is 1.
        /// </summary>
        private int GetLowestFreePlayerId() {
            int playerId = 0;
            while (FindPlayer(playerId) != null)
                playerId++;

            return playerId;
        }

        /// <summary>
        /// Colours repeat when there are more players than colours; with none configured the
        /// player is white.
        /// </summary>
        private Color GetPlayerColor(int playerId) {
            if (m_Config == null || m_Config.ColorCount <= 0)
                return Color.white;

            return m_Config.PlayerColors[playerId % m_Config.ColorCount];
        }

        /// <summary>
        /// Each player gets its own array of the configured avatars; none configured gives an
        /// empty one.
        /// </summary>
        private Sprite[] GetAvatars() {
            if (m_Config == null || m_Config.AvatarCount <= 0)
                return new Sprite[0];

            Sprite[] avatars = new Sprite[m_Config.AvatarCount];
            for (int i = 0; i < avatars.Length; i++)
                avatars[i] = m_Config.AvatarPreviews[i];

            return avatars;
        }

        /// <summary>
        /// The lowest joined id drives the shared UI; -1 when nobody is joined.
        /// </summary>
        private void UpdateNavigationPlayerId() {
            int lowestId = -1;
            for (int i = 0; i < m_Players.Count; i++) {
                if (lowestId < 0 || m_Players[i].PlayerId < lowestId)
                    lowestId = m_Players[i].PlayerId;
            }

            m_NavigationPlayerId.Value = lowestId;
        }

        private LocalPlayerInfo FindPlayer(int playerId) {
            for (int i = 0; i < m_Players.Count; i++) {
                if (m_Players[i].PlayerId == playerId)
                    return m_Players[i];
            }

            return null;
        }

        private LocalPlayerInfo FindPlayerByDevice(InputDevice device) {
            for (int i = 0; i < m_Players.Count; i++) {
                if (m_Players[i].PrimaryDevice == device)
                    return m_Players[i];
            }

            return null;
        }

        #endregion
    }
}
