using System;
using System.Data;
using System.IO;
using System.Text;
using HelperLib;
using LorroRix.Helper;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace LorroRix.Tests
{
    public class ExportAndIniTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "lorrorix-tests-" + Guid.NewGuid().ToString("N"));

        public ExportAndIniTests()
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
            lists.Rows.Add(DBNull.Value, "second");
            DataTable memos = new DataTable();
            memos.Columns.Add("Content");
            memos.Rows.Add("memo text");
            string file = Path.Combine(dir, "export.xlsx");

            NPOIHelper.ExportDTtoExcel(lists, memos, "", file);

            using (FileStream fs = File.OpenRead(file))
            {
                XSSFWorkbook wb = new XSSFWorkbook(fs);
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
        }

        [Fact]
        public void ExportWithTitlePutsItAboveTheColumnNames()
        {
            DataTable lists = new DataTable();
            lists.Columns.Add("Content");
            lists.Rows.Add("x");
            string file = Path.Combine(dir, "titled.xlsx");

            NPOIHelper.ExportDTtoExcel(lists, null, "Export", file);

            using (FileStream fs = File.OpenRead(file))
            {
                XSSFWorkbook wb = new XSSFWorkbook(fs);
                ISheet todo = wb.GetSheetAt(0);
                Assert.Equal("Export", todo.GetRow(0).GetCell(0).StringCellValue);
                Assert.Equal("Content", todo.GetRow(1).GetCell(0).StringCellValue);
                Assert.Equal("x", todo.GetRow(2).GetCell(0).StringCellValue);
                Assert.Equal(0, wb.GetSheetAt(1).PhysicalNumberOfRows);
            }
        }

        [Fact]
        public void IniReadsTheUtf16FileAndWritesKeysIntoTheirSection()
        {
            string path = Path.Combine(dir, "Set.ini");
            // As CLanguage writes it from the resources: UTF-16 with a byte-order mark.
            File.WriteAllText(path, "[language]\r\nlanNum=2\r\n[language0]\r\nstrLangLocal=简体中文\r\n[language1]\r\nstrLangLocal=English\r\n", Encoding.Unicode);
            IniFileHelper ini = new IniFileHelper(path);

            Assert.Equal(2, ini.IniReadInt("language", "lanNum", 0));
            Assert.Equal("简体中文", ini.IniReadValue("language0", "strLangLocal"));
            Assert.Equal("", ini.IniReadValue("language0", "missing"));
            Assert.Equal(7, ini.IniReadInt("Setting", "Mask1", 7));

            ini.IniWriteInt("language", "lanUsing", 1);
            ini.IniWriteInt("Setting", "Mask1", 1);
            ini.IniWriteInt("language", "lanNum", 3);

            IniFileHelper again = new IniFileHelper(path);
            Assert.Equal(1, again.IniReadInt("language", "lanUsing", 0));
            Assert.Equal(1, again.IniReadInt("Setting", "Mask1", 0));
            Assert.Equal(3, again.IniReadInt("language", "lanNum", 0));
            Assert.Equal("English", again.IniReadValue("language1", "strLangLocal"));
            // lanUsing went into [language], before [language0].
            string text = File.ReadAllText(path, Encoding.Unicode);
            Assert.True(text.IndexOf("lanUsing=1") < text.IndexOf("[language0]"));
        }
    }
}
