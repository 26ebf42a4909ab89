/*
 * Shows who won a finished round and offers two ways out. It listens to the gameplay service's
 * winner id and turns it into a label for the bound view. Its two button callbacks move navigation
 * back into play or to the intro.
 */
using DG.Tweening;
using MaskAttack.Core.Model;
using MaskAttack.Core.Services;
using NaughtyAttributes;
using UniRx;
using UnityEngine;
using UnityWeld.Binding;
using Zenject;
using ProjectTemplate;


namespace MaskAttack.Core.MVVM
{
    [Binding]
    public class GameOverScreen: BaseScreenViewModel
    {
        #region Dependencies
        [Inject] private INavigationService m_NavigationService;
        [Inject] private IGameplayService m_GameplayService;

        #endregion


        #region Fields

        [Binding]
        public string CurrentWinnerText
        {
            get => m_CurrentWinnerText;
            // The private setter raises the change notification so the bound label in the view
            // refreshes. Writing the backing field directly would skip the notification.
            private set
            {
                m_CurrentWinnerText = value;
                OnPropertyChanged("CurrentWinnerText");
            }
        }
         [BoxGroup("Binded properties")] private string m_CurrentWinnerText = "JOBIJOBA";

        #endregion
        private void Start()
        {
            m_GameplayService.PlayerIdWinner.Subscribe(winnerId =>
            {
                // Player ids are zero-based, so winner id 0 is shown as Player 1.
                CurrentWinnerText = $"Player {winnerId + 1} Wins!";
            }).AddTo(this);
        }

        #region  Callbacks
        [Binding]
        public void OnReplayButtonEvent()
        {
            m_NavigationService.SetState(NavigationState.InGame);
        }

        [Binding]
        public void OnIntroMenuButtonEvent()
        {
            m_NavigationService.SetState(NavigationState.Intro);
        }
        #endregion
        
        
    }
}
