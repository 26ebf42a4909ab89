/*
 * Data-bound HUD entry showing one player's name, avatar, outline color and remaining lives.
 * SetLocalPlayer copies these from a LocalPlayerInfo; if none was given before Start, Start loads
 * a default avatar and color. Lives is held as a string for binding and changed through
 * SetLivesByPlayerId, so callers can notify every entry and only the matching one reacts.
 */
using ProjectTemplate;
using UnityEngine;
using UnityWeld.Binding;
using Zenject;
using MaskAttack.Core.Model;
using NaughtyAttributes;

namespace MaskAttack.Core.MVVM
{
    [Binding]
    public class PlayerInGameUIElement : BaseViewModel
    {
        [Inject] private MaskAttack.Core.Services.INavigationService m_NavigationService;
        #region private Values
        [Binding]
        public string Lives
        {
            get { return m_Lives; }
            // Each private setter raises OnPropertyChanged with the property's own name, which the
            // bindings use to refresh the view.
            private set
            {
                m_Lives = value;
                OnPropertyChanged("Lives");
            }
        }
        [Binding]
        public string PlayerName
        {
            get { return m_PlayerName; }
            private set
            {
                m_PlayerName = value;
                OnPropertyChanged("PlayerName");
            }
        }
        [Binding]
        public Color ColorOutline
        {
            get { return m_ColorOutline; }
            private set
            {
                m_ColorOutline = value;
                OnPropertyChanged("ColorOutline");
            }
        }
        [Binding]
        public Sprite SpriteAvatar
        {
            get { return m_SpriteAvatar; }
            private set
            {
                m_SpriteAvatar = value;
                OnPropertyChanged("SpriteAvatar");
            }
        }
        /// <summary>
        /// Starts at 3 and is the source of the Lives text in both SetLocalPlayer and Start.
        /// </summary>
        private int m_CurrentLives = 3;
        #endregion
        #region Binding Properties
        [BoxGroup("Binded properties")] 
        private string m_Lives = "0";
        [BoxGroup("Binded properties")]
        private string m_PlayerName = "0";
        [BoxGroup("Binded properties")]
        private Color m_ColorOutline = Color.white;
        [BoxGroup("Binded properties")]
        private Sprite m_SpriteAvatar;
        #endregion
        #region Public Value
        public Color defaultColor;
        public string defaultAvatarId;
        public int PlayerId;
        #endregion

        private LocalPlayerInfo m_LocalPlayerInfo;

        #region SetLocalPlayer
        public void SetLocalPlayer(LocalPlayerInfo localPlayerInfo)
        {
            m_LocalPlayerInfo = localPlayerInfo;
            ColorOutline = localPlayerInfo.PlayerColor;
            SpriteAvatar = localPlayerInfo.GetCurrentAvatar();
            // PlayerId is zero-based, so id 0 is shown as "Player 1".
            PlayerName = "Player " + (localPlayerInfo.PlayerId+1).ToString();
            PlayerId = localPlayerInfo.PlayerId;

            Lives = m_CurrentLives.ToString();
        }
        #endregion
        #region Unity LifeCycle
        private void Start()
        {
            // Fallback for an element with no player set: the avatar is loaded from Resources
            // under Avatars/ using defaultAvatarId.
            if (m_LocalPlayerInfo == null)
            {
                SpriteAvatar = Resources.Load<Sprite>("Avatars/" + defaultAvatarId);
                ColorOutline = defaultColor;
            }
            Lives = m_CurrentLives.ToString();
        }        
        #endregion

        #region Setter
        public void SetLivesByPlayerId(int playerId, int lives)
        {
            // Calls for other players are ignored, e.g. SetLivesByPlayerId(1, 2) changes only the
            // element whose PlayerId is 1.
            if(playerId == PlayerId)
            {
                m_CurrentLives = lives;
                Lives = m_CurrentLives.ToString();
            }
        }
        #endregion
        
    }
}
