/*
 * Looks up sprites, textures, materials and audio clips by name. Sprites come first from image
 * files found on disk and otherwise from Unity Resources. The constructor registers Resources
 * folder prefixes per asset type and preloads all sprites in two sheets. ResourceCollection<T> is
 * static per T, so its prefixes and cached assets are shared across ResourceManager instances.
 * DynamicSpriteCollection maps bare file names to full paths under directories added at runtime,
 * and loads each image only when it is first requested.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using log4net;

internal class ResourceManager
{
    private readonly DynamicSpriteCollection DynamicSprites = new DynamicSpriteCollection();

    public ResourceManager()
    {
        // The empty prefix comes first, so a name is tried as a full Resources path before any
        // folder. Prefixes are tried in the order they are added.
        ResourceCollection<Sprite>.AddPath(string.Empty);
        ResourceCollection<Sprite>.AddPath("Textures/");
        ResourceCollection<Sprite>.AddPath("Icons/");
        ResourceCollection<Sprite>.AddPath("UpdateImages/");
        ResourceCollection<Sprite>.AddPath("InstallationImages/");
        ResourceCollection<Sprite>.AddPath("FactionEmblems/");
        ResourceCollection<Sprite>.AddPath("UI/");
        ResourceCollection<Sprite>.AddPath("Menu/");
        ResourceCollection<Sprite>.AddPath("Images/");
        ResourceCollection<Sprite>.AddPath("Colonies/");

        // Sheet sprites are cached by their own names; a later sprite with the same name replaces
        // an earlier one.
        ResourceCollection<Sprite>.AddSheet("IconSheet");
        ResourceCollection<Sprite>.AddSheet("Fonts/SpriteAssets/textIcons");

        ResourceCollection<Texture2D>.AddPath("UI/");
        ResourceCollection<Texture2D>.AddPath("NewUI/");

        // NewUI/ is added to the sprite prefixes last, so it is searched after every other folder.
        ResourceCollection<Sprite>.AddPath("NewUI/");
        ResourceCollection<Material>.AddPath("NewUI/");

        ResourceCollection<AudioClip>.AddPath("Audio/Effects/");

        PortraitAssetLibrary = new PortraitAssetLibrary();
        SaveFileManager = new SaveFileManager();
    }

    public PortraitAssetLibrary PortraitAssetLibrary { get; private set; }
    public SaveFileManager SaveFileManager { get; private set; }


    /// <summary>
    /// Only sprites already in the cache count: those from the sheets or from an earlier successful
    /// Get. A sprite that sits in a folder but has not been requested yet returns false.
    /// </summary>
    public bool IsStaticSprite(string name)
    {
        return ResourceCollection<Sprite>.IsPresent(name);
    }

    public void ResetDynamicSprites()
    {
        DynamicSprites.Reset();
    }

    public void AddDynamicSpriteRootPath(string path)
    {
        DynamicSprites.AddPath(path);
    }

    public Sprite GetImage(string imageName)
    {
        // A disk image takes precedence over a Resources sprite with the same name.
        Sprite dynamicSprite = DynamicSprites.Get(imageName);

        if (dynamicSprite != null)
        {
            return dynamicSprite;
        }

        return ResourceCollection<Sprite>.Get(imageName);
    }

    public Material GetMaterial(string materialName)
    {
        return ResourceCollection<Material>.Get(materialName);
    }

    public Texture2D GetTexture(string textureName)
    {
        return ResourceCollection<Texture2D>.Get(textureName);
    }
    
    public AudioClip GetSoundEffect(string clipName)
    {
        return ResourceCollection<AudioClip>.Get(clipName);
    }

    private static class ResourceCollection<T> where T : UnityEngine.Object
    {
        public static void AddPath(string path)
        {
            ResourcePathList.Add(path);
        }

        public static void AddSheet(string fileName)
        {
            var allLoaded = Resources.LoadAll<T>(fileName);
            foreach (var resource in allLoaded)
            {
                LoadedResources[resource.name] = resource;
            }
        }

        public static T Get(string name)
        {
            T found;
            // On a miss, Get("Shield") tries "Shield", then "Textures/Shield", "Icons/Shield" and
            // so on, and caches the first hit. A failed lookup is not cached, so the probe repeats
            // on every call and returns null.
            if (!LoadedResources.TryGetValue(name, out found))
            {
                foreach (var path in ResourcePathList)
                {
                    found = Resources.Load<T>(path + name);
                    if (found != null)
                    {
                        LoadedResources[name] = found;
                        break;
                    }
                }
            }

            return found;
        }

        public static bool IsPresent(string name)
        {
            return LoadedResources.ContainsKey(name);
        }

        static List<string> ResourcePathList = new List<string>();
        static Dictionary<string, T> LoadedResources = new Dictionary<string, T>();
    }

    private class DynamicSpriteCollection
    {
        private readonly Dictionary<string, LazySprite> SpriteMap = new Dictionary<string, LazySprite>();

        public DynamicSpriteCollection()
        {
        }

        /// <summary>
        /// All tracked files and their loaded sprites are dropped, and roots have to be added
        /// again.
        /// </summary>
        public void Reset()
        {
            SpriteMap.Clear();
        }

        public void AddPath(string path)
        {
            var dirInfo = new DirectoryInfo(path);

            // A directory that does not exist is ignored.
            if (dirInfo.Exists)
            {
                // Files are tracked in the order jpg, png, jpeg, so for one base name a png
                // replaces a jpg. Across roots, the root added last wins.
                Track(dirInfo.GetFiles("*.jpg", SearchOption.AllDirectories));
                Track(dirInfo.GetFiles("*.png", SearchOption.AllDirectories));
                Track(dirInfo.GetFiles("*.jpeg", SearchOption.AllDirectories));
            }
        }

        public Sprite Get(string name)
        {
            LazySprite spriteInfo;
            if (SpriteMap.TryGetValue(name, out spriteInfo))
            {
                // The sprite is loaded at 100 pixels per unit with a tight mesh and stored in the
                // entry for reuse; a null result is tried again on the next call.
                if (spriteInfo.Sprite == null)
                {
                    spriteInfo.Sprite = IMG2Sprite.LoadNewSprite(spriteInfo.Filename, 100f, SpriteMeshType.Tight);
                }

                return spriteInfo.Sprite;
            }

            return null;
        }

        private void Track(FileInfo[] imageFiles)
        {
            for (int i = 0; i < imageFiles.Length; ++i)
            {
                // Keys drop both the folder and the extension, so files with the same name in
                // different subfolders share one entry.
                SpriteMap[Path.GetFileNameWithoutExtension(imageFiles[i].Name)] = new LazySprite()
                {
                    Filename = imageFiles[i].FullName
                };
            }
        }

        private class LazySprite
        {
            public string Filename;
            public Sprite Sprite;
        }
    }
}
