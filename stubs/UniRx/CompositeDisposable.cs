// Stand-in for UniRx: CompositeDisposable (a small working replacement that hands the work to System.Reactive).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UniRx
{
    /// <summary>
    /// Disposes every item it holds when disposed; an item added after that is disposed at once.
    /// Remove and Clear dispose the items they take out.
    /// </summary>
    public sealed class CompositeDisposable : ICollection<IDisposable>, IDisposable
    {
        private readonly System.Reactive.Disposables.CompositeDisposable m_Inner = new System.Reactive.Disposables.CompositeDisposable();

        public int Count => m_Inner.Count;

        public bool IsReadOnly => false;

        public void Add(IDisposable item)
        {
            m_Inner.Add(item);
        }

        public bool Remove(IDisposable item)
        {
            return m_Inner.Remove(item);
        }

        public void Clear()
        {
            m_Inner.Clear();
        }

        public bool Contains(IDisposable item)
        {
            return m_Inner.Contains(item);
        }

        public void CopyTo(IDisposable[] array, int arrayIndex)
        {
            m_Inner.CopyTo(array, arrayIndex);
        }

        public void Dispose()
        {
            m_Inner.Dispose();
        }

        public IEnumerator<IDisposable> GetEnumerator()
        {
            return m_Inner.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
