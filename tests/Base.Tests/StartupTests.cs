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

            Assert.Null(Core.AssetMgr.GetAssetDependencies("ui/hero"));
            Assert.Equal("print('main')", Encoding.UTF8.GetString(Core.ScriptImpl.ReadScriptFile("ui/main.lua")));
        }
    }
}
