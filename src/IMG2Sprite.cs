using System.IO;
using UnityEngine;

/// <summary>
/// Turns image files on disk (user-supplied mod art) into sprites.
/// </summary>
internal static class IMG2Sprite
{
    /// <summary>
    /// A sprite covering the whole image, pivot at its centre; null when the file is missing or
    /// is not an image Unity can read (PNG or JPEG).
    /// </summary>
    public static Sprite LoadNewSprite(string filePath, float pixelsPerUnit, SpriteMeshType spriteType)
    {
        if (!File.Exists(filePath))
        {
            return null;
        }

        Texture2D texture = new Texture2D(2, 2);
        if (!texture.LoadImage(File.ReadAllBytes(filePath)))
        {
            return null;
        }

        texture.name = Path.GetFileNameWithoutExtension(filePath);
        Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f),
            pixelsPerUnit, 0, spriteType);
        sprite.name = texture.name;
        return sprite;
    }
}
