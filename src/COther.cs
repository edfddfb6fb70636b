/*
 * Declares COther, a class without members, next to imports of zip, spreadsheet, WPF and Forms
 * namespaces.
 */
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using ICSharpCode.SharpZipLib.Zip;
using NPOI.XSSF.UserModel;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.Windows.Forms;
using LorroRix.Helper;

namespace LorroRix
{
    class COther
    {

    }
}
