// Stand-in for UniRx: Observable factories and operators (a small working replacement that hands the Rx work to System.Reactive).
using System;
using System.Reactive.Concurrency;
using RxObservable = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class Observable
    {
        /// <summary>Gives the value at once, then completes.</summary>
        public static IObservable<T> Return<T>(T value)
        {
            return RxObservable.Return(value, ImmediateScheduler.Instance);
        }

        /// <summary>
        /// Adds a handler on subscribe and removes it on dispose; each call of the handler gives a
        /// value. The handler is added on the subscribing thread, at once.
        /// </summary>
        public static IObservable<T> FromEvent<T>(Action<Action<T>> addHandler, Action<Action<T>> removeHandler)
        {
            return RxObservable.FromEvent<T>(addHandler, removeHandler, ImmediateScheduler.Instance);
        }

        public static IObservable<T> Merge<T>(params IObservable<T>[] sources)
        {
            return RxObservable.Merge(sources);
        }

        /// <summary>
        /// Gives 0, 1, 2, ... once per frame, from the Update of a hidden MonoBehaviour, starting
        /// with the first Update after subscribing.
        /// </summary>
        public static IObservable<long> EveryUpdate()
        {
            return RxObservable.Create<long>(observer =>
            {
                long count = 0;
                Action tick = () => observer.OnNext(count++);
                return UpdateRunner.Add(tick);
            });
        }

        public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector)
        {
            return RxObservable.Select(source, selector);
        }

        public static IObservable<TResult> SelectMany<T, TResult>(this IObservable<T> source, Func<T, IObservable<TResult>> selector)
        {
            return RxObservable.SelectMany(source, selector);
        }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return RxObservable.Where(source, predicate);
        }

        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source)
        {
            return RxObservable.DistinctUntilChanged(source);
        }
    }
}
