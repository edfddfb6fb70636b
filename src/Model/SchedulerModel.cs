/*
 * One entry shown in a Syncfusion scheduler, holding its display fields and links to the record it
 * came from. Each bindable setter stores the value and raises PropertyChanged with the property
 * name, so the view refreshes. Notes is built on every read: third-party entries draw on schedule
 * or events, virtual ones on planCondition, and the rest on modelList, with every wording taken
 * from localized resources. isThird and isVirtual choose the branch and must be set along with the
 * matching source fields before Notes is read.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using LorroRix.Common;
using LorroRix.Utils;

namespace LorroRix.Model
{
    public class SchedulerModel : Syncfusion.Windows.Shared.NotificationObject
    {
        public bool isVirtual { get; set; }
        public bool isThird { get; set; }

        public string plan_id { get; set; }

        public ModelSchedule schedule { get; set; }
        public ModelEvents events { get; set; }

        private System.Windows.Media.Brush color;
        private System.Windows.Media.Brush foregroundColor;
        private string rRUle;
        public SchedulerModel()
        {
            
        }

        private DateTime from;
        public DateTime From
        {
            get => from;
            set
            {
                from = value;
                this.RaisePropertyChanged("From");
            }
        }

        private DateTime to;
        public DateTime To
        {
            get => to;
            set
            {
                to = value;
                this.RaisePropertyChanged("To");
            }
        }

        private bool isAllDay;
        public bool IsAllDay
        {
            get => isAllDay;
            set
            {
                this.isAllDay = value;
                this.RaisePropertyChanged("IsAllDay");
            }
        }

        private string eventName;
        public string EventName
        {
            get => eventName;
            set
            {
                this.eventName = value;
                this.RaisePropertyChanged("EventName");
            }
        }

        public ModelList modelList { get; set; }
        public ModelPlanCondition planCondition { get; set; }

        private string notes;
        public string Notes
        {
            // A read never returns a value given to the setter; the text is built from the other
            // fields each time. isThird is checked first, so it wins when isVirtual is also set.
            get
            {
                string planNotes = string.Empty;
                string date = string.Empty;
                //第三方日程
                if (this.isThird)
                {
                    //全天
                    if (IsAllDay)
                    {
                        // All-day entries show dates only, for example "03-05 - 03-06"; timed
                        // entries add hours, for example "03-05 09:00 - 03-05 10:30".
                        string start = from.ToString("MM-dd");
                        string end = to.ToString("MM-dd");
                        date = start + " - " + end;
                    }
                    else
                    {
                        string start = from.ToString("MM-dd HH:mm");
                        string end = to.ToString("MM-dd HH:mm");
                        date = start + " - " + end;
                    }

                    // schedule is used before events. Non-recurring entries use the
                    // CalendarNew3Tip text, which includes the date range; recurring ones use
                    // CalendarNew4Tip without it. When neither source is set, the result stays
                    // empty.
                    if (this.schedule != null)
                    {
                        if (string.IsNullOrEmpty(this.RecurrenceRule))
                        {
                            planNotes = string.Format(ResourceUtils.GetResource("CalendarNew3Tip"), this.eventName, date, GetThirdCalendar(this.schedule.calendar_id).calendar_name, ResourceUtils.GetResource("ThirdCalendarNoteTip"));
                        }
                        else
                        {
                            planNotes = string.Format(ResourceUtils.GetResource("CalendarNew4Tip"), this.eventName, GetThirdCalendar(this.schedule.calendar_id).calendar_name, ResourceUtils.GetResource("ThirdCalendarNoteTip"));
                        }
                    }
                    else if (this.events != null)
                    {
                        if (string.IsNullOrEmpty(this.RecurrenceRule))
                        {
                            planNotes = string.Format(ResourceUtils.GetResource("CalendarNew3Tip"), this.eventName, date, GetThirdEventName(this.events.source), ResourceUtils.GetResource("ThirdCalendarNoteTip"));
                        }
                        else
                        {
                            planNotes = string.Format(ResourceUtils.GetResource("CalendarNew4Tip"), this.eventName, GetThirdEventName(this.events.source), ResourceUtils.GetResource("ThirdCalendarNoteTip"));
                        }

                    }
                }
                else if (this.isVirtual)
                {
                    // Four cases cover which of describe and position are present, each with its
                    // own resource text; planCondition must be set whenever isVirtual is true.
                    if (string.IsNullOrEmpty(this.planCondition.describe) && string.IsNullOrEmpty(this.planCondition.position))
                    {
                        planNotes = string.Format(ResourceUtils.GetResource("CalendarVirtualNew3Tip"), this.eventName, CString.QuickName);
                    }
                    else if (!string.IsNullOrEmpty(this.planCondition.describe) && !string.IsNullOrEmpty(this.planCondition.position))
                    {
                        planNotes = string.Format(ResourceUtils.GetResource("CalendarVirtualNewAllTip"), this.eventName, this.planCondition.describe, this.planCondition.position, CString.QuickName);
                    }
                    else if (string.IsNullOrEmpty(this.planCondition.describe))
                    {
                        planNotes = string.Format(ResourceUtils.GetResource("CalendarVirtualNew1Tip"), this.eventName, this.planCondition.position, CString.QuickName);
                    }
                    else if (string.IsNullOrEmpty(this.planCondition.position))
                    {
                        planNotes = string.Format(ResourceUtils.GetResource("CalendarVirtualNew2Tip"), this.eventName, this.planCondition.describe, CString.QuickName);
                    }
                }
                else
                {
                    // An ordinary entry with no modelList makes Notes null rather than empty.
                    if (this.modelList == null) return null;
                    planNotes = CMethod.GetTipByList(this.modelList, CString.QuickName);
                }

                return planNotes;
            }
            set
            {
                notes = value;
                this.RaisePropertyChanged("Notes");
            }
        }

        /// <summary>
        /// Searches the bound calendar list in order by calendar_id. When nothing matches, a new
        /// ModelCalendar is returned, so the calendar_name read in Notes does not hit a null
        /// object.
        /// </summary>
        private ModelCalendar GetThirdCalendar(string calendar_id)
        {
            foreach (var item in CState.appData.listBingObsCalendar)
            {
                if (item.calendar_id == calendar_id)
                {
                    return item;
                }
            }
            return new ModelCalendar();
        }
        /// <summary>
        /// Only a source equal to the microsoft login type gets a label; any other source gives an
        /// empty name.
        /// </summary>
        private string GetThirdEventName(string source)
        {
            //微软
            if (source == ETypeLoginNew.microsoft.ToString())
            {
                return ResourceUtils.GetResource("MicrosoftText");
            }
            return string.Empty;
        }

        private string startTimeZone;
        public string StartTimeZone
        {
            get => startTimeZone;
            set
            {
                this.startTimeZone = value;
                this.RaisePropertyChanged("StartTimeZone");
            }
        }
        private string endTimeZone;
        public string EndTimeZone
        {
            get => endTimeZone;
            set
            {
                this.endTimeZone = value;
                this.RaisePropertyChanged("EndTimeZone");

            }
        }

        public System.Windows.Media.Brush Color
        {
            get => color;
            set
            {
                this.color = value;
                this.RaisePropertyChanged("Color");

            }
        }

        public System.Windows.Media.Brush ForegroundColor
        {
            get => foregroundColor;
            set
            {
                this.foregroundColor = value;
                this.RaisePropertyChanged("ForegroundColor");

            }
        }

        /// <summary>
        /// Starts as an empty collection, so RecurrenceExceptions is never null unless null is
        /// assigned; Resources, by contrast, stays null until it is set.
        /// </summary>
        private ObservableCollection<DateTime> recurrenceExceptionDates = new ObservableCollection<DateTime>();


        private object recurrenceId;
        public object RecurrenceId
        {
            get => recurrenceId;
            set
            {
                this.recurrenceId = value;
                this.RaisePropertyChanged("RecurrenceId");
            }
        }

        private object id;
        public object Id
        {
            get => id;
            set
            {
                this.id = value;
                this.RaisePropertyChanged("Id");
            }
        }
        public string RecurrenceRule
        {
            get => rRUle;
            set
            {
                this.rRUle = value;
                this.RaisePropertyChanged("RecurrenceRule");
            }
        }

        public ObservableCollection<DateTime> RecurrenceExceptions
        {
            get => recurrenceExceptionDates;
            set
            {
                recurrenceExceptionDates = value;
                this.RaisePropertyChanged("RecurrenceExceptions");
            }
        }

        private ObservableCollection<object> resources;
        public ObservableCollection<object> Resources
        {
            get => resources;
            set
            {
                resources = value;
                this.RaisePropertyChanged("Resources");
            }
        }

        private string timeValue;
        public string TimeValue
        {
            get => timeValue;
            set
            {
                timeValue = value;
                this.RaisePropertyChanged("TimeValue");
            }
        }
        //计划判断
        public bool IsPlan()
        {
            // An entry counts as a plan only when plan_id is neither null nor empty.
            if (string.IsNullOrEmpty(plan_id))
            {
                return false;
            }

            return true;
        }
    }
}
