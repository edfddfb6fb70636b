// Stand-in for Panuon.WPF.UI (a WPF control library): assembly attributes.

using System.Windows;
using System.Windows.Markup;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
[assembly: XmlnsDefinition("https://opensource.panuon.com/wpf-ui", "Panuon.WPF.UI")]
[assembly: XmlnsPrefix("https://opensource.panuon.com/wpf-ui", "pu")]
