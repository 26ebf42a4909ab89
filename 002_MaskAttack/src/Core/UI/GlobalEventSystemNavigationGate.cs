/*
 * Turns off the move, submit and cancel actions of an InputSystemUIInputModule on the same
 * GameObject while the navigation state is PlayersSelection, and turns them back on when the state
 * leaves it. Awake reads the actions and Start subscribes to the state. If no module is present,
 * the actions stay null and all toggling is skipped.
 */
using MaskAttack.Core.Model;
using MaskAttack.Core.Services;
using UniRx;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using Zenject;

namespace MaskAttack.Core.UI {
    public class GlobalEventSystemNavigationGate : MonoBehaviour {
        [Inject] INavigationService m_NavigationService;

       InputSystemUIInputModule m_Ui;
        InputAction m_Move, m_Submit, m_Cancel;

        bool m_WasPlayersSelection;

        void Awake() {
            m_Ui = GetComponent<InputSystemUIInputModule>();
            if (m_Ui != null) {
                m_Move = m_Ui.move.action;
                m_Submit = m_Ui.submit.action;
                m_Cancel = m_Ui.cancel.action;
            }
        }

        void Start() {
            m_NavigationService.State
                .Subscribe(OnNavigationStateChanged)
                .AddTo(this);
        }

        void OnNavigationStateChanged(NavigationState state) {
            bool isPlayersSelection = state == NavigationState.PlayersSelection;
            
            // Acts only on a change into or out of PlayersSelection. Because the flag starts
            // false, a first state other than PlayersSelection leaves the actions untouched.
            if (isPlayersSelection && !m_WasPlayersSelection) {
                m_Move?.Disable();
                m_Submit?.Disable();
                m_Cancel?.Disable();
            } 
            else if (!isPlayersSelection && m_WasPlayersSelection) {
                m_Move?.Enable();
                m_Submit?.Enable();
                m_Cancel?.Enable();
            }

            m_WasPlayersSelection = isPlayersSelection;
        }

        /// <summary>
        /// Re-enables the actions on destroy so the module is not left disabled once the gate is
        /// gone.
        /// </summary>
        void OnDestroy() {
            m_Move?.Enable();
            m_Submit?.Enable();
            m_Cancel?.Enable();
        }
    }
}
