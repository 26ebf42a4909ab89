/*
 * Keeps the current screen as a reactive NavigationState that starts at Intro. GoNext moves the
 * state along Intro, PlayersSelection, InGame and GameOver. Replay jumps straight to InGame, and
 * SetState sets any value directly. Subscribers to State see each assignment. Each frame, Tick
 * watches for Escape to quit the application.
 */
using System;
using MaskAttack.Core.Model;
using MaskAttack.Core.Services;
using UniRx;
using UnityEngine;
using Zenject;

namespace MaskAttack.Core.Services {
    public class NavigationService_MainImpl : INavigationService, ITickable, IInitializable, IDisposable {

        #region INavigationService

        IReadOnlyReactiveProperty<NavigationState> INavigationService.State => m_State;

        void INavigationService.Replay() {
            m_State.Value = NavigationState.InGame;
        }

        /// <summary>
        /// GameOver and any value not listed stay at GameOver. Leaving that state needs Replay or
        /// SetState.
        /// </summary>
        void INavigationService.GoNext() {
            switch (m_State.Value) {
                case NavigationState.Intro:
                    m_State.Value = NavigationState.PlayersSelection;
                    return;
                case NavigationState.PlayersSelection:
                    m_State.Value = NavigationState.InGame;
                    return;
                case NavigationState.InGame:
                    m_State.Value = NavigationState.GameOver;
                    return;
                case NavigationState.GameOver:
                default:
                    m_State.Value = NavigationState.GameOver;
                    return;
            }
        }

        void INavigationService.SetState(NavigationState state) {
            m_State.Value = state;
        }

        #endregion

        #region IInitializable

        public void Initialize() {
            
        }

        #endregion
        
        #region ITickable

        /// <summary>
        /// Zenject polls this every frame through ITickable, and it uses the legacy Input class.
        /// Application.Quit has no effect in the editor.
        /// </summary>
        public void Tick() {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                Application.Quit();
                return;
            }
        }
        
        #endregion

        #region IDisposable

        public void Dispose() {
            m_Disposables.Dispose();
        }

        #endregion
        
        #region Implementation

        private readonly ReactiveProperty<NavigationState> m_State = new(NavigationState.Intro);

        protected CompositeDisposable m_Disposables = new();
        
        #endregion
    }
}
