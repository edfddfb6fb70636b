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
        WorkWeek,
        Month,
        TimelineDay,
        TimelineWeek,
        TimelineWorkWeek,
        TimelineMonth
    }

    public enum ResizeAction
    {
        Start,
        Progress,
        Complete,
        Cancel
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
    }

    /// <summary>
    /// One appointment as the scheduler shows it; Data is the ItemsSource item it was read from.
    /// </summary>
    public class ScheduleAppointment
    {
        public object Data { get; set; }
        public string Subject { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public bool IsAllDay { get; set; }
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
        public TimeSpan TimeInterval { get; set; } = TimeSpan.FromMinutes(60);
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
        public ScheduleAppointment Appointment { get; set; }
        public Point DraggingPoint { get; set; }
    }

    public class AppointmentDroppingEventArgs : CancelEventArgs
    {
        public ScheduleAppointment Appointment { get; set; }
        public DateTime DropTime { get; set; }
    }

    public class AppointmentTappedArgs : EventArgs
    {
        public ScheduleAppointment Appointment { get; set; }
    }

    public class HeaderTappedEventArgs : EventArgs
    {
    }

    public class CellTappedEventArgs : EventArgs
    {
        public DateTime DateTime { get; set; }
    }

    public class CellDoubleTappedEventArgs : EventArgs
    {
        public ScheduleAppointment Appointment { get; set; }
        public DateTime DateTime { get; set; }
    }

    public class ViewChangedEventArgs : EventArgs
    {
    }

    public class AppointmentEditorClosingEventArgs : CancelEventArgs
    {
        public ScheduleAppointment Appointment { get; set; }
    }

    /// <summary>
    /// A time slot of the day and week views (one TimeInterval of one day).
    /// </summary>
    public class TimeSlotCell : ContentControl
    {
        public TimeSlotCell()
        {
            CellTemplate.Apply(this);
        }
    }

    /// <summary>
    /// A label of the day and week views' time ruler.
    /// </summary>
    public class TimeRulerCell : ContentControl
    {
        public TimeRulerCell()
        {
            CellTemplate.Apply(this);
        }
    }

    /// <summary>
    /// The all-day strip of the day and week views.
    /// </summary>
    public class AllDayAppointmentViewControl : ContentControl
    {
        public AllDayAppointmentViewControl()
        {
            CellTemplate.Apply(this);
        }
    }

    /// <summary>
    /// The header above the view: the displayed range, navigation and view choice.
    /// </summary>
    public class SchedulerHeaderControl : ContentControl
    {
        public SchedulerHeaderControl()
        {
            CellTemplate.Apply(this);
        }
    }

    /// <summary>
    /// One day cell of the month view.
    /// </summary>
    public class MonthCell : ContentControl
    {
        public MonthCell()
        {
            CellTemplate.Apply(this);
        }

        public DateTime DateTime { get; set; }
        public string DateText { get; set; }
    }

    public class ViewPanel : Control
    {
        public Control HeaderControl { get; set; }
    }

    public class ScrollPanel : Control
    {
    }

    public class DayViewControl : Control
    {
        public double AllDayPanelHeight { get; set; }
    }

    public class AllDayAppointmentPanel : Panel
    {
    }

    /// <summary>
    /// The look of the cells: a Border with the cell's background and border around its content.
    /// </summary>
    internal static class CellTemplate
    {
        private static ControlTemplate template;

        public static void Apply(ContentControl cell)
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
        }

        private static System.Windows.Data.Binding FromCell(DependencyProperty property)
        {
            return new System.Windows.Data.Binding { Path = new PropertyPath(property), RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent };
        }
    }
}
