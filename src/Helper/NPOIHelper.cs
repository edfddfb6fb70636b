using System;
using System.Data;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace LorroRix.Helper
{
    /// <summary>
    /// Writes the exported to-do and memo tables into one .xlsx file, one sheet each.
    /// </summary>
    public static class NPOIHelper
    {
        /// <summary>
        /// Sheet "Todo" gets lists and sheet "Memo" memos (a table's own TableName wins when
        /// set): a title row when title is given, the column names, then one row per data row.
        /// A null table gives an empty sheet. fileName is replaced if it exists.
        /// </summary>
        public static void ExportDTtoExcel(DataTable lists, DataTable memos, string title, string fileName)
        {
            XSSFWorkbook workbook = new XSSFWorkbook();
            ICellStyle headStyle = workbook.CreateCellStyle();
            IFont headFont = workbook.CreateFont();
            headFont.IsBold = true;
            headStyle.SetFont(headFont);

            WriteSheet(workbook, headStyle, lists, "Todo", title);
            WriteSheet(workbook, headStyle, memos, "Memo", title);

            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                workbook.Write(fs);
            }
        }

        private static void WriteSheet(XSSFWorkbook workbook, ICellStyle headStyle, DataTable dt, string defaultName, string title)
        {
            string name = dt != null && !string.IsNullOrWhiteSpace(dt.TableName) ? dt.TableName : defaultName;
            ISheet sheet = workbook.CreateSheet(WorkbookUtil.CreateSafeSheetName(name));
            if (dt == null)
            {
                return;
            }
            int rowIndex = 0;
            if (!string.IsNullOrEmpty(title))
            {
                IRow titleRow = sheet.CreateRow(rowIndex++);
                ICell titleCell = titleRow.CreateCell(0);
                titleCell.SetCellValue(title);
                titleCell.CellStyle = headStyle;
                if (dt.Columns.Count > 1)
                {
                    sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, dt.Columns.Count - 1));
                }
            }

            int[] widths = new int[dt.Columns.Count];
            IRow headRow = sheet.CreateRow(rowIndex++);
            for (int c = 0; c < dt.Columns.Count; c++)
            {
                ICell cell = headRow.CreateCell(c);
                cell.SetCellValue(dt.Columns[c].ColumnName);
                cell.CellStyle = headStyle;
                widths[c] = TextWidth(dt.Columns[c].ColumnName);
            }
            foreach (DataRow dr in dt.Rows)
            {
                IRow row = sheet.CreateRow(rowIndex++);
                for (int c = 0; c < dt.Columns.Count; c++)
                {
                    string text = dr[c] == null || dr[c] == DBNull.Value ? string.Empty : dr[c].ToString();
                    row.CreateCell(c).SetCellValue(text);
                    widths[c] = Math.Max(widths[c], TextWidth(text));
                }
            }
            for (int c = 0; c < widths.Length; c++)
            {
                // Width in 1/256 of a character, capped at 60 characters.
                sheet.SetColumnWidth(c, Math.Min(widths[c] + 2, 60) * 256);
            }
        }

        /// <summary>
        /// Width of the longest line in characters; a CJK character counts as two.
        /// </summary>
        private static int TextWidth(string text)
        {
            int max = 0;
            foreach (string line in text.Split('\n'))
            {
                int width = 0;
                foreach (char ch in line)
                {
                    width += ch > 0x2E7F ? 2 : 1;
                }
                max = Math.Max(max, width);
            }
            return max;
        }
    }
}
