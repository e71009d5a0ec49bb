// Stand-in for Unity's asset types: Texture/Texture2D (LoadImage reads the size of a PNG or JPEG,
// no pixels are kept), Sprite (a rectangle of a texture), AssetBundle (LoadFromFile gives a bundle
// for an existing file; it holds only its blank AssetBundleManifest) and AssetBundleManifest.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Texture2D sets Texture's size either from its constructor or from PNG or JPEG header bytes
    /// through LoadImage, and a failed load keeps the old size. Sprite.Create keeps only the
    /// rectangle and pixels per unit. AssetBundle creates its manifest the first time LoadAsset
    /// asks for it.
    /// </summary>
    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public int width
        {
            get { return m_Width; }
        }

        public int height
        {
            get { return m_Height; }
        }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }

        /// <summary>Takes the image's size from PNG (IHDR) or JPEG (SOF0/SOF2) data; false if it is neither.</summary>
        public bool LoadImage(byte[] data)
        {
            int w;
            int h;
            if (!ReadPngSize(data, out w, out h) && !ReadJpegSize(data, out w, out h))
            {
                return false;
            }
            m_Width = w;
            m_Height = h;
            return true;
        }

        static int BigEndian(byte[] d, int offset, int count)
        {
            int v = 0;
            for (int i = 0; i < count; i++)
            {
                v = (v << 8) | d[offset + i];
            }
            return v;
        }

        static bool ReadPngSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (d == null || d.Length < 24)
            {
                return false;
            }
            for (int i = 0; i < signature.Length; i++)
            {
                if (d[i] != signature[i])
                {
                    return false;
                }
            }
            if (d[12] != 'I' || d[13] != 'H' || d[14] != 'D' || d[15] != 'R')
            {
                return false;
            }
            w = BigEndian(d, 16, 4);
            h = BigEndian(d, 20, 4);
            return w > 0 && h > 0;
        }

        static bool ReadJpegSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
            {
                return false;
            }
            int i = 2;
            while (i + 3 < d.Length)
            {
                if (d[i] != 0xFF)
                {
                    return false;
                }
                byte marker = d[i + 1];
                if (marker == 0xFF)
                {
                    i++;
                    continue;
                }
                if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
                {
                    i += 2;
                    continue;
                }
                int length = BigEndian(d, i + 2, 2);
                if (marker == 0xC0 || marker == 0xC1 || marker == 0xC2)
                {
                    if (i + 8 >= d.Length)
                    {
                        return false;
                    }
                    h = BigEndian(d, i + 5, 2);
                    w = BigEndian(d, i + 7, 2);
                    return w > 0 && h > 0;
                }
                if (marker == 0xD9 || marker == 0xDA)
                {
                    return false;
                }
                i += 2 + length;
            }
            return false;
        }
    }

    public sealed class Sprite : Object
    {
        Rect m_Rect;
        float m_PixelsPerUnit = 100f;

        Sprite()
        {
        }

        public Rect rect
        {
            get { return m_Rect; }
        }

        public float pixelsPerUnit
        {
            get { return m_PixelsPerUnit; }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        /// <summary>
        /// The texture and pivot are ignored here, so these sprites know neither, while Unity's
        /// Sprite keeps both.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite s = new Sprite();
            s.m_Rect = rect;
            s.m_PixelsPerUnit = pixelsPerUnit;
            return s;
        }
    }

    public class AssetBundleManifest : Object
    {
        internal AssetBundleManifest()
        {
        }
    }

    public class AssetBundle : Object
    {
        AssetBundleManifest m_Manifest;

        AssetBundle()
        {
        }

        /// <summary>A bundle when the file exists, else null (with an error logged).</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            AssetBundle bundle = new AssetBundle();
            bundle.name = Path.GetFileName(path);
            return bundle;
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, typeof(Object));
        }

        /// <summary>"AssetBundleManifest" gives the bundle's (blank) manifest; nothing else is held.</summary>
        public Object LoadAsset(string name, Type type)
        {
            if (name == "AssetBundleManifest" && type.IsAssignableFrom(typeof(AssetBundleManifest)))
            {
                if (m_Manifest == null)
                {
                    m_Manifest = new AssetBundleManifest();
                    m_Manifest.name = "AssetBundleManifest";
                }
                return m_Manifest;
            }
            return null;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects && m_Manifest != null)
            {
                m_Manifest.m_Destroyed = true;
            }
            m_Destroyed = true;
        }
    }
}
