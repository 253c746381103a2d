// Stand-in for Unity's asset types (Texture, Texture2D, Sprite, Material, AudioClip): blank placeholders that keep their size and name; no pixels are decoded.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int WidthValue = 100;
        internal int HeightValue = 100;

        public int width => WidthValue;

        public int height => HeightValue;
    }

    public class Texture2D : Texture
    {
        internal Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            WidthValue = width;
            HeightValue = height;
        }

        /// <summary>Nothing is drawn, so the pixels are not kept.</summary>
        public void SetPixels(Color[] colors)
        {
        }

        public void Apply()
        {
        }

        /// <summary>Reads the size from a PNG or JPEG header; false for anything else.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                WidthValue = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                HeightValue = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                return true;
            }

            if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                // Walks the JPEG segments up to a start-of-frame marker, which holds height then width.
                int i = 2;

                while (i + 9 < data.Length && data[i] == 0xFF)
                {
                    byte marker = data[i + 1];
                    int length = (data[i + 2] << 8) | data[i + 3];

                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        HeightValue = (data[i + 5] << 8) | data[i + 6];
                        WidthValue = (data[i + 7] << 8) | data[i + 8];
                        return true;
                    }

                    i += 2 + length;
                }
            }

            return false;
        }
    }

    public enum SpriteMeshType
    {
        FullRect,
        Tight
    }

    public class Sprite : Object
    {
        private Rect RectValue = new Rect(0, 0, 100, 100);

        internal Sprite()
        {
        }

        public Rect rect => RectValue;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
        {
            return new Sprite { RectValue = rect, name = texture.name };
        }
    }

    public class Material : Object
    {
        internal Material()
        {
        }
    }

    /// <summary>A silent clip; placeholders last one second.</summary>
    public class AudioClip : Object
    {
        internal float LengthValue = 1;

        internal AudioClip()
        {
        }

        public float length => LengthValue;
    }
}
