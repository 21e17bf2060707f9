// Stand-in for Unity's UnityEngine.Material, Shader, Mesh, Texture, Texture2D, Sprite and ScreenCapture (engine not available here): values only; PNGs are real but blank.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a shader here; Unity's Shader.Find returns null for an unknown name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        internal Renderer owner;
        Dictionary<string, Color> colors = new Dictionary<string, Color> { ["_Color"] = Color.white };
        internal Material() { }
        public Material(Shader shader) { }
        internal Material(Material source)
        {
            if (source == null) return;
            colors = new Dictionary<string, Color>(source.colors); name = source.name + " (Instance)";
        }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : default;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Color[] colors = new Color[0];
        public int[] triangles = new int[0];
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        internal byte[] png;
        internal Texture2D() : this(8, 8) { }
        internal Texture2D(int width, int height) { this.width = width; this.height = height; }

        // A texture read from PNG bytes keeps them; any other is encoded blank (transparent) at its size.
        public byte[] EncodeToPNG() => png ?? Png(width, height);

        /// <summary>
        /// Only PNG is read, with its size taken from the header; other bytes give an 8x8 texture
        /// with no image, though Unity also decodes JPEG.
        /// </summary>
        internal static Texture2D FromImage(byte[] b)
        {
            bool isPng = b != null && b.Length > 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
            if (!isPng) return new Texture2D();
            return new Texture2D(BE(b, 16), BE(b, 20)) { png = b };
        }

        static int BE(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];

        internal static byte[] Png(int w, int h)
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                byte[] row = new byte[1 + w * 4];
                for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
            }
            var o = new MemoryStream();
            o.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(o, "IHDR", new byte[] { (byte)(w >> 24), (byte)(w >> 16), (byte)(w >> 8), (byte)w, (byte)(h >> 24), (byte)(h >> 16), (byte)(h >> 8), (byte)h, 8, 6, 0, 0, 0 });
            Chunk(o, "IDAT", raw.ToArray());
            Chunk(o, "IEND", new byte[0]);
            return o.ToArray();
        }

        static void Chunk(Stream o, string type, byte[] data)
        {
            byte[] c = new byte[data.Length + 4];
            for (int i = 0; i < 4; i++) c[i] = (byte)type[i];
            data.CopyTo(c, 4);
            uint crc = 0xFFFFFFFF;
            foreach (byte x in c)
            {
                crc ^= x;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
            crc = ~crc;
            int n = data.Length;
            o.Write(new byte[] { (byte)(n >> 24), (byte)(n >> 16), (byte)(n >> 8), (byte)n });
            o.Write(c);
            o.Write(new byte[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc });
        }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// Rect and pivot are dropped; a Unity sprite keeps them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { name = texture.name };
    }

    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename)
        {
            // Writes a blank PNG at once; Unity saves the rendered frame.
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, filename), Texture2D.Png(Screen.width, Screen.height));
        }
    }
}
