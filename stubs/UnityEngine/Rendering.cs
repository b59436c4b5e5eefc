// Stand-in for Unity's rendering parts: Camera, Renderer, Material, textures, Sprite, Font, TextMesh, Projector, LODGroup. They keep state and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Reading materials gives the stored sharedMaterials array itself in this stub, unlike Unity,
    /// which gives this renderer its own copies of the materials. Changing a material got through
    /// materials or material therefore changes it for every renderer that shares it.
    /// </summary>
    public class Texture : Object { }
    public class RenderTexture : Texture { }
    public class Sprite : Object { }
    public class Font : Object { }

    public class Material : Object
    {
        public Color color = Color.white;
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        Material() { }
        public Material(string name) { this.name = name; }
        public void SetColor(string property, Color value) => colors[property] = value;
        public Color GetColor(string property) => colors.TryGetValue(property, out var c) ? c : Color.white;
        public void SetFloat(string property, float value) => floats[property] = value;
        public float GetFloat(string property) => floats.TryGetValue(property, out var f) ? f : 0f;
    }

    public class Renderer : Behaviour
    {
        // A renderer holds at least one material, as one made by Unity's editor does.
        public Material[] sharedMaterials;
        public Material[] materials
        {
            get { if (sharedMaterials == null || sharedMaterials.Length == 0) sharedMaterials = new[] { new Material("Default-Material") }; return sharedMaterials; }
            set => sharedMaterials = value;
        }
        public Material material { get => materials[0]; set => materials = new[] { value }; }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public sealed class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public sealed class Projector : Behaviour { }

    public sealed class LODGroup : Component
    {
        internal int forcedLOD = -1;
        public void ForceLOD(int index) => forcedLOD = index;
    }

    public class Camera : Behaviour
    {
        public enum MonoOrStereoscopicEye { Left, Right, Mono }
        public float fieldOfView = 60f;
        public RenderTexture targetTexture;

        // The enabled, active camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (var go in GameObject.sceneObjects)
                    if (go.activeInHierarchy && go.tag == "MainCamera" && go.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }

        /// <summary>
        /// Aspect always uses the Screen size in this stub, even when targetTexture is set, unlike
        /// Unity, which uses the camera's own pixel rect. The eye argument of WorldToScreenPoint is
        /// ignored here.
        /// </summary>
        float TanHalf => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
        float Aspect => (float)Screen.width / Screen.height;

        public Vector3 WorldToScreenPoint(Vector3 p, MonoOrStereoscopicEye eye = MonoOrStereoscopicEye.Mono)
        {
            Vector3 l = transform.InverseTransformDirection(p - transform.position);
            float d = Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
            return new Vector3((l.x / (d * TanHalf * Aspect) + 1f) / 2f * Screen.width, (l.y / (d * TanHalf) + 1f) / 2f * Screen.height, l.z);
        }

        public Ray ScreenPointToRay(Vector3 s)
        {
            float x = 2f * s.x / Screen.width - 1f, y = 2f * s.y / Screen.height - 1f;
            return new Ray(transform.position, transform.TransformDirection(new Vector3(x * TanHalf * Aspect, y * TanHalf, 1f)));
        }
    }
}
