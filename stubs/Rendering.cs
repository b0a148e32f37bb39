// Stand-in for the Unity engine's meshes, materials, cameras, sound and animators: not the engine.
// Nothing is drawn or heard; these keep what the game's scripts set and read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Holds mesh, material, camera, sound and animator values without drawing anything. Mesh
    /// arrays are copied on every get and set, a filter or renderer swaps in its own copy of a
    /// shared mesh or material on first read, and an animator moves through one layer of states as
    /// Step is called.
    /// </summary>
    public class Mesh : Object
    {
        Vector3[] vertexArray = new Vector3[0];
        int[] triangleArray = new int[0];
        Vector2[] uvArray = new Vector2[0];

        public Mesh() { }

        internal Mesh(Mesh source)
        {
            name = source.name;
            vertexArray = source.vertexArray;
            triangleArray = source.triangleArray;
            uvArray = source.uvArray;
            isReadable = source.isReadable;
        }

        public bool isReadable { get; private set; } = true;
        public Vector3[] vertices { get => (Vector3[])vertexArray.Clone(); set => vertexArray = (Vector3[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])uvArray.Clone(); set => uvArray = (Vector2[])value.Clone(); }

        /// <summary>Indices beyond the vertex count are refused.</summary>
        public int[] triangles
        {
            get => (int[])triangleArray.Clone();
            set
            {
                if (value.Any(i => i < 0 || i >= vertexArray.Length)) { Debug.Log("Mesh.triangles: an index is beyond the vertex count."); return; }
                triangleArray = (int[])value.Clone();
            }
        }

        /// <summary>
        /// These compute nothing in this stub, unlike Unity, which derives normals, tangents and UV
        /// metrics from the mesh.
        /// </summary>
        public void RecalculateNormals() { }
        public void RecalculateTangents() { }
        public void RecalculateUVDistributionMetrics(float tolerance) { }
        public void UploadMeshData(bool markNoLongerReadable) => isReadable &= !markNoLongerReadable;
    }

    public class MeshFilter : Component
    {
        Mesh current;
        [NonSerialized] bool own;

        /// <summary>The first read gives this filter its own copy of a mesh that it shares.</summary>
        public Mesh mesh
        {
            get
            {
                if (!own && current != null) { current = new Mesh(current); own = true; }
                return current;
            }
            set { current = value; own = true; }
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;

        public Material() { }
        public Material(Material source) { name = source.name; color = source.color; }

        public void Lerp(Material start, Material end, float t) => color = Color.Lerp(start.color, end.color, t);
    }

    public class MeshRenderer : Component
    {
        public bool enabled = true;
        Material current;
        [NonSerialized] bool own;

        /// <summary>Reading gives this renderer its own copy of the material it was given.</summary>
        public Material material
        {
            get
            {
                if (!own && current != null) { current = new Material(current); own = true; }
                return current;
            }
            set { current = value; own = false; }
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Picks the first enabled camera, unlike Unity, which looks for one tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);
    }

    public class Sprite : Object { }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true once set, unlike Unity, where it turns false when the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public static class RenderSettings
    {
        public static float ambientIntensity = 1;
    }

    public class CanvasGroup : Behaviour
    {
        public bool interactable = true;
        public float alpha = 1;
    }

    public class AnimationClip : Object
    {
        public float length;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip;
    }

    public struct AnimatorStateInfo
    {
        readonly string state;
        internal AnimatorStateInfo(string state) { this.state = state; }
        public bool IsName(string name) => state == name;
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>
    /// Keeps parameters and one layer of states. Play enters a state at once; a state other than
    /// the default lasts its clip's length, then the default state is entered.
    /// </summary>
    public class Animator : Behaviour
    {
        public string defaultState;
        readonly Dictionary<string, (AnimationClip clip, StateMachineBehaviour[] behaviours)> states = new Dictionary<string, (AnimationClip, StateMachineBehaviour[])>();
        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        [NonSerialized] string state;
        [NonSerialized] float stateTime;

        /// <summary>The host sets up a state as the controller asset would.</summary>
        public void AddState(string name, float clipLength, params StateMachineBehaviour[] behaviours) =>
            states[name] = (new AnimationClip { name = name, length = clipLength }, behaviours);

        public int GetInteger(string name) => parameters.TryGetValue(name, out object v) ? (int)v : 0;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) ? (float)v : 0;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetBool(string name, bool value) => parameters[name] = value;

        public void Play(string stateName)
        {
            state = stateName;
            stateTime = 0;
            if (!states.TryGetValue(stateName, out var s)) { return; }
            foreach (StateMachineBehaviour b in s.behaviours) { b.OnStateEnter(this, new AnimatorStateInfo(stateName), 0); }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(state);

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) =>
            state != null && states.TryGetValue(state, out var s) ? new[] { new AnimatorClipInfo { clip = s.clip } } : new AnimatorClipInfo[0];

        internal void Step(float deltaTime)
        {
            if (state == null)
            {
                if (defaultState != null) { Play(defaultState); }
                return;
            }
            stateTime += deltaTime;
            if (state != defaultState && states.TryGetValue(state, out var s) && stateTime >= s.clip.length) { Play(defaultState); }
        }
    }
}
