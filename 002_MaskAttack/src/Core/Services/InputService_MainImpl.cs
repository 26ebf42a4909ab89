/*
 * Builds a Unity Input System action map in code for gameplay input and republishes it through
 * UniRx as a Vector2 move value and four colour button commands. Zenject calls Initialize.
 * Initialize builds the actions before wiring the streams, because wiring subscribes to the
 * actions' events immediately. Only after that does it apply the stored device and enabled flag.
 * SetEnabled and SetDevice may run before Initialize, and in that case they only store their value
 * until the map exists. All stream subscriptions share one CompositeDisposable, which Dispose
 * releases before disabling and disposing the map.
 */
using System;
using MaskAttack.Core.Model;
using MaskAttack.Core.Services;
using UniRx;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Utilities;
using Zenject;

namespace MaskAttack.Core.Services {
    public class InputService_MainImpl : IInputService, IInitializable, IDisposable {
        
        #region IInputService

        IReadOnlyReactiveProperty<Vector2> IInputService.Move => m_Move;
        IReadOnlyReactiveProperty<Vector2> IInputService.MoveWorldXZ => m_MoveWorldXZ;

        IObservable<Unit> IInputService.OnActionRed => m_OnActionRed;
        IObservable<Unit> IInputService.OnActionBlue => m_OnActionBlue;
        IObservable<Unit> IInputService.OnActionGreen => m_OnActionGreen;
        IObservable<Unit> IInputService.OnActionYellow => m_OnActionYellow;

        /// <summary>
        /// Turning input off also zeroes both move values, so listeners are not left with the last
        /// direction. The stream handlers check the same flag as well.
        /// </summary>
        void IInputService.SetEnabled(bool enabled) {
            m_Enabled = enabled;

            if (m_ActionMap != null) {
                if (m_Enabled)
                    m_ActionMap.Enable();
                else
                    m_ActionMap.Disable();
            }

            if (!m_Enabled) {
                m_Move.Value = Vector2.zero;
                m_MoveWorldXZ.Value = Vector2.zero;
            }
        }

        /// <summary>
        /// A null device lifts the restriction so the map listens to every connected device. A
        /// non-null device limits the map to that single device.
        /// </summary>
        void IInputService.SetDevice(InputDevice device) {
            m_Device = device;

            if (m_ActionMap != null) {
                m_ActionMap.devices = m_Device != null
                    ? new InputDevice[] { m_Device }
                    : (ReadOnlyArray<InputDevice>?)null;
            }
        }

        #endregion

        #region IInitializable

        public void Initialize() {
            BuildActions();
            WireReactiveStreams();
            // Re-applies the device and enabled flag that SetDevice and SetEnabled may have stored
            // before the map existed.
            m_ActionMap.devices=m_Device != null
                ? new InputDevice[] { m_Device }
                : (ReadOnlyArray<InputDevice>?)null;
            if (m_Enabled)
                m_ActionMap.Enable();
            else
                m_ActionMap.Disable();
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Subscriptions are released first, which removes their handlers from the actions before
        /// the map that owns them is disabled and disposed.
        /// </summary>
        public void Dispose() {
            m_Disposables.Dispose();

            try {
                m_ActionMap?.Disable();
                m_ActionMap?.Dispose();
            } catch { }
        }
        
        #endregion

        
        #region Implementation

        private void BuildActions() {
            m_ActionMap = new InputActionMap("Gameplay");

            // A Value action typed as Vector2. The left stick, the d-pad and both key composites
            // all drive this one action.
            m_MoveAction = m_ActionMap.AddAction("Move", type: InputActionType.Value);
            m_MoveAction.expectedControlType = "Vector2";

            m_MoveAction.AddBinding("<Gamepad>/leftStick");
            m_MoveAction.AddBinding("<Gamepad>/dpad");

            // The 2DVector composite turns four keys into one vector. Holding W and D gives up
            // plus right, which the composite's default mode normalizes to about (0.71, 0.71).
            var keyboardComposite = m_MoveAction.AddCompositeBinding("2DVector");
            keyboardComposite.With("Up", "<Keyboard>/w");
            keyboardComposite.With("Down", "<Keyboard>/s");
            keyboardComposite.With("Left", "<Keyboard>/a");
            keyboardComposite.With("Right", "<Keyboard>/d");

            // A second composite lets the arrow keys work alongside WASD.
            var arrowsComposite = m_MoveAction.AddCompositeBinding("2DVector");
            arrowsComposite.With("Up", "<Keyboard>/upArrow");
            arrowsComposite.With("Down", "<Keyboard>/downArrow");
            arrowsComposite.With("Left", "<Keyboard>/leftArrow");
            arrowsComposite.With("Right", "<Keyboard>/rightArrow");

            // Each colour is a Button action with one gamepad face button and one keyboard key.
            m_ActionRed = m_ActionMap.AddAction("ActionRed", type: InputActionType.Button);
            m_ActionBlue = m_ActionMap.AddAction("ActionBlue", type: InputActionType.Button);
            m_ActionGreen = m_ActionMap.AddAction("ActionGreen", type: InputActionType.Button);
            m_ActionYellow = m_ActionMap.AddAction("ActionYellow", type: InputActionType.Button);

            m_ActionGreen.AddBinding("<Gamepad>/buttonSouth");  // A
            m_ActionRed.AddBinding("<Gamepad>/buttonEast");     // B
            m_ActionBlue.AddBinding("<Gamepad>/buttonWest");    // X
            m_ActionYellow.AddBinding("<Gamepad>/buttonNorth"); // Y
            
            m_ActionRed.AddBinding("<Keyboard>/j"); // B
            m_ActionBlue.AddBinding("<Keyboard>/k");    // X
            m_ActionGreen.AddBinding("<Keyboard>/l");     // A
            m_ActionYellow.AddBinding("<Keyboard>/i"); // Y
        }

        private void WireReactiveStreams() {
            // Performed carries each new stick or key value, and canceled fires on release with a
            // zero value. Merging the two lets Move drop back to (0, 0) when input stops instead
            // of holding the last direction.
            Observable.Merge(
                    Observable.FromEvent<InputAction.CallbackContext>(
                        h => m_MoveAction.performed += h,
                        h => m_MoveAction.performed -= h),
                    Observable.FromEvent<InputAction.CallbackContext>(
                        h => m_MoveAction.canceled += h,
                        h => m_MoveAction.canceled -= h))
                .Subscribe(ctx => {
                    if (!m_Enabled) return;
                    var v = ctx.ReadValue<Vector2>();
                    m_Move.Value = v;
                    // Holds the same numbers as Move, so input (0.5, -1) gives (0.5, -1) in both
                    // properties.
                    m_MoveWorldXZ.Value = new Vector2(v.x, v.y);
                })
                .AddTo(m_Disposables);

            BindButtonToCommand(m_ActionRed, m_OnActionRed);
            BindButtonToCommand(m_ActionBlue, m_OnActionBlue);
            BindButtonToCommand(m_ActionGreen, m_OnActionGreen);
            BindButtonToCommand(m_ActionYellow, m_OnActionYellow);
        }

        /// <summary>
        /// Each performed event, i.e. each press, executes the colour's ReactiveCommand once unless
        /// input is switched off. The subscription goes into the shared disposables so Dispose
        /// detaches it.
        /// </summary>
        private void BindButtonToCommand(InputAction action, ReactiveCommand<Unit> command) {
            m_Disposables.Add(
                Observable
                .FromEvent<InputAction.CallbackContext>(
                    h => action.performed += h,
                    h => action.performed -= h)
                .Subscribe(_ => {
                    if (!m_Enabled) return;
                    command.Execute(Unit.Default);
                }));
        }

        private InputActionMap m_ActionMap;
        private InputAction m_MoveAction;
        private InputAction m_ActionRed;
        private InputAction m_ActionBlue;
        private InputAction m_ActionGreen;
        private InputAction m_ActionYellow;
        private InputDevice m_Device;

        private readonly ReactiveProperty<Vector2> m_Move = new(Vector2.zero);
        private readonly ReactiveProperty<Vector2> m_MoveWorldXZ = new(Vector2.zero);
        
        private readonly ReactiveCommand<Unit> m_OnActionRed = new();
        private readonly ReactiveCommand<Unit> m_OnActionBlue = new();
        private readonly ReactiveCommand<Unit> m_OnActionGreen = new();
        private readonly ReactiveCommand<Unit> m_OnActionYellow = new();
        
        /// <summary>
        /// Starts true, so input is live after Initialize unless SetEnabled(false) was called
        /// first.
        /// </summary>
        private bool m_Enabled = true;
        
        /// <summary>
        /// Holds every subscription made by WireReactiveStreams and BindButtonToCommand.
        /// </summary>
        protected CompositeDisposable m_Disposables = new();
        
        #endregion

        /// <summary>
        /// Zenject placeholder factory for creating further instances through the container.
        /// </summary>
        public class Factory : PlaceholderFactory<InputService_MainImpl> {
        }
    }
}
