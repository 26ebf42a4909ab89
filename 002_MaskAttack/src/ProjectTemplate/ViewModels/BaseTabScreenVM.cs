/*
 * Abstract screen that hosts one child screen at a time inside m_MainRectTransform. ShowScreen
 * instantiates a prefab through diContainer, stretches it over the container, then runs one
 * DOTween sequence tagged with TweenId that shows the new screen and hides the previous one in
 * parallel. When that sequence completes or is killed, the previous screen is deactivated and
 * destroyed, so CurrentScreen is the live screen and LastScreen the one being removed.
 */
using UnityEngine;
using DG.Tweening;
namespace ProjectTemplate.ViewModels
{
    public abstract class BaseTabScreenVM : BaseScreenViewModel
    {
        /// <summary>
        /// Child screens implementing this get a reference back to the tab screen that created
        /// them.
        /// </summary>
        public interface INavigationScreenContent
        {
            void setParentNavigationScreen(BaseTabScreenVM parent);
        }
        [Header("Sub Screens Navigation")]
        [SerializeField] private RectTransform m_MainRectTransform;
        public BaseScreenViewModel CurrentScreen { get; private set; }
        public BaseScreenViewModel LastScreen { get; private set; }

        /// <summary>
        /// Unity calls Reset in the editor when the component is added or reset, so the container
        /// defaults to this object's own RectTransform.
        /// </summary>
        private void Reset()
        {
            if(m_MainRectTransform == null)
            {
                m_MainRectTransform = GetComponent<RectTransform>();
            }
        }

        public void ShowScreen(GameObject prefab, bool animated = true)
        {
            // Completing any running transition first runs its callback while LastScreen still
            // points at the screen it was removing, before LastScreen is reassigned below.
            DOTween.Kill(TweenId, true);
            var screenGameobject = diContainer.InstantiatePrefab(prefab);
            var screenViewModel = screenGameobject.GetComponent<BaseScreenViewModel>();
            if (screenViewModel == null)
            {
                Debug.LogError("[BaseMainScreenVM.ActiveScreen] ScreenViewModel is missing on Screen Prefab Gameobject.");
                Destroy(screenGameobject);
                return;
            }
            var rectTransform = screenViewModel.GetComponent<RectTransform>();
            if(screenViewModel is INavigationScreenContent navigationScreenContent)
            {
                navigationScreenContent.setParentNavigationScreen(this);
            }
            LastScreen = CurrentScreen;
            screenGameobject.transform.SetParent(m_MainRectTransform.transform);
            screenGameobject.transform.localScale = Vector3.one;
            screenGameobject.transform.localPosition = Vector3.zero;
            // Zero anchoredPosition and sizeDelta with anchors from 0 to 1 make the new screen
            // fill the container exactly.
            rectTransform.anchoredPosition = Vector2.zero;
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.sizeDelta = Vector2.zero;
            rectTransform.ForceUpdateRectTransforms();
            if (LastScreen != null)
            {
                // Moves the outgoing screen to the back so the incoming one draws over it.
                LastScreen.transform.SetAsFirstSibling();
            }
            else
            {
                // The first screen has nothing to transition from, so it appears without
                // animation.
                animated = false;
            }
            CurrentScreen = screenViewModel;
            var sequence = DOTween.Sequence()
                .SetId(TweenId);
            var appearSequence = DOTween.Sequence()
                .OnStart(() =>
                {
                    screenViewModel.OnWillAppear(animated);
                })
                .OnComplete(() =>
                {
                    screenViewModel.OnDidAppear(animated);
                });
            if (animated)
            {
                appearSequence.Join(screenViewModel.Show(true));
            }
            else {

                appearSequence.Join(screenViewModel.Show(false));
            }
            sequence.Join(appearSequence);
            if (LastScreen != null)
            {
                var desappearSequence = DOTween.Sequence();
                
                if (animated)
                {
                    desappearSequence.Append(LastScreen.Hide(true));
                }
                else
                {
                    desappearSequence.Join(LastScreen.Hide(false));
                }
                sequence.Join(desappearSequence
                  .OnStart(() =>
                  {
                      LastScreen.OnWillDesappear(animated);
                  })
                  .OnComplete(() =>
                  {
                      LastScreen.OnDidDisappear(animated);

                  }));
            }
            
            TweenCallback callback = () =>
            {
                LastScreen?.gameObject.SetActive(false);
                if (LastScreen?.gameObject != null)
                {
                    Destroy(LastScreen?.gameObject);
                }
            };
            // Registered on both kill and completion so the previous screen is removed whether the
            // transition finishes or is cut short by the next ShowScreen.
            sequence.OnKill(callback);
            sequence.OnComplete(callback);
        }

    }
}
