/*
 * Holds one instance of each sync helper and runs them in fixed sequences. These are a full pass,
 * an incremental pass, and narrower passes for the list, note, calendar and schedule views. Each
 * pass calls the helpers one after another in the order written. Products, tags and boards come
 * before notes, lists, plans, calendar, events and programmes in both broad passes. The board-sort
 * helper shown here is synchronous and catches its own exceptions.
 */
namespace LorroRix.Async
{
    public class AsyncApp
    {
        /// <summary>
        /// Each helper is created once with this object and reused by every pass, so any state a
        /// helper keeps lasts from one pass to the next.
        /// </summary>
        public AsyncBoard asyncBoard = new AsyncBoard();
        public AsyncNote asyncNote = new AsyncNote();
        public AsyncProduct asyncProduct = new AsyncProduct();
        
        public AsyncPlan asyncPlan = new AsyncPlan();
        public AsyncList asyncList = new AsyncList();
        public AsyncMemo asyncMemo = new AsyncMemo();
        public AsyncCalendar asyncCalendar = new AsyncCalendar();

        public AsyncEvents asyncEvents = new AsyncEvents();

        public AsyncTag asyncTag = new AsyncTag();

        public AsyncProgramme asyncProgramme = new AsyncProgramme();

        public AsyncBoardSord asyncBoardSord = new AsyncBoardSord();

        public AsyncHoliday asyncHoliday = new AsyncHoliday();

        /// <summary>
        /// Uses the SyncAll variants where a helper has one; holiday, the second calendar call and
        /// events are the same methods the incremental pass calls.
        /// </summary>
        public void AysncAll()
        {
            this.asyncProduct.SyncProductData();

            this.asyncTag.SyncAllTagData();

            this.asyncBoard.SyncAllBoardData();

            this.asyncNote.SyncAllNoteData();

            this.asyncBoardSord.SyncAllBoardSortData();
            this.asyncHoliday.SyncData();
            this.asyncList.SyncAllListData();
            this.asyncMemo.SyncAllMemoData();
            this.asyncPlan.SyncAllPlanData();
            this.asyncCalendar.SyncAllCalendarData();
            this.asyncCalendar.SyncAllCalendar();

            this.asyncEvents.SyncAllEventsData();

            this.asyncProgramme.SyncAllProgrammeData();

        }

        /// <summary>
        /// Same order as the full pass but with the non-All variants; for board sort this variant
        /// also resends queued local changes.
        /// </summary>
        public void AysncIncrement()
        {
            this.asyncProduct.SyncIncrementProductData();

            this.asyncTag.SyncTagData();

            this.asyncBoard.SyncBoardData();

            this.asyncNote.SyncNoteData();

            this.asyncBoardSord.SyncBoardSortData();
            this.asyncHoliday.SyncData();
            this.asyncList.SyncListData();
            this.asyncMemo.SyncMemoData();
            this.asyncPlan.SyncPlanData();
            this.asyncCalendar.SyncCalendarData();
            this.asyncCalendar.SyncAllCalendar();

            this.asyncEvents.SyncAllEventsData();

            this.asyncProgramme.SyncProgrammeData();
        }

        /// <summary>
        /// Every view-scoped pass syncs tags first, then only the data that view needs.
        /// </summary>
        public void AysncDataByList()
        {
            this.asyncTag.SyncTagData();
            this.asyncList.SyncListData();
            this.asyncBoard.SyncBoardData();
            this.asyncBoardSord.SyncBoardSortData();
        }

        public void AysncDataByNote()
        {
            this.asyncTag.SyncTagData();
            this.asyncMemo.SyncMemoData();
            this.asyncNote.SyncNoteData();
        }

        public void AysncDataByCalendar()
        {
            this.asyncTag.SyncTagData();
            this.asyncList.SyncListData();
            this.asyncPlan.SyncPlanData();
            this.asyncCalendar.SyncCalendarData();
            this.asyncCalendar.SyncAllCalendar();

            this.asyncEvents.SyncAllEventsData();

            this.asyncProgramme.SyncProgrammeData();
        }

        /// <summary>
        /// Runs the same seven calls in the same order as AysncDataByCalendar.
        /// </summary>
        public void AysncDataBySchedule()
        {
            this.asyncTag.SyncTagData();
            this.asyncList.SyncListData();
            this.asyncPlan.SyncPlanData();
            this.asyncCalendar.SyncCalendarData();
            this.asyncCalendar.SyncAllCalendar();

            this.asyncEvents.SyncAllEventsData();

            this.asyncProgramme.SyncProgrammeData();
        }

        public void AysncDataBySetting()
        {
        }
    }
}
