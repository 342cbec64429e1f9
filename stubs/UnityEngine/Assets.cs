/*
 * Stand-in for the Unity engine (not Unity itself): file downloads, Resources and AssetBundles.
 * Every request is done as soon as it is made. An asset's type follows its file's extension:
 * .prefab a GameObject, .wav or .ogg an AudioClip, anything else a TextAsset with its bytes.
 * A bundle is a zip archive with one entry per asset; its entry "AssetBundleManifest" holds a
 * line per bundle, "name: dependency dependency ...".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
        public string text => Encoding.UTF8.GetString(bytes);
    }

    public class AsyncOperation
    {
        /// <summary>
        /// Every operation reports done at once with progress 1, unlike Unity, where async
        /// operations finish in later frames.
        /// </summary>
        public bool isDone => true;
        public float progress => 1f;
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class WWW : IDisposable
    {
        public WWW(string url)
        {
            try
            {
                // Only local file URLs are read here, unlike Unity's WWW, which also downloads
                // over HTTP.
                bytes = File.ReadAllBytes(new Uri(url).LocalPath);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is UriFormatException)
            {
                bytes = new byte[0];
                error = e.Message;
            }
        }

        public byte[] bytes { get; }
        public string error { get; }
        public bool isDone => true;
        public float progress => 1f;

        public void Dispose()
        {
        }
    }

    public static class Resources
    {
        public static ResourceRequest LoadAsync(string path)
        {
            string dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(dir)
                ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
                : null;
            return new ResourceRequest { asset = file == null ? null : Asset.Make(file, File.ReadAllBytes(file)) };
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    internal static class Asset
    {
        internal static Object Make(string fileName, byte[] bytes)
        {
            string name = Path.GetFileNameWithoutExtension(fileName);
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".prefab":
                    // A prefab gives an empty GameObject named after the file, not the prefab's
                    // saved contents as Unity would.
                    return new GameObject(name);
                case ".wav":
                case ".ogg":
                    return new AudioClip { name = name };
                default:
                    return new TextAsset { name = name, bytes = bytes };
            }
        }
    }

    public class AssetBundle : Object
    {
        private readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
        {
            var bundle = new AssetBundle();
            try
            {
                using (var zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        var data = new MemoryStream();
                        using (Stream s = entry.Open())
                            s.CopyTo(data);
                        string key = Path.ChangeExtension(entry.FullName, null);
                        bundle._assets[key] = key == "AssetBundleManifest"
                            ? new AssetBundleManifest(Encoding.UTF8.GetString(data.ToArray()))
                            : Asset.Make(entry.FullName, data.ToArray());
                    }
                }
            }
            catch (InvalidDataException)
            {
                bundle = null;
            }
            return new AssetBundleCreateRequest { assetBundle = bundle };
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            _assets.TryGetValue(name, out Object asset);
            return new AssetBundleRequest { asset = asset };
        }

        /// <summary>
        /// The argument is ignored, and assets already loaded from the bundle stay usable, unlike
        /// Unity, where Unload(true) destroys them too.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            _destroyed = true;
        }
    }

    public class AssetBundleManifest : Object
    {
        private readonly Dictionary<string, string[]> _dependencies = new Dictionary<string, string[]>();

        internal AssetBundleManifest(string text)
        {
            name = "AssetBundleManifest";
            foreach (string line in text.Split('\n'))
            {
                int colon = line.IndexOf(':');
                if (colon > 0)
                    _dependencies[line.Substring(0, colon).Trim()] =
                        line.Substring(colon + 1).Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        public string[] GetAllDependencies(string assetBundleName)
        {
            var all = new List<string>();
            var pending = new Queue<string>();
            pending.Enqueue(assetBundleName);
            while (pending.Count > 0)
            {
                if (!_dependencies.TryGetValue(pending.Dequeue(), out string[] direct))
                    continue;
                foreach (string dep in direct)
                {
                    if (dep != assetBundleName && !all.Contains(dep))
                    {
                        all.Add(dep);
                        pending.Enqueue(dep);
                    }
                }
            }
            return all.ToArray();
        }
    }
}
