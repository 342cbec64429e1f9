/*
 * Checks that preloaded script and data files are found by name and that the CSV helpers drop rows
 * whose column count differs from the header, for cached files, strings and files on disk.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Base;
using Xunit;

namespace Base.Tests
{
    public class ScriptAndCsvTests
    {
        [Fact]
        public void ReadScriptFileFindsPreloadedFilesByNameAndSuffix()
        {
            Sample.Start();

            // Surrounding spaces are trimmed and ".lua" may be left off; the name is relative to
            // script/.
            Assert.Equal("print('main')", Encoding.UTF8.GetString(Core.ScriptImpl.ReadScriptFile(" ui/main ")));
            Assert.NotNull(Core.ScriptImpl.ReadScriptFile("data/items.csv"));
            Assert.Null(Core.ScriptImpl.ReadScriptFile("ui/missing"));
            // readme.txt is listed with kind "other", so it is never preloaded.
            Assert.Null(Core.ScriptImpl.ReadScriptFile("readme.txt"));
            Assert.Null(Core.ScriptImpl.ReadScriptFile(""));
        }

        [Fact]
        public void CsvReadsDropRowsWhoseColumnCountDiffersFromTheFirst()
        {
            Sample.Start();
            var expected = new List<List<string>>
            {
                new List<string> { "id", "name" },
                new List<string> { "1", "sword" },
                new List<string> { "3", "shield" },
            };

            // Row "2" has one column against the header's two and is dropped.
            Assert.Equal(expected, CSVHelper.ReadCSVCache("data/items.csv"));
            // CRLF line ends give the same rows; an empty string gives null.
            Assert.Equal(expected, CSVHelper.ReadCSVString("id,name\r\n1,sword\r\n2\r\n3,shield"));
            Assert.Null(CSVHelper.ReadCSVString(""));

            string file = Path.Combine(Sample.Root, "out", "items.csv");
            CSVHelper.WriteCSV(expected, file);
            Assert.Equal(expected, CSVHelper.ReadCSVFile("file://" + file));
            Assert.Null(CSVHelper.ReadCSVFile("file://" + file + ".missing"));
            Assert.Null(CSVHelper.ReadCSVFile(""));
        }
    }
}
