// Stand-in for Syncfusion.SfScheduler.WPF (the Syncfusion scheduler control): assembly attributes.

using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.UI.Xaml.Scheduler")]
