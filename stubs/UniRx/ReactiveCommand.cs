// Stand-in for UniRx: ReactiveCommand (a small working replacement that hands the Rx work to System.Reactive).
using System;

namespace UniRx
{
    /// <summary>Execute gives its parameter to the subscribers.</summary>
    public class ReactiveCommand<T> : IObservable<T>, IDisposable
    {
        private readonly System.Reactive.Subjects.Subject<T> m_Inner = new System.Reactive.Subjects.Subject<T>();

        public void Execute(T parameter)
        {
            m_Inner.OnNext(parameter);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return m_Inner.Subscribe(observer);
        }

        /// <summary>Completes the subscribers.</summary>
        public void Dispose()
        {
            m_Inner.OnCompleted();
            m_Inner.Dispose();
        }
    }

    public class ReactiveCommand : ReactiveCommand<Unit>
    {
        public void Execute()
        {
            Execute(Unit.Default);
        }
    }
}
