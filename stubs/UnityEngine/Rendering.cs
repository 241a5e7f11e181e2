// Stand-in for Unity's rendering and animation components: no pictures are drawn; they hold what the scripts set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Materials, renderers, render settings, cameras and animators only store values here, and
    /// nothing changes between calls unless the host calls Animator.Advance; there, states follow
    /// the controller's trigger list and a timer, where Unity plays animation clips.
    /// </summary>
    public class Texture : Object { }

    public class Sprite : Object { }

    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        public Color color = Color.white;
        public Texture mainTexture;

        public Material() { }

        public Material(Material source)
        {
            color = source.color;
            mainTexture = source.mainTexture;
            _floats = new Dictionary<string, float>(source._floats);
        }

        public float GetFloat(string propertyName) => _floats.TryGetValue(propertyName, out float value) ? value : 0;
        public void SetFloat(string propertyName, float value) => _floats[propertyName] = value;
    }

    public class Renderer : Component
    {
        [SerializeField] private Material sharedMaterial = new Material();
        [NonSerialized] private bool _ownsMaterial;

        /// <summary>As in Unity, the first use gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (!_ownsMaterial) sharedMaterial = new Material(sharedMaterial);
                _ownsMaterial = true;
                return sharedMaterial;
            }
            set { sharedMaterial = value; _ownsMaterial = true; }
        }
    }

    public static class RenderSettings
    {
        public static bool fog;
        public static float fogEndDistance = 300;
        public static Material skybox;

        internal static void Reset()
        {
            fog = false;
            fogEndDistance = 300;
            skybox = null;
        }
    }

    public class Canvas : Behaviour { }

    /// <summary>
    /// ScreenPointToRay ignores its position argument and always casts from the camera along its
    /// forward axis, whereas Unity casts through the given screen point.
    /// </summary>
    public class Camera : Behaviour
    {
        /// <summary>The ray through the middle of the view, the only point the scripts ask for.</summary>
        public Ray ScreenPointToRay(Vector3 position) => new Ray(transform.position, transform.forward);
    }

    /// <summary>The controller asset the host supplies: each state with the trigger that enters it and its events.</summary>
    public class RuntimeAnimatorController : Object
    {
        internal readonly List<(string state, string trigger, (float time, string method)[] events)> states =
            new List<(string, string, (float, string)[])>();
        public string defaultState = "Idle";

        public RuntimeAnimatorController State(string state, string trigger, params (float time, string method)[] events)
        {
            states.Add((state, trigger, events));
            return this;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) => state == name;
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        [NonSerialized] private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        [NonSerialized] private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        [NonSerialized] private readonly HashSet<string> _triggers = new HashSet<string>();
        [NonSerialized] private AnimatorStateInfo _current;

        public float GetFloat(string name) => _floats.TryGetValue(name, out float value) ? value : 0;
        public void SetFloat(string name, float value) => _floats[name] = value;
        public bool GetBool(string name) => _bools.TryGetValue(name, out bool value) && value;
        public void SetBool(string name, bool value) => _bools[name] = value;
        public void SetTrigger(string name) => _triggers.Add(name);
        public void ResetTrigger(string name) => _triggers.Remove(name);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            _current.state ??= runtimeAnimatorController?.defaultState;
            return _current;
        }

        /// <summary>A set trigger enters its state; a state's time grows by one a second, firing its events, and at one returns to the default state.</summary>
        internal void Advance(float deltaTime)
        {
            if (runtimeAnimatorController == null) return;
            AnimatorStateInfo current = GetCurrentAnimatorStateInfo(0);
            foreach (var (state, trigger, _) in runtimeAnimatorController.states)
            {
                if (state == current.state || !_triggers.Remove(trigger)) continue;
                _current = new AnimatorStateInfo { state = state };
                return;
            }
            float before = current.normalizedTime, after = before + deltaTime;
            _current.normalizedTime = after;
            foreach (var (state, _, events) in runtimeAnimatorController.states)
            {
                if (state != current.state) continue;
                foreach (var (time, method) in events)
                    if (before < time && time <= after) Engine.SendToAll(gameObject, method);
                if (after >= 1) _current = new AnimatorStateInfo { state = runtimeAnimatorController.defaultState };
            }
        }
    }
}
