/*
 * Manages which UI screen is shown. Screen prefabs are loaded from Addressables or Resources,
 * instantiated through the Zenject container under a main canvas, and swapped in with a DOTween
 * sequence chosen by the incoming screen's transition type. ActiveScreen moves the current screen
 * into LastScreen, lays out and orders the new one, and plays the sequence; when it finishes,
 * OnSequenceCompleted destroys the previous screen's GameObject. All transition tweens share one
 * per-instance id, so starting a new screen first completes any transition still running.
 */
using System;
using AddressablesRX;
using DG.Tweening;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using Zenject;

namespace ProjectTemplate
{
    public abstract class BaseUIController : MonoBehaviour
    {
        /// <summary>
        /// Used to instantiate screens so their injected members are filled by the same container.
        /// </summary>
        [Inject]
        protected DiContainer diContainer;

        [Header("Screen Root")]
        [SerializeField]
        private RectTransform m_MainCanvas;
        public RectTransform MainCanvas { get { return m_MainCanvas; } }

        public BaseScreenViewModel CurrentScreen { get; protected set; }
        public BaseScreenViewModel LastScreen { get; protected set; }

        /// <summary>
        /// The initializer runs once per controller, giving each instance its own id for tagging
        /// and killing its sequences.
        /// </summary>
        protected virtual string TweenId { get; } = Guid.NewGuid().ToString();

        /// <summary>
        /// Emits the loaded prefab asset, not an instance, or null if the load did not succeed;
        /// pass it to ActiveScreen to create the screen.
        /// </summary>
        public virtual IObservable<GameObject> LoadScreen(AssetReferenceGameObject assetRef)
        {
            return AddressablesRXAssetLoader.LoadAsset<GameObject>(assetRef).Select(delegate(AsyncOperationHandle<GameObject> handle)
            {
                if (handle.Status != AsyncOperationStatus.Succeeded)
                {
                    return null;
                }

                return handle.Result;
            });
        }
        
        /// <summary>
        /// The string is used as an Addressables key.
        /// </summary>
        public virtual IObservable<GameObject> LoadScreen(string adressablePath)
        {
            return AddressablesRXAssetLoader.LoadAsset<GameObject>(adressablePath).Select(delegate(AsyncOperationHandle<GameObject> handle)
            {
                if (handle.Status != AsyncOperationStatus.Succeeded)
                {
                    return null;
                }

                return handle.Result;
            });
        }

        /// <summary>
        /// Loads the prefab synchronously from a Resources folder path, then follows the GameObject
        /// overload.
        /// </summary>
        public void ActiveScreen(string prefabResource, bool animated = true)
        {
            ActiveScreen(Resources.Load<GameObject>(prefabResource), animated);
        }

        public void ActiveScreen(GameObject prefab, bool animated = true)
        {
            // Passing true completes a running transition rather than dropping it, so its
            // OnComplete callbacks, including OnSequenceCompleted, run now and destroy the older
            // screen before LastScreen is overwritten.
            DOTween.Kill(TweenId, true);

            var screenGameObject = diContainer.InstantiatePrefab(prefab);
            var screenViewModel = screenGameObject.GetComponent<BaseScreenViewModel>();

            if(screenViewModel == null)
            {
                Debug.LogError("[BaseUIController.ActiveScreen] ScreenViewModel is missing on Screen Prefab Gameobject.");
                // The instance that was just created is destroyed, and LastScreen is left as it was.
                Destroy(screenGameObject);
                return;
            }

            // On the first call there is no current screen, so LastScreen keeps its value.
            if(CurrentScreen != null)
            {
                LastScreen = CurrentScreen;
            }

            CurrentScreen = screenViewModel;
            screenGameObject.transform.SetParent(MainCanvas.transform);
            screenGameObject.transform.localScale = Vector3.one;

            // Stretches the screen to fill the canvas: anchors at the corners and a zero size
            // delta give zero offsets on every side.
            var rectTr = screenGameObject.GetComponent<RectTransform>();
            rectTr.anchoredPosition = Vector2.zero;
            rectTr.anchorMin = Vector2.zero;
            rectTr.anchorMax = Vector2.one;
            rectTr.sizeDelta = Vector2.zero;
            
            BaseScreenViewModel lastBaseViewModel = null;
            if(LastScreen != null)
            {
                lastBaseViewModel = LastScreen.GetComponent<BaseScreenViewModel>();
                // First siblings draw behind later ones, so after these two calls the new screen
                // comes first and the previous screen covers it until a transition reorders or
                // hides it.
                lastBaseViewModel.transform.SetAsFirstSibling();
            }
            screenViewModel.transform.SetAsFirstSibling();

            // The completion handler is attached to the whole sequence, so the old screen is
            // destroyed only after every step, including both screens' lifecycle calls, has run.
            SetSequence(screenViewModel, lastBaseViewModel, animated).OnComplete(OnSequenceCompleted);
        }

        /// <summary>
        /// Builds the transition from the incoming screen's ScreenTransitionType; each step pairs a
        /// Show or Hide tween with the matching will and did lifecycle calls on its start and
        /// completion.
        /// </summary>
        protected virtual Sequence SetSequence(BaseScreenViewModel currentBaseViewModel, BaseScreenViewModel lastBaseViewModel, bool animated = true)
        {
            var sequence = DOTween.Sequence().SetId(TweenId);
            // Sequential: the previous screen hides fully, then the new one shows.
            if(currentBaseViewModel.ScreenTransitionType == ScreenTransitionType.AppearByCrossFading)
            {
                if(lastBaseViewModel != null)
                {
                    sequence.Append(lastBaseViewModel.Hide(animated).OnStart(delegate
                    {
                        
                        lastBaseViewModel.OnWillDesappear(animated);
                        
                    }).OnComplete(delegate
                    {
                        lastBaseViewModel.OnDidDisappear(animated);
                    }));
                }

                sequence.Append(currentBaseViewModel.Show(animated).OnStart(delegate
                {
                    currentBaseViewModel.OnWillAppear(animated);
                }).OnComplete(delegate
                {
                    currentBaseViewModel.OnDidAppear(animated);
                }));
            } 
            else if(currentBaseViewModel.ScreenTransitionType == ScreenTransitionType.AppearBySimultaneousCrossFading)
            {
                if(lastBaseViewModel != null)
                {
                    sequence.Append(lastBaseViewModel.Hide(animated).OnStart(delegate
                    {
                        
                        lastBaseViewModel.OnWillDesappear(animated);
                        
                    }).OnComplete(delegate
                    {
                        lastBaseViewModel.OnDidDisappear(animated);
                    }));
                }

                // Join starts the show at the same time as the hide appended just before it; with
                // no previous screen it simply starts at time zero.
                sequence.Join(currentBaseViewModel.Show(animated).OnStart(delegate
                {
                    currentBaseViewModel.OnWillAppear(animated);
                }).OnComplete(delegate
                {
                    currentBaseViewModel.OnDidAppear(animated);
                }));
            }
            else if(currentBaseViewModel.ScreenTransitionType == ScreenTransitionType.AppearByFadingOutPreviousScreen)
            {
                // The new screen is shown instantly behind the previous one, which then hides, so
                // the fade reveals it.
                currentBaseViewModel.transform.SetAsFirstSibling();
                sequence.Append(currentBaseViewModel.Show(false).OnStart(delegate
                {

                    currentBaseViewModel.OnWillAppear(false);

                }).OnComplete(delegate
                {
                    currentBaseViewModel.OnDidAppear(false);
                }));
                if(lastBaseViewModel != null)
                {
                    sequence.Append(lastBaseViewModel.Hide(animated).OnStart(delegate
                    {
                        lastBaseViewModel.OnWillDesappear(animated);

                    }).OnComplete(delegate
                    {
                        lastBaseViewModel.OnDidDisappear(animated);
                    }));
                }
            }
            else
            {
                sequence.Append(currentBaseViewModel.Show(animated).OnStart(delegate
                {
                    currentBaseViewModel.OnWillAppear(animated);

                }).OnComplete(delegate
                {
                    currentBaseViewModel.OnDidAppear(animated);
                }));
                if(lastBaseViewModel != null)
                {
                    // Moving the previous screen to first sibling puts the new screen in front of
                    // it while the new one shows, before the old one hides.
                    lastBaseViewModel.transform.SetAsFirstSibling();
                    sequence.Append(lastBaseViewModel.Hide(animated).OnStart(delegate
                    {
                        lastBaseViewModel.OnWillDesappear(animated);

                    }).OnComplete(delegate
                    {
                        lastBaseViewModel.OnDidDisappear(animated);
                    }));
                }
            }
            return sequence;
        }

        /// <summary>
        /// Only the previous screen is destroyed, and CurrentScreen stays; a subclass that
        /// overrides this takes over that cleanup.
        /// </summary>
        protected virtual void OnSequenceCompleted()
        {
            if(LastScreen != null)
            {
                Destroy(LastScreen.gameObject);
            }
        }
    }
}
