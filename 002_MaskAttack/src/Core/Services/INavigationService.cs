using MaskAttack.Core.Model;
using UniRx;

namespace MaskAttack.Core.Services {
    /// <summary>
    /// The screen state machine; State gives the current state on subscribe and every change
    /// after.
    /// </summary>
    public interface INavigationService {
        IReadOnlyReactiveProperty<NavigationState> State { get; }

        void Replay();
        void GoNext();
        void SetState(NavigationState state);
    }
}
