// Stand-in for Unity's rendering types (Renderer, SpriteRenderer, LineRenderer, Sprite, Material, Texture2D):
// plain holders of what the game sets; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public void SetColor(string name, Color value) { properties[name] = value; }
        public void SetVector(string name, Vector3 value) { properties[name] = value; }
    }

    public class Renderer : Component
    {
        Material mat;

        // A renderer without a material gets a blank one, as a renderer in a scene always has one.
        public Material material { get { return mat ?? (mat = new Material()); } set { mat = value; } }
        public Material sharedMaterial { get { return material; } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        readonly Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    public enum FilterMode { Point }
    public enum TextureFormat { ARGB32 = 5 }

    public class Texture : Object
    {
        public FilterMode filterMode;
    }

    public class Texture2D : Texture
    {
        readonly int width;
        readonly Color[] pixels;

        protected Texture2D() : this(1, 1, TextureFormat.ARGB32, false) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
        public void Apply() { }
    }
}
