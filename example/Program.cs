/*
 * Plays the engine's and the game's part: writes sample files, starts the framework with a Stats
 * overlay on the root, runs frames until start-up completes, reads a preloaded CSV, loads a
 * prefab from a bundle that depends on another, and opens the overlay's console.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Base;
using UnityEngine;

/// <summary>
/// Runs the framework on the stub engine and exits with 0 only when start-up and the bundle load
/// both succeed.
/// </summary>
static class Program
{
    /// <summary>
    /// The most frames RunUntil pumps before giving up. A load that never finishes then makes Main
    /// return 1 instead of looping forever.
    /// </summary>
    const int MaxFrames = 100;

    static int Main()
    {
        // A fresh temp directory becomes the working directory because the stub
        // Application.dataPath is built from it, so the sample files land under
        // dir/Assets/StreamingAssets.
        string dir = Directory.CreateTempSubdirectory("base-example").FullName;
        Directory.SetCurrentDirectory(dir);
        WriteSamples();

        var root = new GameObject("Root");
        var stats = root.AddComponent<Stats>();
        stats.ShowGUI = true;
        Framework.Init();
        bool started = false;
        // Start-up finishes through the callback, which flips started. Frames must be pumped until
        // then.
        Core.InitAsync(new CoreSetting { RootObject = root }, () => started = true);
        if (!RunUntil(() => started, "start-up"))
            return 1;

        Debug.Log("Started in " + Time.frameCount + " frames; items.csv reads back as:");
        foreach (var row in CSVHelper.ReadCSVCache("items.csv"))
            Debug.Log("  " + string.Join(" | ", row));

        LoadObjectResult loaded = null;
        // "ui/hero/hero" splits at its last '/' into bundle "ui/hero" and asset "hero". The
        // manifest written in WriteSamples makes bundle "shared" a dependency of "ui/hero".
        Core.AssetMgr.LoadBundleAsync(AssetPriorityLevel.High, "ui/hero/hero", r => loaded = r, null);
        if (!RunUntil(() => loaded != null, "the bundle load"))
            return 1;
        Debug.Log("Loaded " + (loaded.Obj == null ? "nothing" : loaded.Obj.name) + ", ResponseCode " + loaded.ResponseCode);

        // The press is queued for the next OnGUI pass. GUI.Drawn keeps only the texts of the last
        // pass, so two frames are run before it is read.
        GUI.Press("Console");
        Frame();
        Frame();
        Console.WriteLine("The Stats console drew:");
        foreach (string text in GUI.Drawn)
            if (text.Length > 0)
                Console.WriteLine("  " + text);

        // Leaves the temp directory before deleting it, since it is still the working directory.
        Directory.SetCurrentDirectory(Path.GetTempPath());
        Directory.Delete(dir, true);
        return loaded.ResponseCode == 0 && loaded.Obj != null ? 0 : 1;
    }

    static void Frame()
    {
        Core.Update();
        Engine.RunFrame();
    }

    /// <summary>
    /// done is checked before each frame, so a condition that already holds runs no frames. A miss
    /// is reported on stderr and returns false.
    /// </summary>
    static bool RunUntil(Func<bool> done, string what)
    {
        for (int i = 0; i < MaxFrames && !done(); i++)
            Frame();
        if (!done())
            Console.Error.WriteLine(what + " did not complete within " + MaxFrames + " frames");
        return done();
    }

    static void WriteSamples()
    {
        // The first column of datacfg.csv lists the script and data files to preload.
        Write("datacfg.csv", Encoding.UTF8.GetBytes("script/main.lua\nscript/items.csv"));
        Write("script/main.lua", Encoding.UTF8.GetBytes("print('main')"));
        Write("script/items.csv", Encoding.UTF8.GetBytes("id,name,price\n1,sword,30\n2,shield,25"));
        // The "asset" bundle carries only the manifest. Its line "ui/hero: shared" is what the
        // stub reads as the dependency list of "ui/hero".
        Write("asset/asset", Zip("AssetBundleManifest", "ui/hero: shared"));
        // The empty entry still becomes a GameObject named "hero", because the stub picks the
        // asset type from the ".prefab" extension.
        Write("asset/ui/hero", Zip("hero.prefab", ""));
        Write("asset/shared", Zip("hero_material.txt", "red"));
    }

    static void Write(string path, byte[] data)
    {
        string file = Path.Combine(Application.streamingAssetsPath, path);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        // Decrypt XORs the array in place with a fixed key, and XOR undoes itself. Applying it
        // here stores the files encrypted, as the framework expects to decrypt them.
        File.WriteAllBytes(file, Utility.Decrypt(data));
    }

    static byte[] Zip(string entry, string text)
    {
        var stream = new MemoryStream();
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
        using (var writer = new StreamWriter(zip.CreateEntry(entry).Open()))
            writer.Write(text);
        // ToArray runs after the archive is disposed, because the zip's central directory is
        // written only on dispose. The MemoryStream still allows ToArray once closed.
        return stream.ToArray();
    }
}
