// Stand-in for the Syncfusion.Windows.Tools.Controls namespace (Syncfusion.Tools.WPF).
// The app only imports the namespace, so it holds one internal type; a public type here
// could clash with names the importing file uses.

namespace Syncfusion.Windows.Tools.Controls
{
    internal static class ToolsNamespace
    {
    }
}
