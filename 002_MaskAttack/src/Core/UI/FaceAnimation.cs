using UnityEngine;

namespace MaskAttack.Core.UI
{
    /// <summary>
    /// Switches the character's face between placeholder objects: the normal face, the falling
    /// face and, for the game-over pose, one face per player id. Only one shows at a time.
    /// </summary>
    public sealed class FaceAnimation : MonoBehaviour
    {
        [Header("Faces")]
        [SerializeField] private GameObject m_NormalFace;
        [SerializeField] private GameObject m_FallingFace;
        /// <summary>
        /// Indexed by PlayerId.
        /// </summary>
        [SerializeField] private GameObject[] m_PlayerFaces;

        /// <summary>
        /// An id without a face shows the normal face.
        /// </summary>
        public void SetFace(int playerId)
        {
            if (m_PlayerFaces == null || playerId < 0 || playerId >= m_PlayerFaces.Length)
            {
                Debug.LogWarning($"[FaceAnimation] No face for player {playerId}");
                ShowOnly(m_NormalFace);
                return;
            }

            ShowOnly(m_PlayerFaces[playerId]);
        }

        public void SetMaskFalling()
        {
            ShowOnly(m_FallingFace);
        }

        public void ResetFace()
        {
            ShowOnly(m_NormalFace);
        }

        private void ShowOnly(GameObject face)
        {
            if (m_NormalFace != null)
                m_NormalFace.SetActive(m_NormalFace == face);
            if (m_FallingFace != null)
                m_FallingFace.SetActive(m_FallingFace == face);

            if (m_PlayerFaces == null)
                return;

            foreach (GameObject playerFace in m_PlayerFaces)
            {
                if (playerFace != null)
                    playerFace.SetActive(playerFace == face);
            }
        }
    }
}
