// Stand-in for the Unity engine: data-only cameras, lights, materials, textures, sprites,
// meshes, renderers, particles, rigidbodies and canvases. Nothing is drawn.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        /// <summary>
        /// Picks any live camera, whereas Unity's Camera.main is the first enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => Engine.behaviours.OfType<Camera>().FirstOrDefault(c => c.live);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            return new Vector3((d.x / (orthographicSize * Screen.width / Screen.height) + 1) * Screen.width / 2, (d.y / orthographicSize + 1) * Screen.height / 2, d.z);
        }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public class Material : Object
    {
        public void SetColor(string name, Color value) { }
        public void SetTexture(string name, Texture value) { }
    }

    public class MaterialPropertyBlock
    {
        public void SetFloat(string name, float value) { }
        public void SetTexture(string name, Texture value) { }
    }

    public class Texture : Object
    {
    }

    public enum TextureFormat { RGBA32 }

    public class Texture2D : Texture
    {
        public TextureFormat format;

        Texture2D() { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) => format = textureFormat;

        public void SetPixels(Color[] colors) { }
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
    }

    public class Mesh : Object
    {
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials = new Material[0];

        /// <summary>
        /// Copies only the array, so its entries are the shared materials themselves, whereas
        /// Unity's materials gives per-renderer instances.
        /// </summary>
        public Material[] materials => (Material[])sharedMaterials.Clone();
        public Material material { set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; } }
        public void GetPropertyBlock(MaterialPropertyBlock properties) { }
        public void SetPropertyBlock(MaterialPropertyBlock properties) { }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
    }

    public class ParticleSystem : Component
    {
        internal bool emitting;
        public EmissionModule emission => new EmissionModule { system = this };

        public struct EmissionModule
        {
            internal ParticleSystem system;
            public bool enabled { get => system.emitting; set => system.emitting = value; }
        }
    }

    public class Rigidbody : Component
    {
        public bool useGravity = true;
    }

    public class Canvas : Behaviour
    {
    }
}
