using Xunit;

namespace Backgammon.Tests
{
    /// <summary>The CSV table as the language files use it: a header line and a row header on each line.</summary>
    public class CSVTableTests
    {
        [Fact]
        public void WithRowHeadersAColumnNamedWithARowIndexReadsItsOwnCell()
        {
            var table = CSVTable.Parse("key,English,French\nHELLO,Hello,Bonjour\n", hasHeader: true, hasRowHeaders: true);
            Assert.Equal("Bonjour", table.GetValue<string>("French", 0));
        }
    }
}
