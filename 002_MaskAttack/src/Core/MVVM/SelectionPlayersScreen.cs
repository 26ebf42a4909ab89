/*
 * Runs the player-selection lobby. Each local player gets a selection slot and a UI navigation
 * rig, stored in two dictionaries keyed by player id. On start it resets every known player,
 * builds their UI, then follows the added and removed streams to build or tear down entries. Ready
 * changes on a slot, and every removal, trigger a check that moves navigation to in-game once all
 * registered players are ready. Subscriptions sit in one composite that is disposed, together with
 * all spawned objects, when the screen is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using MaskAttack.Core.Model;
using MaskAttack.Core.Services;
using MaskAttack.Core.UI;
using NaughtyAttributes;
using ProjectTemplate;
using UniRx;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityWeld.Binding;
using Zenject;

namespace MaskAttack.Core.MVVM
{
    
    [Binding]
    public class SelectionPlayersScreen : BaseScreenViewModel
    {
        #region Inject

        [Inject] private INavigationService m_NavigationService;
        [Inject] private ILocalPlayerService m_LocalPlayerService;
        [Inject] private DiContainer m_Container;

        #endregion

        #region Fields

        [BoxGroup("UI Spawn"), SerializeField] private Transform m_PlayerSlotsParent;
        [BoxGroup("UI Spawn"), SerializeField] private PlayerSelectionUIElement m_PlayerSelectionPrefab;

        [BoxGroup("UI Spawn"), SerializeField] private Transform m_PlayerNavRigsParent;
        [BoxGroup("UI Spawn"), SerializeField] private PlayerUINavigationRigView m_PlayerNavRigPrefab;

        /// <summary>
        /// The presence of a key means that player's slot and rig both exist.
        /// </summary>
        private readonly Dictionary<int, PlayerSelectionUIElement> m_SlotsByPlayerId =
            new Dictionary<int, PlayerSelectionUIElement>();

        private readonly Dictionary<int, PlayerUINavigationRigView> m_RigsByPlayerId =
            new Dictionary<int, PlayerUINavigationRigView>();

        private readonly CompositeDisposable m_Disposables = new CompositeDisposable();

        #endregion

        #region Lifecycle

        private void Start()
        {
            
            // Readiness and avatar choice are cleared before any slot is built, so ready flags
            // left over from a previous round cannot satisfy the all-ready check.
            foreach (LocalPlayerInfo player in m_LocalPlayerService.Players)
            {
                player.Reset();
            }
            
            foreach (LocalPlayerInfo player in m_LocalPlayerService.Players)
                SpawnForPlayer(player.PlayerId);

            
            // These subscriptions start after the initial loop. Players already listed are handled
            // by the loop, and a repeated event is absorbed by the key check in SpawnForPlayer.
            m_LocalPlayerService.OnPlayerAdded
                .Subscribe(p => SpawnForPlayer(p.PlayerId))
                .AddTo(m_Disposables);

            m_LocalPlayerService.OnPlayerRemoved
                .Subscribe(p => DespawnForPlayer(p.PlayerId))
                .AddTo(m_Disposables);

        }

        private void OnDestroy()
        {
            m_Disposables.Dispose();
            ClearAll();
        }

        #endregion

        #region Spawn / Despawn

        private void SpawnForPlayer(int playerId)
        {
            // Evitar duplicados (por si llegan eventos repetidos)
            if (m_SlotsByPlayerId.ContainsKey(playerId))
                return;

            // An id with no registered player logs an error and builds nothing, so both
            // dictionaries stay unchanged.
            if (!m_LocalPlayerService.TryGetPlayer(playerId, out LocalPlayerInfo playerInfo))
            {
                Debug.LogError($"[SelectionPlayersScreen] TryGetPlayer failed for P{playerId}");
                return;
            }

            PlayerSelectionUIElement slot = m_Container.InstantiatePrefabForComponent<PlayerSelectionUIElement>(
                m_PlayerSelectionPrefab,
                m_PlayerSlotsParent
            );

            slot.name = $"PlayerSelectionUIElement_P{playerId}";
            slot.SetPlayer(playerInfo);
            m_SlotsByPlayerId[playerId] = slot;

            // Any ready toggle re-runs the check. The emitted value is ignored because the check
            // reads each player's IsReady flag.
            slot.OnReadyChanged
                .Subscribe(_ => TryStartIfAllReady())
                .AddTo(m_Disposables);

            // --- Nav rig (input por player) ---
            PlayerUINavigationRigView rig = m_Container.InstantiatePrefabForComponent<PlayerUINavigationRigView>(
                m_PlayerNavRigPrefab,
                m_PlayerNavRigsParent
            );

            rig.name = $"PlayerUINavigationRig_P{playerId}";
            m_RigsByPlayerId[playerId] = rig;

            // The first Selectable under the slot, inactive ones included, becomes the rig's
            // starting selection. If there is none, the rig is bound with null.
            Selectable firstSlotSelectable = slot.GetComponentInChildren<Selectable>(true);
            GameObject firstSlotObj = firstSlotSelectable != null ? firstSlotSelectable.gameObject : null;
            rig.Bind(playerId, slot.gameObject, firstSlotObj);

            Debug.Log(
                $"[Spawn] P{playerId} slot={slot.name} rig={rig.name} first={firstSlotObj?.name}"
            );
        }

        private void DespawnForPlayer(int playerId)
        {
            if (m_RigsByPlayerId.TryGetValue(playerId, out PlayerUINavigationRigView rig))
            {
                m_RigsByPlayerId.Remove(playerId);

                if (rig != null)
                    UnityEngine.Object.Destroy(rig.gameObject);
            }

            if (m_SlotsByPlayerId.TryGetValue(playerId, out PlayerSelectionUIElement slot))
            {
                m_SlotsByPlayerId.Remove(playerId);

                if (slot != null)
                    UnityEngine.Object.Destroy(slot.gameObject);
            }

            // A removal can leave only ready players. For example, with P0 ready and P1 not,
            // removing P1 starts the round.
            TryStartIfAllReady();
        }

        private void ClearAll()
        {
            foreach (KeyValuePair<int, PlayerUINavigationRigView> kvp in m_RigsByPlayerId)
            {
                if (kvp.Value != null)
                    UnityEngine.Object.Destroy(kvp.Value.gameObject);
            }

            foreach (KeyValuePair<int, PlayerSelectionUIElement> kvp in m_SlotsByPlayerId)
            {
                if (kvp.Value != null)
                    UnityEngine.Object.Destroy(kvp.Value.gameObject);
            }

            // The maps are cleared after the loops, because clearing them inside a foreach would
            // invalidate the enumerator.
            m_RigsByPlayerId.Clear();
            m_SlotsByPlayerId.Clear();
        }

        #endregion

        #region Readiness
        
        private void TryStartIfAllReady()
        {
            // Without this guard, All on an empty list returns true and would start a round with
            // nobody.
            if (m_LocalPlayerService.Players.Count == 0)
                return;

            bool allReady = m_LocalPlayerService.Players.All(p => p.IsReady);

            Debug.Log("[SelectionPlayersScreen] ReadyStates: " +
                      string.Join(", ", m_LocalPlayerService.Players.Select(p => $"P{p.PlayerId}:{p.IsReady}")) +
                      $" => allReady={allReady}");

            if (!allReady)
                return;

            OnAllPlayersReady();
        }

        private void OnAllPlayersReady()
        {
            Debug.Log("[SelectionPlayersScreen] ALL READY -> InGame");
            m_NavigationService.SetState(NavigationState.InGame);
        }


        #endregion
    }
}
