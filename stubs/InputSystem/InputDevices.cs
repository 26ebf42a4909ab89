// Stand-in for the Unity Input System package: devices, controls and the InputSystem entry point.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;

namespace UnityEngine.InputSystem {
    public enum InputDeviceChange {
        Added,
        Removed
    }

    /// <summary>One named control of a device ("j", "buttonSouth", "leftStick"...).</summary>
    public class InputControl {
        internal InputControl(InputDevice device, string name) {
            this.device = device;
            this.name = name;
        }

        public string name { get; }
        public InputDevice device { get; }
        public string path => "/" + device.name + "/" + name;

        public override string ToString() => path;
    }

    /// <summary>
    /// A device the host adds and drives: controls are named as the bindings name them after the
    /// slash; a button holds (1, 0) while pressed, a stick or dpad holds its Vector2.
    /// </summary>
    public class InputDevice {
        private readonly Dictionary<string, Vector2> m_Values = new(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, InputControl> m_Controls = new(StringComparer.OrdinalIgnoreCase);

        public string name { get; internal set; }
        public string displayName { get; internal set; }
        public int deviceId { get; internal set; }
        internal bool added { get; set; }

        public override string ToString() => name;

        /// <summary>Stand-in only: presses a button control; nothing happens if it is already held.</summary>
        public void Press(string control) {
            if (!added || IsPressed(control))
                return;
            m_Values[control] = new Vector2(1f, 0f);
            InputSystem.OnControlChanged(this);
            InputSystem.OnButtonPressed(this, GetControl(control));
        }

        /// <summary>Stand-in only: releases a button control.</summary>
        public void Release(string control) {
            if (!added || !m_Values.Remove(control))
                return;
            InputSystem.OnControlChanged(this);
        }

        /// <summary>Stand-in only: sets a stick or dpad control ("leftStick", "dpad").</summary>
        public void SetStick(string control, Vector2 value) {
            if (!added)
                return;
            m_Values[control] = value;
            InputSystem.OnControlChanged(this);
        }

        internal InputControl GetControl(string control) {
            if (!m_Controls.TryGetValue(control, out var result)) {
                result = new InputControl(this, control);
                m_Controls[control] = result;
            }
            return result;
        }

        internal bool IsPressed(string control) => InputBindingPath.IsPressed(ReadControl(control));

        internal Vector2 ReadControl(string control) =>
            m_Values.TryGetValue(control, out var value) ? value : new Vector2(0f, 0f);

        /// <summary>True for "*" or a layout name of this device's class or a base class.</summary>
        internal bool IsLayout(string layout) {
            if (layout == "*")
                return true;
            for (var type = GetType(); type != null && type != typeof(object); type = type.BaseType) {
                if (string.Equals(type.Name, layout, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>Value of a binding path ("&lt;Keyboard&gt;/j") on this device; zero when it does not apply.</summary>
        internal Vector2 Read(string path) {
            if (!InputBindingPath.TryParse(path, out var layout, out var control) || !IsLayout(layout))
                return new Vector2(0f, 0f);
            return ReadControl(control);
        }
    }

    public class Keyboard : InputDevice {
    }

    public class Gamepad : InputDevice {
    }

    /// <summary>Splits "&lt;Layout&gt;/control" binding paths.</summary>
    internal static class InputBindingPath {
        public static bool TryParse(string path, out string layout, out string control) {
            layout = control = null;
            if (string.IsNullOrEmpty(path))
                return false;
            int slash = path.IndexOf('/');
            if (slash <= 0 || slash == path.Length - 1)
                return false;
            layout = path.Substring(0, slash).Trim('<', '>');
            control = path.Substring(slash + 1);
            return true;
        }

        public static bool IsPressed(Vector2 value) => value.x * value.x + value.y * value.y >= 0.25f;
    }

    /// <summary>The connected devices, their change and button-press notifications, and the enabled actions.</summary>
    public static class InputSystem {
        private static readonly List<InputDevice> s_Devices = new();
        private static readonly List<InputAction> s_EnabledActions = new();
        private static readonly Dictionary<string, int> s_KeyPressFrames = new(StringComparer.OrdinalIgnoreCase);
        private static Subject<InputControl> s_AnyButtonPress = new();
        private static int s_NextDeviceId = 1;

        public static event Action<InputDevice, InputDeviceChange> onDeviceChange;

        /// <summary>Emits the control on every button press of any connected device.</summary>
        public static IObservable<InputControl> onAnyButtonPress => s_AnyButtonPress;

        public static IReadOnlyList<InputDevice> devices => s_Devices.ToArray();

        public static T AddDevice<T>() where T : InputDevice, new() {
            var device = new T();
            string baseName = typeof(T).Name;
            string deviceName = baseName;
            for (int i = 1; s_Devices.Any(d => d.name == deviceName); i++)
                deviceName = baseName + i;
            device.name = deviceName;
            device.displayName = deviceName;
            device.deviceId = s_NextDeviceId++;
            device.added = true;
            s_Devices.Add(device);
            onDeviceChange?.Invoke(device, InputDeviceChange.Added);
            return device;
        }

        public static void RemoveDevice(InputDevice device) {
            if (device == null || !s_Devices.Remove(device))
                return;
            device.added = false;
            // Actions recompute without the device, so a move it held is canceled.
            foreach (var action in s_EnabledActions.ToArray())
                if (action.enabled)
                    action.Reevaluate();
            onDeviceChange?.Invoke(device, InputDeviceChange.Removed);
        }

        /// <summary>
        /// Stand-in only (the engine's Input.GetKeyDown): a keyboard pressed the key in the current
        /// frame. A press between frames belongs to the next frame.
        /// </summary>
        public static bool WasKeyPressedThisFrame(string keyControlName) =>
            keyControlName != null &&
            s_KeyPressFrames.TryGetValue(keyControlName, out int frame) &&
            frame == Time.frameCount;

        /// <summary>Stand-in only: removes every device without notifications and drops all listeners and state.</summary>
        public static void Reset() {
            foreach (var device in s_Devices)
                device.added = false;
            s_Devices.Clear();
            foreach (var action in s_EnabledActions.ToArray())
                action.ResetState();
            s_EnabledActions.Clear();
            s_KeyPressFrames.Clear();
            onDeviceChange = null;
            s_AnyButtonPress = new Subject<InputControl>();
            s_NextDeviceId = 1;
        }

        internal static IEnumerable<InputDevice> ConnectedDevices => s_Devices;

        internal static void RegisterEnabled(InputAction action) {
            if (!s_EnabledActions.Contains(action))
                s_EnabledActions.Add(action);
        }

        internal static void UnregisterEnabled(InputAction action) => s_EnabledActions.Remove(action);

        /// <summary>Every enabled action whose filters let the device through recomputes its value.</summary>
        internal static void OnControlChanged(InputDevice device) {
            foreach (var action in s_EnabledActions.ToArray()) {
                if (action.enabled && action.AllowsDevice(device))
                    action.Reevaluate();
            }
        }

        internal static void OnButtonPressed(InputDevice device, InputControl control) {
            if (device is Keyboard)
                s_KeyPressFrames[control.name] = Time.frameCount + 1;
            s_AnyButtonPress.OnNext(control);
        }
    }
}
