// Stand-in for Unity's renderer, audio and physics parts as plain holders: nothing is drawn or
// heard. Cameras, textures, text meshes and audio sources keep the values the scripts set; box
// colliders are what the engine's trigger check compares.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }

        public int height { get; protected set; }
    }

    public enum TextureFormat
    {
        RGB24,
        RGBA32
    }

    public sealed class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat = TextureFormat.RGBA32, bool mipChain = true)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Copies nothing, unlike Unity, which reads pixels from the active render target into the
        /// texture; the texture stays as it was.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }

        /// <summary>
        /// A PNG of the texture's size; every pixel is black, as nothing is rendered.
        /// </summary>
        public byte[] EncodeToPNG()
        {
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            MemoryStream header = new MemoryStream();
            header.Write(BigEndian(width));
            header.Write(BigEndian(height));
            // Colour type 2 is 8-bit RGB without alpha, used whatever textureFormat was given,
            // while Unity keeps alpha in PNGs of RGBA32 textures.
            header.Write(new byte[] { 8, 2, 0, 0, 0 });
            Chunk(png, "IHDR", header.ToArray());
            MemoryStream pixels = new MemoryStream();
            using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + width * 3];
                for (int y = 0; y < height; y++)
                {
                    z.Write(row);
                }
            }
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte[] BigEndian(int value)
        {
            return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        static void Chunk(Stream png, string type, byte[] data)
        {
            byte[] typeBytes = System.Text.Encoding.ASCII.GetBytes(type);
            png.Write(BigEndian(data.Length));
            png.Write(typeBytes);
            png.Write(data);
            uint crc = 0xffffffff;
            foreach (byte b in typeBytes)
            {
                crc = Crc(crc, b);
            }
            foreach (byte b in data)
            {
                crc = Crc(crc, b);
            }
            png.Write(BigEndian((int)~crc));
        }

        static uint Crc(uint crc, byte b)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++)
            {
                crc = (crc & 1) != 0 ? 0xedb88320 ^ crc >> 1 : crc >> 1;
            }
            return crc;
        }
    }

    public sealed class Camera : Behaviour
    {
        public Color backgroundColor = Color.black;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture;

        public int pixelWidth
        {
            // Always taken from Screen, unlike Unity, which measures a camera that has a
            // targetTexture by that texture's size.
            get { return (int)(Screen.width * rect.width); }
        }

        public int pixelHeight
        {
            get { return (int)(Screen.height * rect.height); }
        }
    }

    public sealed class TextMesh : Component
    {
        public string text = "";
    }

    public sealed class AudioClip : Object
    {
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        public float pitch = 1f;
        public float volume = 1f;

        /// <summary>
        /// The clip this source played last, for whoever listens in.
        /// </summary>
        public AudioClip lastPlayed { get; private set; }

        public void Play()
        {
            lastPlayed = clip;
        }

        public void PlayDelayed(float delay)
        {
            // The delay is ignored: the clip counts as played at once.
            lastPlayed = clip;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            lastPlayed = clip;
        }
    }

    public class Collider : Behaviour
    {
        public bool isTrigger;

        internal virtual bool Overlaps(Collider other)
        {
            return false;
        }
    }

    /// <summary>
    /// A box of the given size around the object's world position, scaled with it.
    /// </summary>
    public sealed class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        Vector3 Extent
        {
            get { return Vector3.Scale(size, transform.lossyScale) / 2f; }
        }

        internal override bool Overlaps(Collider other)
        {
            if (!(other is BoxCollider box))
            {
                return false;
            }
            Vector3 d = transform.TransformPoint(center) - box.transform.TransformPoint(box.center);
            Vector3 e = Extent + box.Extent;
            return Math.Abs(d.x) < Math.Abs(e.x) && Math.Abs(d.y) < Math.Abs(e.y) && Math.Abs(d.z) <= Math.Abs(e.z);
        }
    }
}
