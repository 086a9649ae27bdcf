using SyreBex.Controls.Converters;
using SyreBex.Controls.Properties;
using Xunit;

namespace RalvaNia.Tests
{
    /// <summary>
    /// The non-WPF work of part 016 (RalvaNia.Controls): the pages its resources hold for the
    /// installer (uxp) and the terms window (WebsiteServiceTerms_&lt;lang&gt;), and the crop rectangle
    /// of the avatar background (HeadImageCutConverter).
    /// </summary>
    public class ControlsTests
    {
        [Fact]
        public void Resources_HoldTheUxpPageAndATermsPagePerLanguage()
        {
            Assert.Contains("<html>", Resources.ResourceManager.GetObject("uxp").ToString());
            foreach (var language in new[] { "zh-CN", "en-US" })
            {
                // AgreementUpdateWindow: "WebsiteServiceTerms_" + language with "-" as "_", and the
                // placeholder id it swaps for the changed items' id.
                object page = Resources.ResourceManager.GetObject(("WebsiteServiceTerms_" + language).Replace("-", "_"));
                Assert.NotNull(page);
                string html = page.ToString().Replace("getElementById(\"abc_item\")", "getElementById(\"ab\")");
                Assert.Contains("getElementById(\"ab\")", html);
                Assert.Contains("id=\"ab\"", html);
            }
            Assert.Null(Resources.ResourceManager.GetObject("WebsiteServiceTerms_fr_FR"));
        }

        [Theory]
        [InlineData(600, 600, 300, 656, 163, 0, 274, 600)]   // square avatar: the sides are cut
        [InlineData(300, 1312, 300, 656, 0, 328, 300, 656)]  // tall: top and bottom are cut
        [InlineData(150, 328, 300, 656, 0, 0, 150, 328)]     // same ratio: nothing is cut
        [InlineData(1, 1, 300, 656, 0, 0, 1, 1)]             // never below one pixel
        public void HeadImageCut_TakesTheCentredRegionOfTheTargetRatio(int sourceWidth, int sourceHeight, int width, int height,
            int x, int y, int cutWidth, int cutHeight)
        {
            var rect = HeadImageCutConverter.GetCutRect(sourceWidth, sourceHeight, width, height);
            Assert.Equal((x, y, cutWidth, cutHeight), rect);
        }
    }
}
