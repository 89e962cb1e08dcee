// Stand-in for the Unity engine and the Unity packages the scripts use (SceneManagement, Events, UI,
// TextMeshPro, XR Interaction Toolkit, Collections). Not Unity: a plain in-process world that holds the
// objects the host builds and runs their messages frame by frame (Engine.Step).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Unity.Collections { }

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public string name { get; set; }

        public static void Destroy(Object obj) => Engine.ToDestroy.Add(obj);
        public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).kept = true;
        public static T FindObjectOfType<T>() => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() => Engine.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();

        /// <summary>
        /// Unlike Unity's Instantiate, the copy keeps the original's name without "(Clone)",
        /// carries over only fields marked SerializeField, does not copy the position and does not
        /// clone child objects.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Component
        {
            GameObject copy = new GameObject(original.gameObject.name) { active = false };
            foreach (Component c in original.gameObject.components.Skip(1))
            {
                Component clone = copy.AddComponent(c.GetType());
                foreach (FieldInfo f in Engine.Fields(c.GetType()).Where(f => f.IsDefined(typeof(SerializeField)))) f.SetValue(clone, f.GetValue(c));
            }
            copy.SetActive(true);
            return copy.GetComponent<T>();
        }

        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal bool kept, active = true;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Engine.Objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => !destroyed && active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only Awake runs here; Unity also sends OnEnable or OnDisable when activation changes.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
            Engine.Awake(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Engine.Awake(this);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// A method that no component has is skipped silently, whereas Unity's default SendMessage
        /// logs an error when nothing receives it.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToArray()) Engine.Call(mb, methodName, value);
        }
    }

    public class Component : Object
    {
        internal bool awoken;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
        /// <summary>
        /// Includes inactive children, which Unity leaves out unless asked to include them.
        /// </summary>
        public T[] GetComponentsInChildren<T>() => gameObject.components.OfType<T>().Concat(transform.children.SelectMany(t => t.GetComponentsInChildren<T>())).ToArray();
    }

    public class Transform : Component
    {
        private Transform _parent;
        internal readonly List<Transform> children = new();
        /// <summary>
        /// A plain stored value: moving a parent does not move its children, unlike Unity's world
        /// position.
        /// </summary>
        public Vector3 position { get; set; }

        /// <summary>
        /// Re-parenting leaves the transform in the old parent's children, and null throws here,
        /// whereas Unity moves it between parents and accepts null to detach it.
        /// </summary>
        public Transform parent { get => _parent; set => (_parent = value).children.Add(this); }
    }

    public class Behaviour : Component { public bool enabled { get; set; } = true; }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        private object _wait;
        private float _resumeAt;
        private int _frame = -1;

        internal void Run()
        {
            if (Engine.Frame <= _frame || Time.time < _resumeAt || _wait is Coroutine { done: false }) return;
            try
            {
                if (routine.MoveNext())
                {
                    (_wait, _frame) = (routine.Current, Engine.Frame);
                    _resumeAt = _wait is WaitForSeconds w ? Time.time + w.seconds : 0;
                    return;
                }
            }
            catch (Exception e) { Debug.LogException(e); }
            done = true;
        }
    }

    public class WaitForSeconds { internal readonly float seconds; public WaitForSeconds(float seconds) => this.seconds = seconds; }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = this, routine = routine };
            Engine.Coroutines.Add(c);
            c.Run();
            return c;
        }

        public void StopAllCoroutines() => Engine.Coroutines.FindAll(c => c.owner == (object)this).ForEach(c => c.done = true);
    }

    public class ScriptableObject : Object { public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>(); }

    public class Camera : Behaviour { }
    public class Collider : Component { }
    /// <summary>
    /// The size is ignored and nothing is allocated.
    /// </summary>
    public class Texture2D : Object { public Texture2D(int width, int height) { } }
    public class SkinnedMeshRenderer : Component { public Material[] materials { get; set; } }

    public class Material : Object
    {
        private readonly Dictionary<object, object> _values = new();
        public void SetColor(int nameID, Color value) => _values[nameID] = value;
        public Color GetColor(int nameID) => (Color)_values.GetValueOrDefault(nameID, default(Color));
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public void SetTexture(string name, Texture2D value) => _values[name] = value;
        public Texture2D GetTexture(string name) => (Texture2D)_values.GetValueOrDefault(name);
        public void EnableKeyword(string keyword) => _values[keyword] = true;
        public void DisableKeyword(string keyword) => _values.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => _values.ContainsKey(keyword);
    }

    public static class Shader
    {
        private static readonly Dictionary<string, int> _ids = new();
        public static int PropertyToID(string name) => _ids.TryGetValue(name, out int id) ? id : _ids[name] = _ids.Count;
    }

    public struct Color { public float r, g, b, a; public static Color black => new Color { a = 1 }; }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) => (this.x, this.y) = (x, y);
        public static float Distance(Vector2 a, Vector2 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
        public static float Distance(Vector3 a, Vector3 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// A fixed 0.02 s per frame, while Unity's deltaTime follows real frame time.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float fixedDeltaTime => 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    public class SerializeField : Attribute { }
    public abstract class PropertyAttribute : Attribute { }
    public class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }

    // The host's side: builds scenes, fills serialized fields and runs frames.
    public static class Engine
    {
        internal static readonly List<GameObject> Objects = new();
        internal static readonly List<Object> ToDestroy = new();
        internal static readonly List<Coroutine> Coroutines = new();
        private static bool _building;
        public static int Frame { get; private set; }

        public static T Build<T>(Func<T> build)
        {
            _building = true;
            try { return build(); }
            finally
            {
                _building = false;
                Objects.ToList().ForEach(Awake);
            }
        }

        public static T With<T>(this T target, string field, object value)
        {
            Fields(target.GetType()).First(f => f.Name == field).SetValue(target, value);
            return target;
        }

        internal static IEnumerable<FieldInfo> Fields(Type type) => type == null ? Enumerable.Empty<FieldInfo>()
            : type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Concat(Fields(type.BaseType));

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Frame++;
                Time.time += Time.deltaTime;
                foreach (MonoBehaviour mb in Live().Where(m => !m.started))
                {
                    mb.started = true;
                    Call(mb, "Start", null);
                }
                // FixedUpdate runs exactly once per frame here, where Unity may run it zero or
                // several times; LateUpdate is never called.
                foreach (MonoBehaviour mb in Live()) Call(mb, "FixedUpdate", null);
                foreach (MonoBehaviour mb in Live()) Call(mb, "Update", null);
                foreach (Coroutine c in Coroutines.ToArray()) if (!c.done && !c.owner.destroyed) c.Run();
                Coroutines.RemoveAll(c => c.done || c.owner.destroyed);
                DestroyPending();
            }
        }

        public static void Run(float seconds) => Step((int)MathF.Ceiling(seconds / Time.deltaTime));

        public static void Reset()
        {
            Objects.ForEach(Object.Destroy);
            DestroyPending();
            Coroutines.Clear();
            SceneManager.Reset();
            Frame = 0;
            Time.time = 0;
        }

        private static MonoBehaviour[] Live() => Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>())
            .Where(m => m.enabled && m.awoken && !m.destroyed).ToArray();

        internal static void Awake(GameObject go)
        {
            if (_building || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray().Where(c => !c.awoken))
            {
                c.awoken = true;
                if (c is MonoBehaviour mb) Call(mb, "Awake", null);
            }
            foreach (Transform child in go.transform.children.ToArray()) Awake(child.gameObject);
        }

        internal static void Call(MonoBehaviour target, string method, object arg)
        {
            MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try { m?.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        // Destroy takes effect here, at the end of the frame, and calls OnDestroy.
        private static void DestroyPending()
        {
            for (int i = 0; i < ToDestroy.Count; i++)
            {
                Object obj = ToDestroy[i];
                if (obj is null || obj.destroyed) continue;
                obj.destroyed = true;
                if (obj is GameObject go)
                {
                    ToDestroy.AddRange(go.components);
                    ToDestroy.AddRange(go.transform.children.Select(t => t.gameObject));
                    Objects.Remove(go);
                }
                else if (obj is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy", null);
            }
            ToDestroy.Clear();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        private static Scene _active;
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => _active;
        /// <summary>
        /// Always gives a scene with that name, where Unity gives an invalid scene for one that is
        /// not loaded.
        /// </summary>
        public static Scene GetSceneByName(string name) => new Scene { name = name };
        public static void SetActiveScene(Scene scene) => _active = scene;
        internal static void Reset() => (_active, sceneLoaded) = (default, null);

        // Single destroys every root that DontDestroyOnLoad does not keep; the host builds the new scene.
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            // Loading is synchronous and sceneLoaded fires inside this call, whereas Unity's
            // LoadScene completes on the next frame; old roots are only queued, so they live until
            // the frame ends.
            Scene scene = new Scene { name = sceneName };
            if (mode == LoadSceneMode.Single)
            {
                Engine.Objects.Where(g => g.transform.parent is null && !g.kept).ToList().ForEach(Object.Destroy);
                _active = scene;
            }
            sceneLoaded?.Invoke(scene, mode);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        private UnityAction _calls;
        public void AddListener(UnityAction call) => _calls += call;
        public void RemoveAllListeners() => _calls = null;
        public void Invoke() => _calls?.Invoke();
    }

    public class UnityEvent<T0>
    {
        private UnityAction<T0> _calls;
        public void AddListener(UnityAction<T0> call) => _calls += call;
        public void RemoveListener(UnityAction<T0> call) => _calls -= call;
        public void Invoke(T0 arg0) => _calls?.Invoke(arg0);
    }
}

namespace UnityEngine.UI
{
    public class Selectable : Behaviour { public bool interactable { get; set; } = true; }
    public class Button : Selectable { public UnityEvent onClick { get; } = new(); }
    public class Image : Behaviour { public float fillAmount { get; set; } }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour { public string text { get; set; } }

    public class TMP_Dropdown : UnityEngine.UI.Selectable
    {
        public record OptionData(string text);

        private int _value;
        public List<OptionData> options { get; set; } = new();
        public UnityEvent<int> onValueChanged { get; } = new();

        public int value
        {
            get => _value;
            set
            {
                if (_value != value) onValueChanged.Invoke(_value = value);
            }
        }
    }
}

namespace UnityEngine.XR.Interaction.Toolkit
{
    public interface IXRInteractor { }
    public interface IXRSelectInteractable { }
    public interface IXRSelectInteractor : IXRInteractor { List<IXRSelectInteractable> interactablesSelected { get; } }

    public class XRInteractionManager : MonoBehaviour
    {
        private readonly List<IXRInteractor> _interactors = new();
        public void RegisterInteractor(IXRInteractor interactor) => _interactors.Add(interactor);
        public void GetRegisteredInteractors(List<IXRInteractor> results) => results.AddRange(_interactors);
        /// <summary>
        /// Only empties the list; the toolkit ends each selection with its select-exit events.
        /// </summary>
        public void CancelInteractorSelection(IXRSelectInteractor interactor) => interactor.interactablesSelected.Clear();
    }

    public class XRBaseInteractor : MonoBehaviour, IXRSelectInteractor
    {
        public XRInteractionManager interactionManager;
        public List<IXRSelectInteractable> interactablesSelected { get; } = new();
        /// <summary>
        /// interactionManager must be set before Awake; the toolkit finds or creates a manager when
        /// none is set.
        /// </summary>
        private void Awake() => interactionManager.RegisterInteractor(this);
    }
}
