// Stand-in for UniRx: Subject (a small working replacement that hands the Rx work to System.Reactive).
using System;

namespace UniRx
{
    /// <summary>Passes each OnNext, OnError and OnCompleted to its current subscribers.</summary>
    public sealed class Subject<T> : IObservable<T>, IObserver<T>, IDisposable
    {
        private readonly System.Reactive.Subjects.Subject<T> m_Inner = new System.Reactive.Subjects.Subject<T>();

        public void OnNext(T value)
        {
            m_Inner.OnNext(value);
        }

        public void OnError(Exception error)
        {
            m_Inner.OnError(error);
        }

        public void OnCompleted()
        {
            m_Inner.OnCompleted();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return m_Inner.Subscribe(observer);
        }

        public void Dispose()
        {
            m_Inner.Dispose();
        }
    }
}
