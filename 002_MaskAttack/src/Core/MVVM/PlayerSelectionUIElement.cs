/*
 * Data-bound lobby slot where one player cycles avatars and toggles ready. SetPlayer must run
 * first: it stores the LocalPlayerInfo and copies its name, color, avatar and ready flag into the
 * bound properties. The arrow buttons ask that info for the previous or next avatar, and the ready
 * button flips the flag, writes it back with SetReady, updates the outline and pushes (playerId,
 * isReady) on OnReadyChanged. The subject is completed and disposed when the object is destroyed.
 */
using System;
using MaskAttack.Core.Manager;
using ProjectTemplate;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityWeld.Binding;
using Zenject;
using MaskAttack.Core.Model;
using NaughtyAttributes;
using UniRx;
using Button = UnityEngine.UI.Button;

namespace MaskAttack.Core.MVVM
{
    [Binding]
    public class PlayerSelectionUIElement : BaseViewModel
    {
        #region Binding
        [Binding]
        public float AlphaOutline
        {
            get => m_AlphaOutline;
            private set
            {
                m_AlphaOutline = value;
                OnPropertyChanged("AlphaOutline");
            }
        }

        [Binding]
        public Color ColorPlayer
        {
            get => m_ColorPlayer;
            private set
            {
                m_ColorPlayer = value;
                OnPropertyChanged("ColorPlayer");
            }
        }

        [Binding]
        public string NamePlayer
        {
            get => m_NamePlayer;
            private set
            {
                m_NamePlayer = value;
                OnPropertyChanged("NamePlayer");
            }
        }

        [Binding]
        public bool IsReadyProperty
        {
            get => m_IsReadyProperty;
            private set
            {
                m_IsReadyProperty = value;
                OnPropertyChanged("IsReadyProperty");
            }
        }

        [Binding]
        public Sprite CurrentAvatar
        {
            get => m_CurrentAvatar;
            private set
            {
                m_CurrentAvatar = value;
                OnPropertyChanged("CurrentAvatar");
            }
        }
        #endregion

        #region Binding Fields

        [BoxGroup("Binded properties")]
        private float m_AlphaOutline = 0f;
        [BoxGroup("Binded properties")]
        private bool m_IsReadyProperty = false;

        [BoxGroup("Binded properties")] 
        private Sprite m_CurrentAvatar;

        /// <summary>
        /// Emits on every ready toggle; exposed only as IObservable so outside code can subscribe
        /// but not push values.
        /// </summary>
        private readonly Subject<(int playerId, bool isReady)> m_OnReadyChanged = new();
        public IObservable<(int playerId, bool isReady)> OnReadyChanged => m_OnReadyChanged;

        #endregion
        
        
        #region private Values
        private LocalPlayerInfo m_LocalPlayerInfo;
        /// <summary>
        /// Local copy of the ready flag, flipped by the ready button and written back to
        /// LocalPlayerInfo each time.
        /// </summary>
        private bool m_IsReady;

        [BoxGroup("Binded properties")] private Color m_ColorPlayer = Color.cyan;
        
        [BoxGroup("Binded properties")] private string m_NamePlayer = "Player";
        #endregion

        #region Public methods / Setters
        public void SetPlayer(LocalPlayerInfo localPlayerInfo)
        {
            m_LocalPlayerInfo = localPlayerInfo;
            
            // PlayerId is zero-based, so id 2 shows as "Player 3".
            NamePlayer = $"Player {m_LocalPlayerInfo.PlayerId+1}";
            ColorPlayer = m_LocalPlayerInfo.PlayerColor;
            CurrentAvatar = m_LocalPlayerInfo.GetCurrentAvatar();

     
            m_IsReady = m_LocalPlayerInfo.IsReady;
            // A fully opaque outline marks a ready player; not ready hides it.
            AlphaOutline = m_IsReady ? 1 : 0;
        }
        #endregion

        #region Binding UnityEvent Callback
        [Binding]
        public void OnLeftArrowEventButton()
        {
            // Before SetPlayer, arrow presses are silently ignored.
            if (m_LocalPlayerInfo == null)
                return;
            CurrentAvatar = m_LocalPlayerInfo.PreviousAvatar();
        }

        [Binding]
        public void OnRighttArrowEventButton()
        {
            if (m_LocalPlayerInfo == null)
                return;
            CurrentAvatar = m_LocalPlayerInfo.NextAvatar();
        }
        [Binding]
        public void OnReadyEventButton()
        {
            if (m_LocalPlayerInfo == null)
            {
                Debug.LogError($"[PlayerSelectionUIElement] LocalPlayerInfo is NULL on {gameObject.name}. Did you call SetPlayer()?");
                return;
            }
            // Flips the local copy, so the first press after SetPlayer gives the opposite of
            // LocalPlayerInfo.IsReady.
            m_IsReady = !m_IsReady;
            m_LocalPlayerInfo.SetReady(m_IsReady);
            // visual feedback
            AlphaOutline = m_IsReady ? 1f : 0f;
            IsReadyProperty = m_IsReady;
            Debug.Log($"[READY] P{m_LocalPlayerInfo.PlayerId} => {m_IsReady}");
            
            // Published last, after LocalPlayerInfo and the bound visuals already hold the new
            // state.
            m_OnReadyChanged.OnNext((m_LocalPlayerInfo.PlayerId, m_IsReady));
        }
        void OnDestroy()
        {
            // Completing before disposing tells subscribers the stream has ended.
            m_OnReadyChanged.OnCompleted();  
            m_OnReadyChanged.Dispose();
        }
        #endregion
    }

    
}
