/*
 * On enable, clears the current EventSystem selection and then selects the configured object.
 * Clearing first makes the selection register even if that object was already selected.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace MaskAttack.Core.UI {
    public class UISelectFirstOnEnable : MonoBehaviour {
        [SerializeField] private GameObject m_FirstSelected;

        void OnEnable() {
            if (m_FirstSelected == null) 
                return;
            
            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.SetSelectedGameObject(m_FirstSelected);
        }
    }
}
