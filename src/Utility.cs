/*
 * Helpers shared by Core, ScriptImpl, the bundle tasks and Audio: the data URLs, the name of the
 * data config, the XOR cipher of data files and bundles, and splitting an asset path into its
 * bundle and asset names.
 */
using System.Text;
using UnityEngine;

namespace Base
{
    public static class Utility
    {
        /// <summary>
        /// "file://" + the streaming assets folder + "/"; bundles load from AppDataUrl + "asset/".
        /// </summary>
        public static string AppDataUrl = "";
        /// <summary>
        /// AppDataUrl + "script/"; "script/ui/main.lua" loads from AppDataScriptUrl + "ui/main.lua".
        /// </summary>
        public static string AppDataScriptUrl = "";
        /// <summary>
        /// The CSV, under AppDataUrl, whose first column names the script and data files to preload.
        /// </summary>
        public static string DataCfgFileName = "datacfg.csv";

        private static readonly byte[] _key = Encoding.UTF8.GetBytes("Base.Utility");

        public static GameObject CreateGameObject(Transform parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent;
            return go;
        }

        public static void Init(Transform root)
        {
            AppDataUrl = "file://" + Application.streamingAssetsPath + "/";
            AppDataScriptUrl = AppDataUrl + "script/";
        }

        /// <summary>
        /// XORs the array in place with the key and returns it; calling it again encrypts.
        /// </summary>
        public static byte[] Decrypt(byte[] data)
        {
            for (int i = 0; i < data.Length; i++)
            {
                data[i] ^= _key[i % _key.Length];
            }
            return data;
        }

        /// <summary>
        /// Splits at the last '/': "ui/main/button" is bundle "ui/main", asset "button"; a path
        /// with no '/' is both.
        /// </summary>
        public static void GetAssetBundleName(string assetPath, out string bundleName, out string assetName)
        {
            int slash = assetPath.LastIndexOf('/');
            bundleName = slash == -1 ? assetPath : assetPath.Substring(0, slash);
            assetName = assetPath.Substring(slash + 1);
        }
    }
}
