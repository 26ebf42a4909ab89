using System;
using UniRx;
using UnityEngine;
using UnityEngine.InputSystem;

namespace MaskAttack.Core.Services {
    /// <summary>
    /// One player's gameplay input: movement as reactive values and the four mask buttons as
    /// events.
    /// </summary>
    public interface IInputService {
        IReadOnlyReactiveProperty<Vector2> Move { get; }
        IReadOnlyReactiveProperty<Vector2> MoveWorldXZ { get; }

        IObservable<Unit> OnActionRed { get; }
        IObservable<Unit> OnActionBlue { get; }
        IObservable<Unit> OnActionGreen { get; }
        IObservable<Unit> OnActionYellow { get; }

        void SetEnabled(bool enabled);

        /// <summary>
        /// A null device lets every connected device drive the input.
        /// </summary>
        void SetDevice(InputDevice device);
    }
}
