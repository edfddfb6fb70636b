namespace LorroRix.Common
{
    /// <summary>
    /// Refresh ids handed to CWindow.RefreshWinView; winview.RefreshData compares them by value.
    /// </summary>
    public enum EFormRefresh
    {
        tag = 0,
        board = 1,
        boardForPlan = 2,
        plan = 3,
        note = 4,
        calendar = 5,
    }

    /// <summary>
    /// Holder the Async classes and UseTutorialView import with using static.
    /// </summary>
    public static class CEnum
    {
        public enum Menu
        {
            myboardview = EFormRefresh.board,
        }

        /// <summary>
        /// Passed to RefreshWinView(int) without a cast, so these are int constants.
        /// </summary>
        public static class WinViewType
        {
            public const int WinTag = (int)EFormRefresh.tag;
            public const int WinBoard = (int)EFormRefresh.board;
        }

        /// <summary>
        /// Server reply codes; 0 is success everywhere.
        /// </summary>
        public enum ResponseCode
        {
            Success = 0,
            // The bind refusal shown as BindAccountErrorMsg; LoginView.BindAccount tests the
            // same reply for 15, which the server replacement answers.
            QQNotFoundAppId = 15,
        }

        /// <summary>
        /// ModelBoard.type: 0 a to-do board (memo boards use 4, the fixed boards 9).
        /// </summary>
        public enum EBoardType
        {
            todolist = 0,
        }
    }

    /// <summary>
    /// Refresh id the calendar sync hands to RefreshWinView(int).
    /// </summary>
    public static class WinViewPage
    {
        public const int ThirdProgramme = (int)EFormRefresh.calendar;
    }

    /// <summary>
    /// Refresh ids the plan and note syncs hand to RefreshWinView.
    /// </summary>
    public enum PluginView
    {
        Plan = EFormRefresh.plan,
        Notice = EFormRefresh.note,
    }

    public static class Cenums
    {
        /// <summary>
        /// ModelList.state.
        /// </summary>
        public enum TodoListState
        {
            UnCollected = 0,//待办
            Collected = 1,//已完成
            Deleted = 2,
        }

        /// <summary>
        /// ModelList.list_all_day, stored as its number's text; "0" is not all-day.
        /// </summary>
        public enum TodoListAllDay
        {
            UnActive = 0,
            Active = 1,
        }

        /// <summary>
        /// Board state; for the fixed boards it is their on/off switch.
        /// </summary>
        public enum BoardState
        {
            UnCollected = 0,
            Collected = 1,
        }

        /// <summary>
        /// TBoardTbl finds the fixed boards by type = 9.
        /// </summary>
        public enum BoardType
        {
            Todo = 9,
        }

        /// <summary>
        /// ModelPlugin.board_type of the fixed plugins: 0 the calendar, 1 the weather plugin.
        /// </summary>
        public enum BoardPluginType
        {
            CustomRoot = 0,
            FixSelfDefined = 1,
        }

        /// <summary>
        /// Board setting DisplayWeather; 1 shows the weather.
        /// </summary>
        public enum BoardPluginDisplayWeather
        {
            UnDisPlay = 0,
            DisPlay = 1,
        }
    }

    public static class CommonEnum
    {
        /// <summary>
        /// Note board state: 1 in use, 2 deleted.
        /// </summary>
        public enum FileState
        {
            FILE_STATE_USED = 1,
            FILE_STATE_UNUSED = 2,
        }
    }

    /// <summary>
    /// ModelPlugin.Layout; the widgets test 0 for the compact layout.
    /// </summary>
    public enum PluginLayout
    {
        Small = 0,
        NormalL = 1,
    }

    /// <summary>
    /// ModelPlan.plan_type.
    /// </summary>
    public enum EnumUIPlanType
    {
        PlanTypeAlways = 1,//每天
        PlanTypeEveryWeek = 2,
        PlanTypeEveryMonth = 3,
        PlanTypeEveryYear = 4,
        PlanTypeEveryLunarYear = 5,//农历每年
    }

    /// <summary>
    /// ModelPlan.state: 1 active, 2 deleted.
    /// </summary>
    public enum EnumUIPlanState
    {
        PlanStart = 1,
        PlanIdInvalid = 2,
    }

    /// <summary>
    /// State of a to-do a plan creates.
    /// </summary>
    public enum EnumUIDoState
    {
        DoIng = 0,
        Done = 1,
    }

    /// <summary>
    /// Memo and note state.
    /// </summary>
    public enum EnumState
    {
        Normal = 1,
        Delete = 2,
        Done = 3,
    }

    /// <summary>
    /// Tag state.
    /// </summary>
    public enum DataState
    {
        Normal = 1,
        Hide = 2,
    }

    /// <summary>
    /// ModelCalendar.state.
    /// </summary>
    public enum ECalendarState
    {
        Normal = 1,
        Delete = 2,
    }

    /// <summary>
    /// ModelCalendar.state as the calendar form sets it. TCalendarTbl loads only state 1, so an
    /// edited calendar that re-syncs stays at 1; the re-pull follows from the changed server info.
    /// </summary>
    public enum E_CalendarState
    {
        E_NORMAL = ECalendarState.Normal,
        E_SYNCHRONIZATION = ECalendarState.Normal,
    }

    /// <summary>
    /// ModelCalendar.sync_state: 1 connected, 3 connecting (uCalendarItem); the server's reply to
    /// the create overwrites it.
    /// </summary>
    public enum E_SyncState
    {
        E_CreateCalendarPullEvent = 3,
    }
}
