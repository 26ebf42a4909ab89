// Stand-in for UniRx: AddTo (a small working replacement written from this project's callers).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public static class DisposableExtensions
    {
        /// <summary>
        /// Disposes the item when the component's GameObject is destroyed (at once if it already
        /// is).
        /// </summary>
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            if (disposable == null)
                return disposable;
            if (component == null)
            {
                disposable.Dispose();
                return disposable;
            }

            GameObject gameObject = component.gameObject;
            DisposeOnDestroyTrigger trigger = gameObject.GetComponent<DisposeOnDestroyTrigger>();
            if (trigger == null)
                trigger = gameObject.AddComponent<DisposeOnDestroyTrigger>();
            trigger.Add(disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
        {
            if (disposable == null)
                return disposable;
            container.Add(disposable);
            return disposable;
        }
    }

    /// <summary>The hidden component that disposes what AddTo gave it when its GameObject is destroyed.</summary>
    internal sealed class DisposeOnDestroyTrigger : MonoBehaviour
    {
        private CompositeDisposable m_Disposables;

        public void Add(IDisposable disposable)
        {
            if (m_Disposables == null)
                m_Disposables = new CompositeDisposable();
            m_Disposables.Add(disposable);
        }

        private void OnDestroy()
        {
            if (m_Disposables != null)
                m_Disposables.Dispose();
        }
    }
}
