// Stand-in for Syncfusion.SfScheduler.WPF: the settings, mapping, appointment and
// event-argument types used with SfScheduler.

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Syncfusion.UI.Xaml.Scheduler
{
    public enum SchedulerViewType
    {
        Day,
        Week,
        Month,
        TimelineDay,
        TimelineWeek,
        TimelineWorkWeek
    }

    public enum ResizeAction
    {
        Start,
        Complete
    }

    /// <summary>
    /// The names of the item properties the scheduler reads for each appointment field.
    /// </summary>
    public class AppointmentMapping
    {
        public string Subject { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public string AppointmentBackground { get; set; }
        public string Foreground { get; set; }
        public string IsAllDay { get; set; }
        public string StartTimeZone { get; set; }
        public string EndTimeZone { get; set; }
        public string RecurrenceRule { get; set; }
        public string RecurrenceExceptions { get; set; }
    }

    /// <summary>
    /// One appointment as the scheduler shows it; Data is the ItemsSource item it was read from.
    /// </summary>
    public class ScheduleAppointment
    {
        public object Data { get; internal set; }
        internal string Subject { get; set; }
        internal DateTime StartTime { get; set; }
        internal DateTime EndTime { get; set; }
        internal bool IsAllDay { get; set; }
        public Brush AppointmentBackground { get; set; }
        public Brush Foreground { get; set; }
    }

    /// <summary>
    /// The day and week views' visible hours, slot length and ruler format; a change redraws.
    /// </summary>
    public class DaysViewSettings
    {
        private double startHour = 0;
        private double endHour = 24;
        private TimeSpan timeInterval = TimeSpan.FromMinutes(60);
        private string timeRulerFormat = "HH:mm";

        internal event Action Changed;

        public double StartHour
        {
            get { return startHour; }
            set { startHour = value; Changed?.Invoke(); }
        }

        public double EndHour
        {
            get { return endHour; }
            set { endHour = value; Changed?.Invoke(); }
        }

        public TimeSpan TimeInterval
        {
            get { return timeInterval; }
            set { timeInterval = value; Changed?.Invoke(); }
        }

        public string TimeRulerFormat
        {
            get { return timeRulerFormat; }
            set { timeRulerFormat = value; Changed?.Invoke(); }
        }
    }

    public class TimelineViewSettings
    {
        public TimeSpan TimeInterval { get; } = TimeSpan.FromMinutes(60);
    }

    /// <summary>
    /// The month view's settings; a MonthCellTemplateSelector picks each day cell's template.
    /// </summary>
    public class MonthViewSettings
    {
        public DataTemplateSelector MonthCellTemplateSelector { get; set; }
    }

    public class DragDropSettings
    {
        public bool AllowNavigate { get; set; } = true;
    }

    public class SchedulerContextMenuInfo
    {
        public ScheduleAppointment Appointment { get; set; }
        public DateTime? DateTime { get; set; }
    }

    public class SchedulerContextMenuOpeningEventArgs : CancelEventArgs
    {
        public SchedulerContextMenuInfo MenuInfo { get; set; }
        public ContextMenu ContextMenu { get; set; }
    }

    public class AppointmentResizingEventArgs : EventArgs
    {
        public ResizeAction Action { get; set; }
        public ScheduleAppointment Appointment { get; set; }
        public bool CanContinueResize { get; set; } = true;
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }

    public class AppointmentDragStartingEventArgs : CancelEventArgs
    {
        public ScheduleAppointment Appointment { get; set; }
    }

    public class AppointmentDragOverEventArgs : EventArgs
    {
        public Point DraggingPoint { get; set; }
    }

    public class AppointmentDroppingEventArgs : CancelEventArgs
    {
        public ScheduleAppointment Appointment { get; set; }
        public DateTime DropTime { get; set; }
    }

    public class AppointmentTappedArgs : EventArgs
    {
    }

    public class HeaderTappedEventArgs : EventArgs
    {
    }

    public class CellTappedEventArgs : EventArgs
    {
    }

    public class CellDoubleTappedEventArgs : EventArgs
    {
        public ScheduleAppointment Appointment { get; set; }
        public DateTime DateTime { get; set; }
    }

    public class ViewChangedEventArgs : EventArgs
    {
    }

    public class AppointmentEditorClosingEventArgs : EventArgs
    {
        public ScheduleAppointment Appointment { get; set; }
    }

    /// <summary>
    /// A time slot of the day and week views (one TimeInterval of one day).
    /// </summary>
    public class TimeSlotCell : ContentControl
    {
    }

    /// <summary>
    /// A label of the day and week views' time ruler.
    /// </summary>
    public class TimeRulerCell : ContentControl
    {
    }

    /// <summary>
    /// The all-day strip of the day and week views.
    /// </summary>
    public class AllDayAppointmentViewControl : ContentControl
    {
    }

    /// <summary>
    /// The header above the view: the displayed range, navigation and view choice.
    /// </summary>
    public class SchedulerHeaderControl : ContentControl
    {
    }

    /// <summary>
    /// One day cell of the month view.
    /// </summary>
    public class MonthCell : ContentControl
    {
        public DateTime DateTime { get; set; }
        public string DateText { get; set; }
    }

    public class ViewPanel : Control
    {
        public Control HeaderControl { get; set; }
        internal DayViewControl ViewControl { get; } = new DayViewControl();
    }

    public class ScrollPanel : Control
    {
        internal ViewPanel MainView { get; } = new ViewPanel();
    }

    /// <summary>
    /// The current view; AllDayPanelHeight is how far down from the scheduler's top its all-day area
    /// reaches while an appointment is dragged.
    /// </summary>
    public class DayViewControl : Control
    {
        public double AllDayPanelHeight { get; set; }
    }

    public class AllDayAppointmentPanel : Panel
    {
    }

    /// <summary>
    /// The look of the cells the scheduler makes: a Border with the cell's background and border
    /// around its content.
    /// </summary>
    internal static class CellTemplate
    {
        private static ControlTemplate template;

        public static T Apply<T>(T cell) where T : ContentControl
        {
            if (template == null)
            {
                var border = new FrameworkElementFactory(typeof(Border));
                border.SetBinding(Border.BackgroundProperty, FromCell(Control.BackgroundProperty));
                border.SetBinding(Border.BorderBrushProperty, FromCell(Control.BorderBrushProperty));
                border.SetBinding(Border.BorderThicknessProperty, FromCell(Control.BorderThicknessProperty));
                border.SetBinding(Border.PaddingProperty, FromCell(Control.PaddingProperty));
                border.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
                template = new ControlTemplate(typeof(ContentControl)) { VisualTree = border };
                template.Seal();
            }
            cell.Template = template;
            cell.Background = Brushes.Transparent;
            cell.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            cell.VerticalContentAlignment = VerticalAlignment.Stretch;
            return cell;
        }

        private static System.Windows.Data.Binding FromCell(DependencyProperty property)
        {
            return new System.Windows.Data.Binding { Path = new PropertyPath(property), RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent };
        }
    }
}
