/*
 * Writes the application's list data and memo data, each exported as a DataTable, into one Excel
 * file at the given path.
 */
using System.Data;
using System.Windows;
using LorroRix.Common;
using LorroRix.Helper;

namespace LorroRix.Module
{
    public class ExportEvent
    {
        public void ExportFile(string fileName)
        {
            DataTable dtdes = CState.appData.appListData.ExportListDataTable();
            DataTable dtMemo = CState.appData.appMemoData.ExportMemoDataTable();
            NPOIHelper.ExportDTtoExcel(dtdes, dtMemo, "", fileName);
        }
    }
}
