/*
 * Tests NPOIHelper.ExportDTtoExcel by writing real .xlsx files and reading them back with NPOI's
 * XSSFWorkbook. xUnit creates a new class instance for each test, so every test gets its own temp
 * directory, and Dispose removes it with its contents. The to-do table goes to the first sheet and
 * the memo table to the second, each with a header row of column names.
 */
using System;
using System.Data;
using System.IO;
using LorroRix.Helper;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace LorroRix.Tests
{
    public class ExportTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "lorrorix-export-" + Guid.NewGuid().ToString("N"));

        public ExportTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ExportWritesTodosAndMemosToTwoSheets()
        {
            DataTable lists = new DataTable();
            lists.Columns.Add("创建时间");
            lists.Columns.Add("内容");
            lists.Rows.Add("2026-01-15 08:30:00", "买牛奶");
            // The DBNull row must become an empty string cell, not a missing cell or an exception.
            lists.Rows.Add(DBNull.Value, "second");
            DataTable memos = new DataTable();
            memos.Columns.Add("Content");
            memos.Rows.Add("memo text");
            string file = Path.Combine(dir, "export.xlsx");

            // An empty title means no title row: column names land in row 0 and data starts at row
            // 1, so LastRowNum (zero-based) is 2 for the two data rows.
            NPOIHelper.ExportDTtoExcel(lists, memos, "", file);

            XSSFWorkbook wb = Open(file);
            Assert.Equal(2, wb.NumberOfSheets);
            ISheet todo = wb.GetSheetAt(0);
            Assert.Equal("内容", todo.GetRow(0).GetCell(1).StringCellValue);
            Assert.Equal("买牛奶", todo.GetRow(1).GetCell(1).StringCellValue);
            Assert.Equal("", todo.GetRow(2).GetCell(0).StringCellValue);
            Assert.Equal(2, todo.LastRowNum);
            ISheet memo = wb.GetSheetAt(1);
            Assert.Equal("Content", memo.GetRow(0).GetCell(0).StringCellValue);
            Assert.Equal("memo text", memo.GetRow(1).GetCell(0).StringCellValue);
        }

        [Fact]
        public void ExportWithTitlePutsItAboveTheColumnNames()
        {
            DataTable lists = new DataTable();
            lists.Columns.Add("Content");
            lists.Rows.Add("x");
            string file = Path.Combine(dir, "titled.xlsx");

            // A null memo table still yields a second sheet, but one with no rows, which
            // PhysicalNumberOfRows 0 checks.
            NPOIHelper.ExportDTtoExcel(lists, null, "Export", file);

            XSSFWorkbook wb = Open(file);
            ISheet todo = wb.GetSheetAt(0);
            // With a title every row shifts down by one: title in row 0, column names in row 1,
            // data from row 2.
            Assert.Equal("Export", todo.GetRow(0).GetCell(0).StringCellValue);
            Assert.Equal("Content", todo.GetRow(1).GetCell(0).StringCellValue);
            Assert.Equal("x", todo.GetRow(2).GetCell(0).StringCellValue);
            Assert.Equal(0, wb.GetSheetAt(1).PhysicalNumberOfRows);
        }

        private static XSSFWorkbook Open(string file)
        {
            // Closing the stream here frees the file so Dispose can delete the directory; the
            // assertions then use only the returned workbook.
            using (FileStream fs = File.OpenRead(file))
            {
                return new XSSFWorkbook(fs);
            }
        }
    }
}
