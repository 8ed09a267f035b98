/*
 * Checks the helper library on its input fallbacks, its JSON string escaping, where it puts data
 * files for Store and plain installs, and its single-instance key. Each test is self-contained,
 * though the install tests chain GetStoreLocal's package name into AssemblyData.GetFilePath.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using ControlLibrary;
using Xunit;

namespace FileVersion.Tests
{
    public class LibsTests
    {
        [Fact]
        public void CheckValueFallsBackWhenMissingOrNotValid()
        {
            // "1.2" is not a whole number, so the default is returned, as it is for an empty
            // string.
            Assert.Equal(10203, Libs.CheckValue("10203", 0));
            Assert.Equal(7, Libs.CheckValue("1.2", 7));
            Assert.Equal(7, Libs.CheckValue("", 7));
            // The string overload keeps any non-empty value as it stands and uses the default only
            // for empty or null.
            Assert.Equal("1,0", Libs.CheckValue("1,0", "2"));
            Assert.Equal("2", Libs.CheckValue("", "2"));
            Assert.Equal("2", Libs.CheckValue(null, "2"));
        }

        [Fact]
        public void CleanForJsonReadsBackThroughTheJsonReader()
        {
            // Mixes backslash, quotes, CR, LF, tab, a control character, a slash and a non-ASCII
            // character, all of which must survive escaping.
            string text = "C:\\x\\\"a\"\r\n\tb\u0001/\u65e5";
            byte[] json = Encoding.UTF8.GetBytes("{\"v\":\"" + Libs.cleanForJSON(text) + "\"}");
            // The reader maps the JSON object to XML, so member v becomes an element.
            using (XmlDictionaryReader reader = JsonReaderWriterFactory.CreateJsonReader(json, XmlDictionaryReaderQuotas.Max)) {
                Assert.Equal(text, XElement.Load(reader).Element("v").Value);
            }
        }

        [Fact]
        public void StoreInstallWorksInThePackageDataFolder()
        {
            string exe = @"C:\Program Files\WindowsApps\21568A.JalveZo.FileVersion_1.2.0.0_x64__8wekyb3d8bbwe\FileVersion.exe";
            Assert.True(Libs.GetStoreLocal(exe, "21568A.JalveZo.FileVersion", out string pkg));
            // The version and architecture are dropped, and the suffix after the double underscore
            // is appended.
            Assert.Equal("21568A.JalveZo.FileVersion_8wekyb3d8bbwe", pkg);
            string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            Assert.Equal(Path.Combine(local, "Packages", pkg, "LocalState"), AssemblyData.GetFilePath(typeof(FileData).Assembly, pkg));
        }

        [Fact]
        public void PlainInstallWorksInTheProgramFolder()
        {
            string exe = typeof(FileData).Assembly.Location;
            // The test assembly is not under a package folder, so detection fails and the name
            // comes back empty.
            Assert.False(Libs.GetStoreLocal(exe, "21568A.JalveZo.FileVersion", out string pkg));
            Assert.Equal("", pkg);
            Assert.Equal(Path.GetDirectoryName(exe), AssemblyData.GetFilePath(typeof(FileData).Assembly, pkg));
        }

        [Fact]
        public void OnlyTheFirstInstanceHoldsTheKey()
        {
            // A fresh GUID keeps the key from colliding with other runs.
            string key = "FileVersion.Tests." + Guid.NewGuid();
            CurrentApp first = new CurrentApp();
            Assert.True(first.CheckCurrent(key));
            CurrentApp second = new CurrentApp();
            Assert.False(second.CheckCurrent(key));
            // Closing both releases the key, so a new instance can take it.
            second.Close();
            first.Close();
            CurrentApp next = new CurrentApp();
            Assert.True(next.CheckCurrent(key));
            next.Close();
        }
    }
}
