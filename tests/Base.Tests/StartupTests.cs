/*
 * Checks what Core's startup leaves behind. The async start loads the bundle manifest and preloads
 * the listed script and data files. The synchronous start loads no manifest. A second Init reuses
 * the pool holder and, with no script implementation, completes at once.
 */
using System.Text;
using Base;
using Xunit;

namespace Base.Tests
{
    public class StartupTests
    {
        [Fact]
        public void InitAsyncLoadsTheManifestAndPreloadsTheListedFiles()
        {
            var root = Sample.Start(async: true);

            // Init makes "Pool" and "Audio" holders as children of the given root object.
            Assert.NotNull(root.transform.Find("Pool"));
            Assert.NotNull(root.transform.Find("Audio"));
            Assert.Equal(new[] { "shared", "base" }, Core.AssetMgr.GetAssetDependencies("ui/hero"));
            Assert.Equal("print('main')", Encoding.UTF8.GetString(Core.ScriptImpl.ReadScriptFile("ui/main.lua")));
            Assert.Equal("1,sword", Encoding.UTF8.GetString(Core.ScriptImpl.ReadScriptFile("data/items.csv")).Split('\n')[1]);
            Assert.Null(Core.ScriptImpl.ReadScriptFile("readme.txt"));
        }

        [Fact]
        public void InitInResourcesModeLoadsNoManifest()
        {
            Sample.Start(async: false);

            // After the synchronous start there is no manifest, so no dependencies are known.
            Assert.Null(Core.AssetMgr.GetAssetDependencies("ui/hero"));
            Assert.Equal("print('main')", Encoding.UTF8.GetString(Core.ScriptImpl.ReadScriptFile("ui/main.lua")));
        }

        [Fact]
        public void RepeatedInitReusesTheHoldersAndWithoutScriptImplCompletesAtOnce()
        {
            var root = Sample.Start(async: false);
            var holder = Core.PoolMgr.PoolHolder;
            var kept = Core.ScriptImpl;
            // With ScriptImpl null, the callback has run by the time Init returns, without any
            // frames. The old value is put back afterwards for other tests.
            Core.ScriptImpl = null;
            int completed = 0;
            Core.Init(new CoreSetting { RootObject = root }, () => completed++);
            Core.ScriptImpl = kept;

            Assert.Equal(1, completed);
            // A second Init on the same root keeps the existing PoolHolder.
            Assert.Same(holder, Core.PoolMgr.PoolHolder);
        }
    }
}
