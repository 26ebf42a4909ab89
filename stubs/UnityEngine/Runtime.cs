// Stand-in for the Unity engine: time, logging, input, quitting, PlayerPrefs, Resources, assets and attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Fixed at one sixtieth of a second here, unlike Unity, where it is the measured length of
        /// the last frame; the tests count frames against it.
        /// </summary>
        public static float deltaTime => 1f / 60f;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    public enum KeyCode { Escape, N }

    public static class Input
    {
        /// <summary>Reads the same keyboard as the Input System stand-in.</summary>
        public static bool GetKeyDown(KeyCode key) => InputSystem.InputSystem.WasKeyPressedThisFrame(key.ToString().ToLowerInvariant());
    }

    public static class Application
    {
        public static void Quit() => Engine.QuitRequested = true;
    }

    /// <summary>Kept in a file, so saved settings outlive a run.</summary>
    public static class PlayerPrefs
    {
        /// <summary>Stand-in only: where the values are kept.</summary>
        public static string FilePath { get; set; } = Path.Combine(AppContext.BaseDirectory, "settings.playerprefs");

        static Dictionary<string, string> Read() => File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Select(l => l.Split('\t', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        static void Write(string key, string value)
        {
            var values = Read();
            values[key] = value;
            File.WriteAllLines(FilePath, values.Select(p => p.Key + "\t" + p.Value));
        }

        public static bool HasKey(string key) => Read().ContainsKey(key);
        public static int GetInt(string key) => Read().TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : 0;
        public static string GetString(string key) => Read().TryGetValue(key, out string v) ? v : "";
        public static void SetInt(string key, int value) => Write(key, value.ToString());
        public static void SetString(string key, string value) => Write(key, value);
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        /// <summary>Stand-in only: what a Resources folder holds at that path.</summary>
        public static void Register(string path, Object asset) => s_Assets[path] = asset;

        public static T Load<T>(string path) where T : Object => s_Assets.TryGetValue(path, out Object asset) ? asset as T : null;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var instance = (T)Activator.CreateInstance(typeof(T), true);
            instance.name = typeof(T).Name;
            return instance;
        }
    }

    /// <summary>Blank placeholder art.</summary>
    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Behaviour
    {
        public Material sharedMaterial;
        Material m_Instance;

        /// <summary>A copy for this renderer alone, made on first use.</summary>
        public Material material => m_Instance ??= sharedMaterial != null ? Object.Instantiate(sharedMaterial) : new Material { name = "Default" };
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play(bool withChildren = true) => isPlaying = true;
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) => isPlaying = false;
    }

    public class CharacterController : Behaviour
    {
        /// <summary>
        /// Adds the motion straight to the position with no collision, unlike Unity's
        /// CharacterController, which slides along and stops at colliders.
        /// </summary>
        public void Move(Vector3 motion) => transform.position += motion;
    }

    public class Collider : Behaviour { }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;
    }

    public static class Physics
    {
        /// <summary>Every active sphere collider of the scene that overlaps the sphere.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Object.FindObjectsOfType<SphereCollider>()
                .Where(c => c.enabled && Vector3.Distance(c.transform.position + c.center, position) <= radius + c.radius)
                .ToArray<Collider>();
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }

    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
    }
}

namespace UnityEngine.Scripting
{
    public sealed class PreserveAttribute : Attribute { }
}

namespace UnityEngine.Events
{
    public class UnityEvent { }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }

    public abstract class BaseInputModule : UIBehaviour { }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

        protected virtual void OnEnable()
        {
            if (current == null)
                current = this;
        }

        protected virtual void OnDisable()
        {
            if (current == this)
                current = null;
        }
    }
}

namespace UnityEngine.UI
{
    public class Selectable : EventSystems.UIBehaviour { }

    public class Button : Selectable { }
}
