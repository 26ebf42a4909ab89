// Stand-in for UniRx: ReactiveProperty (a small working replacement that hands the Rx work to System.Reactive).
using System;
using System.Collections.Generic;

namespace UniRx
{
    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }
    }

    /// <summary>
    /// A value that gives its current value to each new subscriber, then every change (setting an
    /// equal value gives nothing).
    /// </summary>
    public class ReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IDisposable
    {
        private readonly System.Reactive.Subjects.BehaviorSubject<T> m_Inner;
        private T m_Value;

        public ReactiveProperty() : this(default(T))
        {
        }

        public ReactiveProperty(T initialValue)
        {
            m_Value = initialValue;
            m_Inner = new System.Reactive.Subjects.BehaviorSubject<T>(initialValue);
        }

        public T Value
        {
            get { return m_Value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(m_Value, value))
                    return;
                m_Value = value;
                m_Inner.OnNext(value);
            }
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
}
