/*
 * Session state of one local player. Identity, device and action asset are fixed at construction;
 * readiness, avatar index and color index are mutable. Avatar choice cycles through a sprite
 * array, wrapping at both ends.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace MaskAttack.Core.Model
{
    public class LocalPlayerInfo
    {
        private readonly Sprite[] m_Avatars;
        public int PlayerId { get; }
        public InputDevice PrimaryDevice { get; }
        public InputActionAsset Actions { get; }
        public Color PlayerColor { get; private set; }

        public bool IsReady { get; set; }
        public int AvatarIndex { get; set; }
        
        public int ColorIndex
        {
            get; set;
        }
        public LocalPlayerInfo(int playerId, InputDevice primaryDevice, InputActionAsset actions, Color playerColor,
            Sprite[] avatars)
        {
            PlayerId = playerId;
            PrimaryDevice = primaryDevice;
            Actions = actions;
            PlayerColor = playerColor;
            
            // A null array becomes an empty one, so the avatar methods return null instead of
            // indexing into nothing.
            m_Avatars = avatars ?? new Sprite[0];
            IsReady = false;
            AvatarIndex = 0;
            ColorIndex = 0;
        }

        /// <summary>
        /// Clears only readiness and avatar choice. ColorIndex and PlayerColor are kept.
        /// </summary>
        public void Reset()
        {
            IsReady = false;
            AvatarIndex = 0;
        }

        public void SetReady(bool ready)
        {
            IsReady = ready;
        }
 

        /*
         * Avatar cycling
         * */

        public Sprite GetCurrentAvatar()
        {
            if (m_Avatars == null || m_Avatars.Length == 0)
            {
                return null;
            }

            // The clamp tolerates an index set from outside. For example, AvatarIndex 7 with 3
            // avatars returns the last sprite.
            int index = Mathf.Clamp(AvatarIndex, 0, m_Avatars.Length - 1);
            return m_Avatars[index];
        }

        public Sprite NextAvatar()
        {
            if (m_Avatars == null || m_Avatars.Length == 0)
            {
                return null;
            }

            // Wraps forward: with 3 avatars, index 2 becomes 0.
            AvatarIndex = (AvatarIndex + 1) % m_Avatars.Length;
            return GetCurrentAvatar();
        }

        public Sprite PreviousAvatar()
        {
            if (m_Avatars == null || m_Avatars.Length == 0)
            {
                return null;
            }

            AvatarIndex--;
            // Wraps backward: index 0 becomes Length - 1.
            if (AvatarIndex < 0)
            {
                AvatarIndex = m_Avatars.Length - 1;
            }

            return GetCurrentAvatar();
        }

    }
}
