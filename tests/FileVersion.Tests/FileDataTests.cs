using System;
using System.Diagnostics;
using System.IO;
using FileVersion;
using Xunit;
using Res = FileVersion.Properties.Resources;

// The language tests change the resource culture that the other tests read.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FileVersion.Tests
{
    public class FileDataTests
    {
        // A built assembly of the program: it carries a version resource.
        static readonly string Exe = typeof(FileData).Assembly.Location;

        [Fact]
        public void UpdateReadsTheVersionAndMarksAChangedOne()
        {
            FileData added = new FileData(Exe);
            Assert.True(added.Valid);
            Assert.False(added.fileError);
            Assert.False(added.diffVersion);
            string actual = FileVersionInfo.GetVersionInfo(Exe).FileVersion;
            Assert.Equal(actual, added.FileVersion);
            Assert.Equal(actual, added.FileVersionTip);
            Assert.Equal("FileVersion.exe", added.FileName);

            // As LoadDataList gives it: the recorded version, then Update reads the file.
            FileData stored = new FileData() { FilePathName = Exe, FileVersion = "0.0.0.1" };
            stored.Update();
            Assert.True(stored.diffVersion);
            Assert.Equal(actual, stored.FileVersion);
            Assert.Equal(string.Format(Res.W_DiffMsg, "0.0.0.1", actual), stored.FileVersionTip);

            stored.FileVersion = actual;
            stored.Update();
            Assert.False(stored.diffVersion);
        }

        [Fact]
        public void MissingFileIsMarkedAndKeepsItsRecordedVersion()
        {
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dll");
            FileData stored = new FileData() { FilePathName = missing, FileVersion = "1.0.0.0" };
            Assert.True(stored.fileError);
            Assert.Equal(Res.E_NotFound, stored.FileNameTip);

            stored.Update();
            Assert.False(stored.Valid);
            Assert.Equal(Res.E_FileInfo, stored.FileVersionTip);
            Assert.Equal("1.0.0.0", stored.FileVersion);
            Assert.Equal(Path.GetFileName(missing), stored.FileName);
            // What copy puts on the clipboard for it.
            Assert.Contains(missing, stored.ToString());
        }
    }
}
