// Stand-in for the Unity Input System package's UI support: the UI input module and the per-player event system.
using UnityEngine.EventSystems;

namespace UnityEngine.InputSystem.UI {
    /// <summary>
    /// Holds an action asset; move, submit and cancel are the asset's "UI" map actions "Navigate",
    /// "Submit" and "Cancel". It does not move any selection.
    /// </summary>
    public class InputSystemUIInputModule : BaseInputModule {
        [SerializeField] private InputActionAsset m_ActionsAsset;

        public InputActionAsset actionsAsset {
            get => m_ActionsAsset;
            set => m_ActionsAsset = value;
        }

        public InputActionReference move => UiReference("Navigate");
        public InputActionReference submit => UiReference("Submit");
        public InputActionReference cancel => UiReference("Cancel");

        /// <summary>A reference whose action is null when the asset or the action is missing.</summary>
        private InputActionReference UiReference(string actionName) {
            var map = m_ActionsAsset != null ? m_ActionsAsset.FindActionMap("UI") : null;
            return InputActionReference.Create(map?.FindAction(actionName));
        }
    }

    /// <summary>An event system for one player, limited to the objects under playerRoot.</summary>
    public class MultiplayerEventSystem : EventSystem {
        [SerializeField] private GameObject m_PlayerRoot;

        public GameObject playerRoot {
            get => m_PlayerRoot;
            set => m_PlayerRoot = value;
        }
    }
}
