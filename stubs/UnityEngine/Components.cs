// Stand-in for the Unity engine: plain components, assets and render settings. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled)
                        return c;
                }
                return null;
            }
        }
    }

    public enum LightShadows { None, Hard }

    public class Light : Behaviour
    {
        public float intensity = 1f;
        public Color color = Color.white;
        public LightShadows shadows;
    }

    public class LensFlare : Behaviour
    {
        public float brightness = 1f;
    }

    public class Cloth : Behaviour { }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Width and height are ignored in this stub, whereas Unity's Texture2D keeps them and
        /// reports them through its width and height properties.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    /// <summary>Only the main colour is kept; shader properties feed no renderer here.</summary>
    public class Material : Object
    {
        public Color color = Color.white;
        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }
        /// <summary>
        /// Both setters have empty bodies in this stub. In Unity the material stores the value, and
        /// GetFloat or GetColor returns it afterward.
        /// </summary>
        public void SetFloat(string property, float value) { }
        public void SetColor(string property, Color value) { }
    }

    public class Renderer : Component
    {
        bool instanced;
        public bool enabled = true;
        public Material sharedMaterial;

        /// <summary>This renderer's own copy of its material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!instanced && sharedMaterial != null)
                {
                    sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                    instanced = true;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Color[] colors = new Color[0];
        public int vertexCount => vertices.Length;
    }

    public class MeshFilter : Component
    {
        bool instanced;
        public Mesh sharedMesh;

        /// <summary>This filter's own copy of its mesh, made on first use.</summary>
        public Mesh mesh
        {
            get
            {
                if (!instanced && sharedMesh != null)
                {
                    sharedMesh = new Mesh { name = sharedMesh.name, vertices = (Vector3[])sharedMesh.vertices.Clone(), colors = (Color[])sharedMesh.colors.Clone() };
                    instanced = true;
                }
                return sharedMesh;
            }
        }
    }

    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length => (float)samples / frequency;

        /// <summary>
        /// The channels and stream arguments are dropped here, while Unity's clip keeps its channel
        /// count in its channels property.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
    }

    /// <summary>Plays silently: time runs while playing.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float time;
        public bool isPlaying { get; private set; }
        public int timeSamples => clip == null ? 0 : (int)(time * clip.frequency);
        public void Play() => isPlaying = clip != null;
        public void Pause() => isPlaying = false;
        public void Stop()
        {
            isPlaying = false;
            time = 0f;
        }

        internal void Advance(float deltaTime)
        {
            if (!isPlaying || !enabled)
                return;
            time += deltaTime;
            if (time >= clip.length)
            {
                if (loop)
                    time -= clip.length;
                else
                    Stop();
            }
        }
    }

    public enum AvatarIKGoal { LeftFoot, RightFoot }

    /// <summary>Keeps the IK goals and weights (until the next frame's pose) and look-at as they are set.</summary>
    public class Animator : Behaviour
    {
        Dictionary<AvatarIKGoal, Vector3> positions = new Dictionary<AvatarIKGoal, Vector3>();
        Dictionary<AvatarIKGoal, float> weights = new Dictionary<AvatarIKGoal, float>();
        public Object avatar;
        public bool stabilizeFeet = true;
        public float feetPivotActive, gravityWeight, pivotWeight, leftFeetBottomHeight;
        public Vector3 pivotPosition;
        public float lookAtWeight { get; private set; }
        public Vector3 lookAtPosition { get; private set; }

        /// <summary>Each frame's pose puts the IK goals back where the animation has them, at no weight: only
        /// what the IK pass sets counts.</summary>
        internal void NewPose()
        {
            positions.Clear();
            weights.Clear();
        }
        public Vector3 GetIKPosition(AvatarIKGoal goal) => positions.TryGetValue(goal, out Vector3 p) ? p : transform.position;
        public void SetIKPosition(AvatarIKGoal goal, Vector3 position) => positions[goal] = position;
        public float GetIKPositionWeight(AvatarIKGoal goal) => weights.TryGetValue(goal, out float w) ? w : 0f;
        public void SetIKPositionWeight(AvatarIKGoal goal, float weight) => weights[goal] = weight;
        public void SetLookAtWeight(float weight) => lookAtWeight = weight;
        public void SetLookAtPosition(Vector3 position) => lookAtPosition = position;

        internal override void CopyState()
        {
            positions = new Dictionary<AvatarIKGoal, Vector3>(positions);
            weights = new Dictionary<AvatarIKGoal, float>(weights);
        }
    }

    public enum FogMode { Linear = 1 }

    public static class RenderSettings
    {
        public static Material skybox;
        public static Color ambientLight, fogColor;
        public static Rendering.AmbientMode ambientMode;
        public static bool fog;
        public static float fogStartDistance, fogEndDistance;
        public static FogMode fogMode;
    }

    /// <summary>Shader globals feed no renderer here.</summary>
    public static class Shader
    {
        public static void SetGlobalFloat(string name, float value) { }
        public static void SetGlobalVector(string name, Vector3 value) { }
    }

    public static class Screen
    {
        /// <summary>
        /// These are a fixed 1920 by 1080 in this stub, where Unity's Screen.width and
        /// Screen.height are read-only and give the current window's size.
        /// </summary>
        public static int width = 1920, height = 1080;
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
    }

    /// <summary>The stand-in world has no colliders: nothing is ever hit.</summary>
    public static class Physics
    {
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            return false;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum AmbientMode { Flat = 3 }
}
