// Stand-in for Unity's meshes, renderers, materials and textures: data only, no drawing. Renderer bounds are the world
// box of the mesh, Texture2D holds real pixels and EncodeToPNG writes a real PNG; WebCamTexture is the device's
// camera, which Play marks playing without frames.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Holds mesh, renderer, material and texture data for scripts to read and write;
    /// Renderer.bounds reads the mesh through MeshFilter.
    /// </summary>
    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Color[] colors = new Color[0];
        public int[] triangles = new int[0];
        public Bounds bounds;

        public void Clear()
        {
            vertices = new Vector3[0];
            colors = new Color[0];
            triangles = new int[0];
            bounds = new Bounds();
        }

        /// <summary>
        /// Does nothing in this stub; Unity reorders the mesh data for rendering.
        /// </summary>
        public void Optimize()
        {
        }

        /// <summary>
        /// Does nothing in this stub; Unity computes vertex normals from the triangles.
        /// </summary>
        public void RecalculateNormals()
        {
        }

        public void RecalculateBounds()
        {
            bounds = new Bounds(vertices.Length > 0 ? vertices[0] : Vector3.zero, Vector3.zero);
            foreach (Vector3 v in vertices)
            {
                bounds.Encapsulate(v);
            }
        }
    }

    public class MeshFilter : Component
    {
        private Mesh _mesh;

        public Mesh mesh
        {
            // Gives the same mesh as sharedMesh, made empty on first use, unlike Unity, which
            // gives a copy of the shared mesh on first access.
            get
            {
                if (_mesh == null)
                {
                    _mesh = new Mesh();
                }
                return _mesh;
            }
        }

        public Mesh sharedMesh
        {
            get { return _mesh; }
        }
    }

    public class Renderer : Component
    {
        private Material _material;
        public bool castShadows = true;

        // made on first use
        public Material material
        {
            get
            {
                // A new default material rather than, as in Unity, a copy of the shared material.
                if (_material == null)
                {
                    _material = new Material();
                }
                return _material;
            }
        }

        // the world box of the object's mesh
        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                if (filter == null || filter.sharedMesh == null || filter.sharedMesh.vertices.Length == 0)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                Bounds local = filter.sharedMesh.bounds;
                Bounds world = new Bounds(transform.TransformPoint(local.min), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    world.Encapsulate(transform.TransformPoint(new Vector3(
                        (i & 1) == 0 ? local.min.x : local.max.x,
                        (i & 2) == 0 ? local.min.y : local.max.y,
                        (i & 4) == 0 ? local.min.z : local.max.z)));
                }
                return world;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Shader shader;
        public Texture mainTexture;
    }

    public class Shader : Object
    {
    }

    public enum FilterMode
    {
        Point
    }

    public enum TextureFormat
    {
        ARGB32
    }

    public class Texture : Object
    {
        public int anisoLevel;
        public FilterMode filterMode;
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        internal readonly int width;
        internal readonly Color[] pixels;

        public RenderTexture(int pWidth, int pHeight, int pDepth)
        {
            width = pWidth;
            pixels = new Color[pWidth * pHeight];
        }
    }

    public class Texture2D : Texture
    {
        private readonly int _width;
        private readonly int _height;
        private readonly Color[] _pixels;

        /// <summary>
        /// The format and mipmap arguments are ignored.
        /// </summary>
        public Texture2D(int pWidth, int pHeight, TextureFormat pFormat, bool pMipmap)
        {
            _width = pWidth;
            _height = pHeight;
            _pixels = new Color[pWidth * pHeight];
        }

        public Color GetPixel(int x, int y)
        {
            return _pixels[y * _width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            _pixels[y * _width + x] = color;
        }

        // from RenderTexture.active
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    SetPixel(destX + x, destY + y, from.pixels[((int)source.y + y) * from.width + (int)source.x + x]);
                }
            }
        }

        // 8-bit RGBA, the top row first
        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            for (int y = _height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < _width; x++)
                {
                    Color c = GetPixel(x, y);
                    foreach (float channel in new[] { c.r, c.g, c.b, c.a })
                    {
                        raw.WriteByte((byte)Mathf.RoundToInt(Mathf.Clamp(channel, 0f, 1f) * 255f));
                    }
                }
            }
            MemoryStream packed = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(packed, CompressionLevel.Optimal, true))
            {
                raw.WriteTo(zlib);
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] header = new byte[13];
            WriteBigEndian(header, 0, (uint)_width);
            WriteBigEndian(header, 4, (uint)_height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", packed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static void WriteChunk(Stream png, string type, byte[] data)
        {
            byte[] head = new byte[8];
            WriteBigEndian(head, 0, (uint)data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= i < 8 ? head[i] : data[i - 8];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            byte[] tail = new byte[4];
            WriteBigEndian(tail, 0, ~crc);
            png.Write(head);
            png.Write(data);
            png.Write(tail);
        }
    }

    // the device's camera
    public class WebCamTexture : Texture
    {
        public float requestedFPS;
        public int requestedWidth;
        public int requestedHeight;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }
    }
}
