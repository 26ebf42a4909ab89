/*
 * Plays the background music while navigation is in the in-game state and stops it on every other
 * state the stream emits.
 */
using System;
using UnityEngine;
using Zenject;
using UniRx;
using NaughtyAttributes;
using MaskAttack.Core.Services;
using MaskAttack.Core.Model;

namespace MaskAttack.Core.Manager
{
    public class AudioManager : MonoBehaviour
    {
        [SerializeField] private AudioSource m_MusicAudioSource;
        
        #region Dependencies

        [Inject]private INavigationService m_NavigationService;
        #endregion
        #region LifeCycle
        
        private void Start()
        {
            // There is no distinct filter here, so a repeated InGame emission calls Play again,
            // which restarts the clip.
            m_NavigationService.State.Subscribe(state => {
                if (state == NavigationState.InGame)
                {
                    m_MusicAudioSource.Play();
                }
                else
                {
                    m_MusicAudioSource.Stop();
                }
            }).AddTo(this);
        }
        #endregion
      
    }
}
