using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using ControlLibrary;
using Xunit;
using LibRes = ControlLibrary.Properties.Resources;
using Res = FileVersion.Properties.Resources;

namespace FileVersion.Tests
{
    public class LanguageTests
    {
        [Fact]
        public void TheLastLanguageArgumentWinsAndSwitchesBothLibraries()
        {
            // The URL prefix is stripped, so the URL-borne "/ja" lands in both args and url.
            string[] args = Libs.ArgumentSplit(new[] { "/en", App.ArgsURL + "/ja" }, App.ArgsURL, out string url);
            Assert.Equal(new[] { "/en", "/ja" }, args);
            Assert.Equal("/ja", url);

            Res.Culture = Lang.SetCultureInfo("ja-JP");
            Assert.Equal(1041, Res.Culture.LCID);
            // Taken while Japanese is active, for comparison after switching back.
            string ja = Res.E_NotFound, libJa = LibRes.M_AllSel;

            // Only Res.Culture is assigned, yet LibRes text must change too, so the switch has to
            // reach the library's resources as well.
            Res.Culture = Lang.SetCultureInfo("en-US");
            // en-US has no own set and falls back to the invariant English text.
            Assert.Equal(Res.ResourceManager.GetString("E_NotFound", CultureInfo.InvariantCulture), Res.E_NotFound);
            Assert.Equal(LibRes.ResourceManager.GetString("M_AllSel", CultureInfo.InvariantCulture), LibRes.M_AllSel);
            Assert.NotEqual(ja, Res.E_NotFound);
            Assert.NotEqual(libJa, LibRes.M_AllSel);
        }

        [Theory]
        [InlineData(typeof(Res))]
        [InlineData(typeof(LibRes))]
        public void EveryKeyHasEnglishAndJapaneseText(System.Type resources)
        {
            ResourceManager rm = (ResourceManager)resources.GetProperty("ResourceManager").GetValue(null);
            // Every public static string property is a resource key; Culture and ResourceManager
            // are excluded by type.
            string[] keys = resources.GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => typeof(string) == p.PropertyType).Select(p => p.Name).ToArray();
            Assert.NotEmpty(keys);
            foreach (CultureInfo c in new[] { CultureInfo.InvariantCulture, CultureInfo.GetCultureInfo("ja") }) {
                // tryParents is false, so a key missing in Japanese fails here instead of passing
                // through the invariant fallback.
                ResourceSet set = rm.GetResourceSet(c, true, false);
                Assert.All(keys, k => Assert.False(string.IsNullOrEmpty(set.GetString(k)), c + " " + k));
                // The changed-version tooltip shows the recorded version and the actual one.
                if (typeof(Res) == resources) {
                    // Both placeholders must exist in every language or the formatted message
                    // loses one value.
                    Assert.Contains("{0}", set.GetString("W_DiffMsg"));
                    Assert.Contains("{1}", set.GetString("W_DiffMsg"));
                }
            }
        }
    }
}
