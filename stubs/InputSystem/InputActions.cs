// Stand-in for the Unity Input System package: actions, action maps, action assets and references.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem.Utilities {
    /// <summary>A read-only view of an array; a null array reads as an empty list.</summary>
    public readonly struct ReadOnlyArray<T> : IReadOnlyList<T> {
        private readonly T[] m_Array;
        public ReadOnlyArray(T[] array) => m_Array = array;
        public int Count => m_Array?.Length ?? 0;
        public T this[int index] => m_Array[index];
        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)(m_Array ?? Array.Empty<T>())).GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        public static implicit operator ReadOnlyArray<T>(T[] array) => new(array);
    }
}

namespace UnityEngine.InputSystem {
    public enum InputActionType {
        Value,
        Button,
        PassThrough
    }

    /// <summary>A plain path binding, or a composite ("2DVector") with its named parts.</summary>
    internal sealed class InputBinding {
        public string Path;
        public bool IsComposite;
        public List<KeyValuePair<string, string>> Parts = new();

        public InputBinding Clone() =>
            new InputBinding { Path = Path, IsComposite = IsComposite, Parts = new List<KeyValuePair<string, string>>(Parts) };

        public Vector2 Read(InputDevice device) {
            if (!IsComposite)
                return device.Read(Path);
            float x = 0f, y = 0f;
            foreach (var part in Parts) {
                if (!InputBindingPath.IsPressed(device.Read(part.Value)))
                    continue;
                // The composite name kept in Path is never consulted here. Every composite is read
                // from its part names into a clamped, length-limited Vector2, so a
                // "negative"/"positive" pair lands on x. Unity instead picks the behaviour and
                // value type from the composite's registered type.
                switch (part.Key.ToLowerInvariant()) {
                    case "up": y += 1f; break;
                    case "down": y -= 1f; break;
                    case "left": case "negative": x -= 1f; break;
                    case "right": case "positive": x += 1f; break;
                }
            }
            x = Math.Clamp(x, -1f, 1f);
            y = Math.Clamp(y, -1f, 1f);
            float length = MathF.Sqrt(x * x + y * y);
            return length > 1f ? new Vector2(x / length, y / length) : new Vector2(x, y);
        }
    }

    public class InputAction {
        private readonly List<InputBinding> m_Bindings = new();
        private Vector2 m_Value;

        internal InputAction(string name, InputActionType type) {
            this.name = name;
            this.type = type;
        }

        public string name { get; }
        public InputActionType type { get; }
        public string expectedControlType { get; set; }
        public bool enabled { get; private set; }
        internal InputActionMap actionMap { get; set; }

        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void AddBinding(string path) => m_Bindings.Add(new InputBinding { Path = path });

        public CompositeSyntax AddCompositeBinding(string composite) {
            var binding = new InputBinding { Path = composite, IsComposite = true };
            m_Bindings.Add(binding);
            return new CompositeSyntax(binding);
        }

        /// <summary>A Value action performs at once if a bound control is already actuated.</summary>
        public void Enable() {
            if (enabled)
                return;
            enabled = true;
            InputSystem.RegisterEnabled(this);
            if (type == InputActionType.Value) {
                m_Value = default;
                Reevaluate();
            } else {
                m_Value = ComputeValue();
            }
        }

        /// <summary>Disabling gives no canceled event; the value silently returns to zero.</summary>
        public void Disable() {
            if (!enabled)
                return;
            InputSystem.UnregisterEnabled(this);
            ResetState();
        }

        internal void ResetState() {
            enabled = false;
            m_Value = default;
        }

        internal bool AllowsDevice(InputDevice device) => actionMap == null || actionMap.AllowsDevice(device);

        /// <summary>Recomputes the value from every binding on the allowed devices and raises the events its type calls for.</summary>
        internal void Reevaluate() {
            Vector2 old = m_Value;
            m_Value = ComputeValue();
            bool changed = old.x != m_Value.x || old.y != m_Value.y;
            switch (type) {
                case InputActionType.Button:
                    bool was = InputBindingPath.IsPressed(old), now = InputBindingPath.IsPressed(m_Value);
                    if (!was && now)
                        performed?.Invoke(new CallbackContext(this, m_Value));
                    else if (was && !now)
                        canceled?.Invoke(new CallbackContext(this, m_Value));
                    break;
                case InputActionType.PassThrough:
                    if (changed)
                        performed?.Invoke(new CallbackContext(this, m_Value));
                    break;
                default:
                    if (!changed)
                        break;
                    if (m_Value.x != 0f || m_Value.y != 0f)
                        performed?.Invoke(new CallbackContext(this, m_Value));
                    else
                        canceled?.Invoke(new CallbackContext(this, m_Value));
                    break;
            }
        }

        /// <summary>The most actuated binding wins.</summary>
        private Vector2 ComputeValue() {
            Vector2 best = default;
            float bestMagnitude = 0f;
            foreach (var device in InputSystem.ConnectedDevices) {
                if (!AllowsDevice(device))
                    continue;
                foreach (var binding in m_Bindings) {
                    Vector2 value = binding.Read(device);
                    float magnitude = value.x * value.x + value.y * value.y;
                    if (magnitude > bestMagnitude) {
                        best = value;
                        bestMagnitude = magnitude;
                    }
                }
            }
            return best;
        }

        internal InputAction Clone() {
            var copy = new InputAction(name, type) { expectedControlType = expectedControlType };
            foreach (var binding in m_Bindings)
                copy.m_Bindings.Add(binding.Clone());
            return copy;
        }

        public override string ToString() => actionMap == null ? name : actionMap.name + "/" + name;

        public class CompositeSyntax {
            private readonly InputBinding m_Binding;

            internal CompositeSyntax(InputBinding binding) => m_Binding = binding;

            public CompositeSyntax With(string name, string binding) {
                m_Binding.Parts.Add(new KeyValuePair<string, string>(name, binding));
                return this;
            }
        }

        public readonly struct CallbackContext {
            private readonly Vector2 m_Value;

            internal CallbackContext(InputAction action, Vector2 value) {
                this.action = action;
                m_Value = value;
            }

            public InputAction action { get; }

            /// <summary>Vector2 as is; float as the value's length (1 for a pressed button).</summary>
            public T ReadValue<T>() where T : struct {
                // Only Vector2 and float are handled. Any other T gives default here, where Unity
                // throws InvalidOperationException on a type mismatch. The float is the vector's
                // length, so a negative-axis value reads as positive, for example (-1, 0) reads 1.
                if (typeof(T) == typeof(Vector2))
                    return (T)(object)m_Value;
                if (typeof(T) == typeof(float))
                    return (T)(object)MathF.Sqrt(m_Value.x * m_Value.x + m_Value.y * m_Value.y);
                return default;
            }
        }
    }

    public class InputActionMap : IDisposable {
        private readonly List<InputAction> m_Actions = new();
        private InputDevice[] m_Devices;

        public InputActionMap(string name) => this.name = name;

        public string name { get; }
        public IReadOnlyList<InputAction> actions => m_Actions;
        public bool enabled => m_Actions.Any(a => a.enabled);

        /// <summary>Device filter: no value lets every device through; a list, even an empty one, only its devices.</summary>
        public ReadOnlyArray<InputDevice>? devices {
            get => m_Devices == null ? null : m_Devices;
            set => m_Devices = value?.ToArray();
        }

        public InputAction AddAction(string name, InputActionType type = default, string binding = null) {
            var action = new InputAction(name, type) { actionMap = this };
            if (binding != null)
                action.AddBinding(binding);
            m_Actions.Add(action);
            return action;
        }

        public InputAction FindAction(string actionName, bool throwIfNotFound = false) {
            var action = m_Actions.FirstOrDefault(a => string.Equals(a.name, actionName, StringComparison.OrdinalIgnoreCase));
            if (action == null && throwIfNotFound)
                throw new ArgumentException($"No action '{actionName}' in map '{name}'");
            return action;
        }

        public void Enable() {
            foreach (var action in m_Actions)
                action.Enable();
        }

        public void Disable() {
            foreach (var action in m_Actions)
                action.Disable();
        }

        public void Dispose() => Disable();

        internal bool AllowsDevice(InputDevice device) => m_Devices == null || Array.IndexOf(m_Devices, device) >= 0;

        internal InputActionMap Clone() {
            var copy = new InputActionMap(name) { m_Devices = m_Devices?.ToArray() };
            foreach (var action in m_Actions) {
                var actionCopy = action.Clone();
                actionCopy.actionMap = copy;
                copy.m_Actions.Add(actionCopy);
            }
            return copy;
        }

        public override string ToString() => name;
    }

    public class InputActionAsset : ScriptableObject {
        private List<InputActionMap> m_Maps = new();

        public IReadOnlyList<InputActionMap> actionMaps => m_Maps;

        public InputActionMap FindActionMap(string mapName, bool throwIfNotFound = false) {
            var map = m_Maps.FirstOrDefault(m => string.Equals(m.name, mapName, StringComparison.OrdinalIgnoreCase));
            if (map == null && throwIfNotFound)
                throw new ArgumentException($"No action map '{mapName}' in asset '{name}'");
            return map;
        }

        public void Enable() {
            foreach (var map in m_Maps)
                map.Enable();
        }

        public void Disable() {
            foreach (var map in m_Maps)
                map.Disable();
        }

        private void AddMap(InputActionMap map) => m_Maps.Add(map);

        /// <summary>Deep copy: new maps, actions and bindings, all disabled, filters copied.</summary>
        protected internal override Object CloneForInstantiate() {
            var copy = (InputActionAsset)base.CloneForInstantiate();
            copy.m_Maps = new List<InputActionMap>();
            foreach (var map in m_Maps)
                copy.AddMap(map.Clone());
            return copy;
        }

        /// <summary>Reads Unity's .inputactions JSON (name, maps, their actions and bindings).</summary>
        public static InputActionAsset FromJson(string json) {
            // Only names, action types, expectedControlType, paths and composite markers are read.
            // Ids, interactions, processors, groups and control schemes in the JSON are ignored,
            // though Unity's FromJson loads them.
            using var document = JsonDocument.Parse(json);
            var root = document.RootElement;
            var asset = CreateInstance<InputActionAsset>();
            asset.name = GetString(root, "name") ?? "";
            if (!root.TryGetProperty("maps", out var maps))
                return asset;
            foreach (var mapJson in maps.EnumerateArray()) {
                var map = new InputActionMap(GetString(mapJson, "name"));
                if (mapJson.TryGetProperty("actions", out var actions)) {
                    foreach (var actionJson in actions.EnumerateArray()) {
                        var type = Enum.TryParse(GetString(actionJson, "type"), true, out InputActionType t) ? t : InputActionType.Value;
                        var action = map.AddAction(GetString(actionJson, "name"), type);
                        action.expectedControlType = GetString(actionJson, "expectedControlType");
                    }
                }
                if (mapJson.TryGetProperty("bindings", out var bindings)) {
                    InputAction.CompositeSyntax composite = null;
                    foreach (var bindingJson in bindings.EnumerateArray()) {
                        var action = map.FindAction(GetString(bindingJson, "action") ?? "");
                        string path = GetString(bindingJson, "path");
                        if (GetBool(bindingJson, "isComposite")) {
                            string compositeName = path?.Split('(')[0];
                            composite = action?.AddCompositeBinding(compositeName);
                        } else if (GetBool(bindingJson, "isPartOfComposite")) {
                            composite?.With(GetString(bindingJson, "name"), path);
                        } else {
                            composite = null;
                            action?.AddBinding(path);
                        }
                    }
                }
                asset.AddMap(map);
            }
            return asset;
        }

        private static string GetString(JsonElement element, string property) =>
            element.TryGetProperty(property, out var value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;

        private static bool GetBool(JsonElement element, string property) =>
            element.TryGetProperty(property, out var value) && value.ValueKind == JsonValueKind.True;
    }

    public class InputActionReference {
        private InputActionReference(InputAction action) => this.action = action;

        public InputAction action { get; }

        public static InputActionReference Create(InputAction action) => new InputActionReference(action);

        public override string ToString() => action?.ToString() ?? "(none)";
    }
}
