// Stand-in for UniRx: ReactiveCollection (a small working replacement written from this project's callers; only its list part is used).
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UniRx
{
    public interface IReadOnlyReactiveCollection<T> : IEnumerable<T>
    {
        int Count { get; }
        T this[int index] { get; }
    }

    /// <summary>A list (Add, Insert, Remove, RemoveAt, Clear, Count, indexer).</summary>
    public class ReactiveCollection<T> : Collection<T>, IReadOnlyReactiveCollection<T>
    {
    }
}
