/*
 * Test harness that builds a temporary project and drives Core frame by frame. Create writes files
 * under Assets/StreamingAssets through Utility.Decrypt, adds zipped bundles and their manifest,
 * and adds a sound and a prefab under Resources. Frames runs Core.Update and then Engine.RunFrame
 * once per frame, and Pump repeats that until a condition holds. Start resets the task queue,
 * starts Core and waits for its completion callback. Parallel test runs are turned off because the
 * tests share Core's static state and the current directory.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Base;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Base.Tests
{
    /// <summary>
    /// Writes the sample files into a fresh folder's Assets, which becomes the current directory,
    /// and drives frames as the engine would.
    /// </summary>
    static class Sample
    {
        /// <summary>
        /// The folder made by the last Create; each Create deletes the previous one before making a
        /// new one.
        /// </summary>
        public static string Root;
        public static string Streaming => Path.Combine(Root, "Assets", "StreamingAssets");

        public static void Create()
        {
            if (Root != null)
                Directory.Delete(Root, true);
            Root = Directory.CreateTempSubdirectory("base-tests").FullName;
            Directory.SetCurrentDirectory(Root);
            Directory.CreateDirectory(Path.Combine(Root, "Assets", "Resources", "sounds"));
            // Each row is a file and its kind. The tests find the "script" and "data" rows
            // preloaded but not the "other" row.
            Write("datacfg.csv", "name,kind\nscript/ui/main.lua,script\nscript/data/items.csv,data\nreadme.txt,other");
            Write("script/ui/main.lua", "print('main')");
            Write("script/data/items.csv", "id,name\n1,sword\n2\n3,shield");
            // Each manifest line names a bundle and its dependency: ui/hero needs shared, which
            // needs base, so ui/hero's dependencies come out as shared then base.
            Write("asset/asset", Bundle(("AssetBundleManifest", "ui/hero: shared\nshared: base\nscenes/town: shared")));
            Write("asset/ui/hero", Bundle(("hero.prefab", ""), ("hero_icon.png", "icon")));
            Write("asset/shared", Bundle(("shared_mat.txt", "mat")));
            Write("asset/base", Bundle(("base_tex.txt", "tex")));
            Write("asset/scenes/town", Bundle(("town.unity", "")));
            Write("asset/scenes/cave", Bundle(("cave.unity", "")));
            File.WriteAllText(Path.Combine(Root, "Assets", "Resources", "sounds", "click.wav"), "");
            File.WriteAllText(Path.Combine(Root, "Assets", "Resources", "enemy.prefab"), "");
        }

        /// <summary>Writes a file under StreamingAssets, encrypted as the framework expects.</summary>
        public static void Write(string path, string text) => Write(path, Encoding.UTF8.GetBytes(text));

        public static void Write(string path, byte[] data)
        {
            string file = Path.Combine(Streaming, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // A copy is passed, so the caller's array is not affected by whatever Decrypt does
            // with its argument.
            File.WriteAllBytes(file, Utility.Decrypt((byte[])data.Clone()));
        }

        public static byte[] Bundle(params (string entry, string text)[] entries)
        {
            var stream = new MemoryStream();
            // The archive must be disposed before ToArray so its entries and directory are
            // written. MemoryStream.ToArray still works after the stream is closed.
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
                foreach (var (entry, text) in entries)
                    using (var w = new StreamWriter(zip.CreateEntry(entry).Open()))
                        w.Write(text);
            return stream.ToArray();
        }

        /// <summary>Core.Update then the engine's frame, until done or the frames run out.</summary>
        public static void Pump(Func<bool> done, int frames = 100)
        {
            // The condition is checked before each frame, so no frames run once it already holds.
            for (int i = 0; i < frames && !done(); i++)
                Frames(1);
            // Checking again turns a timeout into a failure with the frame count in the message.
            Assert.True(done(), "did not complete within " + frames + " frames");
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Core.Update();
                Engine.RunFrame();
            }
        }

        /// <summary>Starts Core on the sample files as a game does and waits for its callback.</summary>
        public static GameObject Start(bool async = true)
        {
            Create();
            // Clearing the queue keeps leftover tasks from an earlier test from running during
            // this start.
            Core.TaskMgr.ClearTasks();
            var root = new GameObject("Root");
            var setting = new CoreSetting { RootObject = root, ScriptMgrImpl = new ScriptImpl() };
            int completed = 0;
            if (async)
                Core.InitAsync(setting, () => completed++);
            else
                Core.Init(setting, () => completed++);
            Pump(() => completed > 0);
            // Three extra frames run before the count is checked, so a second completion callback
            // would fail the assert.
            Frames(3);
            Assert.Equal(1, completed);
            return root;
        }
    }
}
