/*
 * Decides which local player's action asset drives the global UI input module. Outside
 * PlayersSelection, ApplyAuthority assigns the asset of the player named by NavigationPlayerId and
 * enables its move, submit and cancel actions. During PlayersSelection those global actions are
 * disabled and ApplyAuthority changes nothing. It re-applies whenever the navigation state, the
 * navigation player id or the player list changes. OnDestroy drops the subscriptions and leaves
 * the actions enabled.
 */
using MaskAttack.Core.Model;
using MaskAttack.Core.Services;
using UniRx;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using Zenject;

namespace MaskAttack.Core.UI {
    public class UINavigationAuthorityView : MonoBehaviour {
        [SerializeField] private InputSystemUIInputModule m_GlobalUiModule;

        [Inject] private INavigationService m_NavigationService;
        [Inject] private ILocalPlayerService m_LocalPlayerService;

        private readonly CompositeDisposable m_Disposables = new();

        private InputAction m_Move;
        private InputAction m_Submit;
        private InputAction m_Cancel;

        private bool m_IsPlayersSelection;

        private void Awake() {
            if (m_GlobalUiModule == null)
                m_GlobalUiModule = FindObjectOfType<InputSystemUIInputModule>(true);

            CacheModuleActions();
        }

        private void Start() {
            m_NavigationService.State
                .Subscribe(OnNavigationStateChanged)
                .AddTo(m_Disposables);

            m_LocalPlayerService.NavigationPlayerId
                .Subscribe(_ => ApplyAuthority())
                .AddTo(m_Disposables);

            m_LocalPlayerService.OnPlayerAdded
                .Subscribe(_ => ApplyAuthority())
                .AddTo(m_Disposables);

            m_LocalPlayerService.OnPlayerRemoved
                .Subscribe(_ => ApplyAuthority())
                .AddTo(m_Disposables);

            // Applies once more with the current values after all subscriptions are in place.
            ApplyAuthority();
        }

        private void OnDestroy() {
            m_Disposables.Dispose();
            EnableGlobalNavigationActions();
        }

        /// <summary>
        /// The flag is stored before ApplyAuthority runs, and ApplyAuthority returns early during
        /// PlayersSelection so the disabled actions stay off.
        /// </summary>
        private void OnNavigationStateChanged(NavigationState state) {
            m_IsPlayersSelection = state == NavigationState.PlayersSelection;

            if (m_IsPlayersSelection)
                DisableGlobalNavigationActions();
            else
                EnableGlobalNavigationActions();

            ApplyAuthority();
        }

        private void ApplyAuthority() {
            if (m_GlobalUiModule == null)
                return;

            if (m_IsPlayersSelection) {
                return;
            }

            int playerId = m_LocalPlayerService.NavigationPlayerId.Value;

            // When the id has no player or the player has no action asset, the module keeps its
            // previous asset.
            if (!m_LocalPlayerService.TryGetPlayer(playerId, out var player) ||
                player == null ||
                player.Actions == null)
                return;

            player.Actions.Enable();
            // Swapping the asset changes which actions the module uses, so the cached actions are
            // re-read before being enabled.
            m_GlobalUiModule.actionsAsset = player.Actions;
            CacheModuleActions();
            EnableGlobalNavigationActions();
        }

        private void CacheModuleActions() {
            if (m_GlobalUiModule == null)
                return;

            m_Move = m_GlobalUiModule.move.action;
            m_Submit = m_GlobalUiModule.submit.action;
            m_Cancel = m_GlobalUiModule.cancel.action;
        }

        /// <summary>
        /// Both helpers re-read the module first, so they act on the actions of whichever asset is
        /// currently assigned.
        /// </summary>
        private void DisableGlobalNavigationActions() {
            CacheModuleActions();

            m_Move?.Disable();
            m_Submit?.Disable();
            m_Cancel?.Disable();
        }

        private void EnableGlobalNavigationActions() {
            CacheModuleActions();

            m_Move?.Enable();
            m_Submit?.Enable();
            m_Cancel?.Enable();
        }
    }
}
