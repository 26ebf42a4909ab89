/*
 * Ties one MultiplayerEventSystem and its UI input module to a single local player's own action
 * asset and primary device, so that player navigates only inside their own UI root. Bind looks the
 * player up through the local player service and logs an error and stops when the player or their
 * device is missing.
 */
using MaskAttack.Core.Model;
using MaskAttack.Core.Services;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using Zenject;

namespace MaskAttack.Core.UI {
    public class PlayerUINavigationRigView : MonoBehaviour {
        [SerializeField] private MultiplayerEventSystem m_MultiplayerEventSystem;
        [SerializeField] private InputSystemUIInputModule m_UiModule;

        [Inject] private ILocalPlayerService m_LocalPlayerService;

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor, and it fills empty
        /// references from the same GameObject.
        /// </summary>
        private void Reset() {
            if (m_MultiplayerEventSystem == null)
                m_MultiplayerEventSystem = GetComponent<MultiplayerEventSystem>();

            if (m_UiModule == null)
                m_UiModule = GetComponent<InputSystemUIInputModule>();
        }

        public void Bind(int playerId, GameObject playerRoot, GameObject firstSelected) {
            if (!m_LocalPlayerService.TryGetPlayer(playerId, out var player)) {
                Debug.LogError($"[PlayerUINavigationRig] Player {playerId} not found");
                return;
            }

            if (player.PrimaryDevice == null) {
                Debug.LogError($"[PlayerUINavigationRig] Player {playerId} has no PrimaryDevice");
                return;
            }

            // playerRoot confines this event system's selection and navigation to that hierarchy.
            m_MultiplayerEventSystem.playerRoot = playerRoot;

            player.Actions.Enable();
            m_UiModule.actionsAsset = player.Actions;

            // Throws when the asset has no map named UI. The map is disabled while its device list
            // changes and then enabled again, so it reads only the primary device even though the
            // whole asset was enabled above.
            var uiMap = player.Actions.FindActionMap("UI", true);
            uiMap.Disable();
            uiMap.devices = new[] { player.PrimaryDevice };
            uiMap.Enable();

            if (firstSelected != null)
                m_MultiplayerEventSystem.SetSelectedGameObject(firstSelected);

            Debug.Log(
                $"[PlayerUINavigationRig] Bind P{playerId} device={player.PrimaryDevice.displayName} root={playerRoot.name} first={firstSelected?.name}");
        }
    }
}
