using System;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace ProjectTemplate
{
    /// <summary>
    /// Base for a screen's root view model: it shows and hides the screen by fading the
    /// CanvasGroup on its GameObject, and receives the Will/Did appear and disappear calls of the
    /// controller that runs the transition.
    /// </summary>
    public class BaseScreenViewModel : BaseViewModel
    {
        #region Dependencies
        [Inject]
        protected DiContainer diContainer;
        #endregion

        #region Fields
        [Header("Screen Transition")]
        [SerializeField]
        private ScreenTransitionType m_ScreenTransitionType = ScreenTransitionType.AppearOverPreviousScreen;
        public ScreenTransitionType ScreenTransitionType { get { return m_ScreenTransitionType; } }

        /// <summary>
        /// Seconds of an animated fade; a fade that is not animated takes no time.
        /// </summary>
        [SerializeField]
        private float m_TransitionDuration = 0.3f;

        /// <summary>
        /// This is evaluated once per instance, so the tweens of one screen share an id and can
        /// be stopped together.
        /// </summary>
        protected virtual string TweenId { get; } = Guid.NewGuid().ToString();
        #endregion

        #region Show / Hide
        /// <summary>
        /// Returns the fade of the screen's CanvasGroup to 1; the caller decides when it runs,
        /// for example by appending it to a sequence.
        /// </summary>
        public Tween Show(bool animated)
        {
            return GetCanvasGroup().DOFade(1f, animated ? m_TransitionDuration : 0f);
        }

        /// <summary>
        /// Returns the fade of the screen's CanvasGroup to 0.
        /// </summary>
        public Tween Hide(bool animated)
        {
            return GetCanvasGroup().DOFade(0f, animated ? m_TransitionDuration : 0f);
        }

        /// <summary>
        /// A screen without a CanvasGroup gets one, so every screen can fade.
        /// </summary>
        private CanvasGroup GetCanvasGroup()
        {
            CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
            if(canvasGroup == null)
            {
                canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
            return canvasGroup;
        }
        #endregion

        #region Transition Callbacks
        public virtual void OnWillAppear(bool animated)
        {
        }

        public virtual void OnDidAppear(bool animated)
        {
        }

        public virtual void OnWillDesappear(bool animated)
        {
        }

        public virtual void OnDidDisappear(bool animated)
        {
        }
        #endregion
    }
}
