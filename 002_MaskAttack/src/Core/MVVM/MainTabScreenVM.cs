/*
 * Hosts the game's screens and switches between them as the navigation state changes. It shows
 * itself once on start, then subscribes to the state stream with repeats filtered out. Each of the
 * four known states maps to its screen prefab through the base class's ShowScreen. A flag passed
 * along is false on the first switch and true on every later one.
 */
using DG.Tweening;
using MaskAttack.Core.Model;
using MaskAttack.Core.Services;
using Zenject;
using UnityEngine;
using UniRx;
using ProjectTemplate.ViewModels;
using System;

namespace MaskAttack.Core.MVVM
{
    public class MainTabScreenVM : BaseTabScreenVM
    {
        #region Dependencies
        [Inject] private INavigationService m_NavigationService;
        #endregion

        #region Fields
        [Header("Screens' Prefabs")]
        [SerializeField] private GameObject m_IntroScreen;
        [SerializeField] private GameObject m_SelectionPlayersScreen;
        [SerializeField] private GameObject m_InGameScreen;
        [SerializeField] private GameObject m_GameOverScreen;

        private bool m_IsInitialized = false;
        /// <summary>
        /// Unique per instance so the initial show tween can be found or killed by id without
        /// touching other screens' tweens.
        /// </summary>
        private string TweenID = Guid.NewGuid().ToString();
        #endregion

        #region Lifecycle
        private void Start()
        {
            // Shows the tab at once, without animation, before the subscription picks a screen.
            Show(false).SetId(TweenID);
            
            // DistinctUntilChanged keeps a repeated SetState with the same value from showing the
            // current screen again.
            m_NavigationService.State
                .DistinctUntilChanged()
                .Subscribe(state =>
                {
                    switch (state)
                    {
                        case NavigationState.Intro:
                            ShowScreen(m_IntroScreen, m_IsInitialized);
                            break;
                        case NavigationState.InGame:
                            ShowScreen(m_InGameScreen, m_IsInitialized);
                            break;
                        case NavigationState.PlayersSelection:
                            ShowScreen(m_SelectionPlayersScreen, m_IsInitialized);
                            break;
                        case NavigationState.GameOver:
                            ShowScreen(m_GameOverScreen, m_IsInitialized);
                            break;
                    }
                    // This is set after the first emission, even one for a state without a case.
                    // From then on every ShowScreen call receives true.
                    m_IsInitialized = true;
                })
                .AddTo(this);
        }
        #endregion
    }
}
