using System;
using Extraction;
using Xunit;

namespace FileVersion.Tests
{
    public class ExcelUtilTests
    {
        [Fact]
        public void ColumnNumbersCountFromAAndStopPastInt32()
        {
            Assert.Equal(1, ExcelUtil.ToColumnNumber("A"));
            // Letters are case-insensitive: "ab" is 1 × 26 + 2 = 28.
            Assert.Equal(28, ExcelUtil.ToColumnNumber("ab"));
            // The last column that still fits Int32; the next one throws.
            Assert.Equal(int.MaxValue, ExcelUtil.ToColumnNumber("FXSHRXW"));
            Assert.Throws<ArgumentOutOfRangeException>(() => ExcelUtil.ToColumnNumber("FXSHRXX"));
        }

        [Fact]
        public void AreaCheckTakesCellsAndForwardAreasOnly()
        {
            Assert.True(ExcelUtil.areaCheck("B2"));
            Assert.True(ExcelUtil.areaCheck("B2:B2"));
            Assert.True(ExcelUtil.areaCheck("A1:AB5"));
            // The start must not be after the end in either row or column.
            Assert.False(ExcelUtil.areaCheck("D5:B2"));
            Assert.False(ExcelUtil.areaCheck("B5:D2"));
            Assert.False(ExcelUtil.areaCheck("B"));
            Assert.False(ExcelUtil.areaCheck("B2:D"));
            // A column past Int32 is caught as a bad area.
            Assert.False(ExcelUtil.areaCheck("A1:FXSHRXX2"));

            // w is the top row of the area and h its left column: B2:D5 gives B2:D2 and B2:B5.
            Assert.True(ExcelUtil.GetCellArea("B2", "D5", out string w, out string h));
            Assert.Equal("B2:D2", w);
            Assert.Equal("B2:B5", h);
        }

        [Fact]
        public void CellAndAlphabetStrings()
        {
            Assert.True(ExcelUtil.IsCellString("AB12"));
            Assert.False(ExcelUtil.IsCellString("A0"));
            Assert.False(ExcelUtil.IsCellString("1A"));
            Assert.False(ExcelUtil.IsCellString("A1x"));
            Assert.True(ExcelUtil.IsAlphabetString("Ab"));
            Assert.False(ExcelUtil.IsAlphabetString("A1"));
            Assert.False(ExcelUtil.IsAlphabetString(""));
        }
    }
}
