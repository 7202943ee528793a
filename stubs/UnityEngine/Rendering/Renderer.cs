// Stand-in for UnityEngine.Renderer, MeshRenderer and ParticleSystemRenderer: hold their material and enabled flag.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;

        /// <summary>As in Unity, reading it gives this renderer its own copy of the shared material (once).</summary>
        public Material material
        {
            get
            {
                if (sharedMaterial == null || !ReferenceEquals(sharedMaterial.owner, this))
                {
                    Material copy = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null);
                    copy.name = (sharedMaterial != null ? sharedMaterial.name : "Default-Material") + " (Instance)";
                    copy.owner = this;
                    sharedMaterial = copy;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                if (value != null)
                    value.owner = this;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }
}
