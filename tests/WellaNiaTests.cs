using System.Collections.Generic;
using System.Linq;
using WellaNia.Helper;
using WellaNia.ViewModel.ViewModels;
using Xunit;

namespace Tests
{
    public class WellaNiaTests
    {
        private static readonly LanguageRow[] Rows =
        {
            new LanguageRow("b", "B", "Bb"),
            new LanguageRow("c", "C", null),
            new LanguageRow("A", "A", "Aa"),
            new LanguageRow("d", "D", string.Empty)
        };

        private static IEnumerable<string> Sorted(bool showUntranslatedFirst)
        {
            var rows = Rows.ToList();
            rows.Sort((x, y) => new LanguageRowComparer(showUntranslatedFirst).Compare(x, y));
            return rows.Select(r => r.Key);
        }

        [Fact]
        public void RowsSortByKeyWithTheUntranslatedFirstWhenAsked()
        {
            Assert.Equal(new[] { "A", "b", "c", "d" }, Sorted(false));
            Assert.Equal(new[] { "c", "d", "A", "b" }, Sorted(true));
        }
    }
}
