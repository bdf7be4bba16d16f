// Stand-in for the Unity engine: a camera with a perspective projection, and renderers,
// materials, textures and particles that only hold what the scripts set; nothing is drawn.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Component
    {
        public float fieldOfView = 60f;

        public int pixelWidth => 1920;
        public int pixelHeight => 1080;

        /// <summary>
        /// The active camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                return Host.scene.Where(gameObject => !gameObject.destroyed && gameObject.activeInHierarchy && gameObject.tag == "MainCamera")
                    .Select(gameObject => gameObject.GetComponent<Camera>()).FirstOrDefault(camera => camera != null);
            }
        }

        public Ray ScreenPointToRay(Vector3 pPosition)
        {
            float height = MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 direction = new Vector3((pPosition.x / pixelWidth * 2 - 1) * height * pixelWidth / pixelHeight, (pPosition.y / pixelHeight * 2 - 1) * height, 1);
            return new Ray(transform.position, transform.rotation * direction);
        }

        public Vector3 WorldToScreenPoint(Vector3 pPosition)
        {
            float height = MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 local = Quaternion.Inverse(transform.rotation) * (pPosition - transform.position);
            return new Vector3((local.x / (local.z * height * pixelWidth / pixelHeight) + 1) * 0.5f * pixelWidth, (local.y / (local.z * height) + 1) * 0.5f * pixelHeight, local.z);
        }
    }

    public class MeshRenderer : Component
    {
        [SerializeField] private Material[] sharedMaterials = new Material[1];
        private bool instanced;

        public Material material
        {
            get { return materials[0]; }
            set { sharedMaterials[0] = value; }
        }

        /// <summary>
        /// As in Unity, reading them gives this renderer its own copies.
        /// </summary>
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    sharedMaterials = sharedMaterials.Select(shared => shared == null ? null : new Material(shared)).ToArray();
                    instanced = true;
                }
                return sharedMaterials;
            }
            set { sharedMaterials = value; }
        }

        /// <summary>
        /// The bounds of a unit mesh under the transform.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }

    public class Material : Object
    {
        public Texture mainTexture;

        public Material()
        {
        }

        public Material(Material pSource)
        {
            name = pSource.name;
            mainTexture = pSource.mainTexture;
        }
    }

    public class Texture : Object
    {
    }

    public class ParticleSystem : Component
    {
        public Color startColor;
    }
}
