/*
 * Entry menu whose two buttons both move navigation to the players-selection state. The local and
 * online choices lead to the same screen, and neither records which one was picked.
 */
using DG.Tweening;
using MaskAttack.Core.Model;
using MaskAttack.Core.Services;
using UnityEngine;
using UnityWeld.Binding;
using Zenject;
using ProjectTemplate;


namespace MaskAttack.Core.MVVM
{
    [Binding]
    public class IntroScreen : BaseScreenViewModel
    {
        #region Dependencies
        [Inject] private INavigationService m_NavigationService;
        #endregion


        #region  Callbacks
        [Binding]
        public void OnLocalButtonEvent()
        {
            m_NavigationService.SetState(NavigationState.PlayersSelection);
        }

        [Binding]
        public void OnOnlineButtonEvent()
        {
            m_NavigationService.SetState(NavigationState.PlayersSelection);
        }
        #endregion
    }
}
