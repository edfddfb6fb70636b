using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using LorroRix.Common;
using LorroRix.Local;
using LorroRix.Model;

namespace LorroRix.Operation
{

    /// <summary>
    /// APP数据
    /// </summary>
    public class AppData
    {
        /// <summary>
        /// Used by the load methods for tables that have no data class of their own here, such as
        /// TBoardSort, TBoardSet, TProduct and THoliday.
        /// </summary>
        public LocalDb localDb = new LocalDb();
        public AppBoardData appBoardData = new AppBoardData();
        public AppNoteData appNoteData = new AppNoteData();
        public AppTagData appTagData = new AppTagData();
        public AppPlanData appPlanData = new AppPlanData();
        public AppMemoData appMemoData = new AppMemoData();
        public AppCalendarData appCalendarData = new AppCalendarData();
        public AppListData appListData = new AppListData();
        public AppThirdProgrammeData appThirdProgrammeData = new AppThirdProgrammeData();
        public AppEventsData appEventsData = new AppEventsData();
        public AppUserInfo appUserInfo = new AppUserInfo();
        public AppFixBoard appFixBoard = new AppFixBoard();
        public AppPluginData appPluginData = new AppPluginData();
        public AppWeatherData appWeatherData = new AppWeatherData();
        public AppSystemData appSystemData = new AppSystemData();
        public AppHotKeyData appHotKeyData = new AppHotKeyData();
        public AppNoticeData appNoticeData = new AppNoticeData();

        //数据缓存
        public Dictionary<string, ModelBoard> listBingObsBoard = new Dictionary<string, ModelBoard>();//todo数据缓存
        public Dictionary<string, ModelBoard> listFixBoard = new Dictionary<string, ModelBoard>();//固定Board缓存
        public Dictionary<string, ModelNote> listBingObsNote = new Dictionary<string, ModelNote>();//便签板缓存
        /// <summary>
        /// Set from TBoardSort by LoadLocalData and reset to null by ClearAppData.
        /// LoadLocalDataByNewUser does not reload it, so it stays null after a new-user setup.
        /// </summary>
        public ModelBoardSort mBoardSort;
        /// <summary>
        /// Settings keyed by board id, shared by regular boards and note boards. Missing entries
        /// are added by GetBoardSetting and CreateBoardSetting.
        /// </summary>
        public Dictionary<string, ModelBoardSetting> dicBoardSetting = new Dictionary<string, ModelBoardSetting>();
        public Dictionary<string, ModelPlugin> listPlugin = new Dictionary<string, ModelPlugin>();
        public Dictionary<string, ModelTag> listBingObsTag = new Dictionary<string, ModelTag>();

        public Dictionary<string, ModelPlan> listBingObsPlan = new Dictionary<string, ModelPlan>();
        public Dictionary<string, ModelMemo> listBingObsMemo = new Dictionary<string, ModelMemo>();
        public List<ModelCalendar> listBingObsCalendar = new List<ModelCalendar>();

        public Dictionary<string, ModelList> dicModelListAll = new Dictionary<string, ModelList>();
        public List<ModelSchedule> listBingObsProgramme = new List<ModelSchedule>();
        public List<ModelEvents> listBingObsEvents = new List<ModelEvents>();
        public List<ModelHoliday> holidayList = new List<ModelHoliday>();
        public List<ProductItem> productList = new List<ProductItem>();
        public List<ModelWeather> weatherList = new List<ModelWeather>();
        /// <summary>
        /// Unlike the other caches, this starts null and is neither loaded nor cleared in this
        /// class.
        /// </summary>
        public List<ModelNotice> noticeList;


        #region ***************** 数据层获取 ***************** 

        /// <summary>
        /// 查询所有Board
        /// </summary>
        /// <returns></returns>
        public void LoadLocalData(bool IsFirstLogin = false)
        {
            //todo版数据
            this.appBoardData.LoadLocalData(listBingObsBoard);

            //便签版数据
            this.appNoteData.LoadLocalData(listBingObsNote);

            //Board排序
            this.localDb.TBoardSort.GetBoardSort(out this.mBoardSort);

            //获取固定Board
            this.appFixBoard.LoadFixBoard();

            //Plugin
            this.appPluginData.LoadLocalData(out this.listPlugin);
            // Default plugins are created only on first login, after the stored ones have been
            // loaded into listPlugin.
            if (IsFirstLogin)
            {
                this.appPluginData.CreateDefaultPlugin();
            }

            //board设置
            this.dicBoardSetting.Clear();
            // GetAllBoardSet replaces the field through out, so the Clear above only empties the
            // earlier object. CreateBoardSetting runs next and relies on both board caches already
            // being loaded, because it walks their keys.
            this.localDb.TBoardSet.GetAllBoardSet(out this.dicBoardSetting);
            //防止丢失boardsetting
            CreateBoardSetting();

            //标签数据
            this.appTagData.LoadLocalData(listBingObsTag);

            //List数据
            this.appListData.LoadLocalData(dicModelListAll);
            //获取每个board最新的结束时间
            this.appPlanData.GetPlanTaskEnd(dicModelListAll);

            //计划板数据
            this.appPlanData.LoadLocalData(listBingObsPlan);

            //速记版数据
            this.appMemoData.LoadLocalData(listBingObsMemo);

            //展示层board数据
            this.appListData.RefreshBoardDataSrc();
            //展示层Done数据
            this.appListData.RefreshDoneDataSrc();
            //展示层Inbox数据
            this.appMemoData.RefreshNoteDataSrc();
            //展示层Inbox数据
            this.appMemoData.RefreshArchiveDataSrc();

            //快捷键数据
            this.appHotKeyData.LoadLocalData();

            //产品数据
            this.productList.Clear();
            // Products and holidays are read straight into their fields through out, replacing the
            // lists that were just cleared.
            this.localDb.TProduct.GetAllProduct(out this.productList);

            // Fills listBingObsCalendar in place and leaves out rows with state 2.
            this.appCalendarData.LoadLocalData(listBingObsCalendar);

            //获取日程
            this.appThirdProgrammeData.LoadLocalData(listBingObsProgramme);

            //天气
            this.appEventsData.LoadLocalData(listBingObsEvents);

            //获取Vip状态
            if (CState.loginShare.mVipDays > 0)
            {
                // Skipped when mVipDays is zero or less. weatherList is not cleared in that case,
                // so it keeps whatever it held before.
                this.appWeatherData.LoadWeatherData(weatherList);
            }

            this.holidayList.Clear();
            this.localDb.THoliday.GetAllHoliday(out this.holidayList);
        }

        public void LoadLocalDataByNewUser()
        {
            // Clearing first drops an earlier account's data from every cache before the seed
            // records are added. CreateBoard's Dictionary.Add also needs a cache without that id.
            this.ClearAppData();
            //初始化基础数据
            //标签
            var tagItem = this.appTagData.CreateTag("ToDo");
            //创建board
            var boardItem = this.appBoardData.GetDefaultData(tagItem);
            // CreateBoard writes the row, adds it to listBingObsBoard and queues a sync.
            this.appBoardData.CreateBoard(boardItem);
            //创建board设置
            var boardSettingItem = this.appBoardData.GetDefaultModelBoardSetting(boardItem.board_id);
            // The setting goes only to TBoardSet, not to dicBoardSetting, so the cache stays empty
            // for this board until GetBoardSetting is called.
            this.localDb.TBoardSet.CreateBoardSet(boardSettingItem);


            //创建便签板
            var tagNote = this.appTagData.CreateTag("便签");
            // The note board is built and stored by AppNoteData and gets the same default board
            // setting as a regular board.
            var noteItem = this.appNoteData.GetDefaultData(tagNote);
            this.appNoteData.CreateBoard(noteItem);
            //创建board设置
            var noteBoardSettingItem = this.appBoardData.GetDefaultModelBoardSetting(noteItem.board_id);
            this.localDb.TBoardSet.CreateBoardSet(noteBoardSettingItem);

            //插件数据
            this.appTagData.LoadLocalData(listBingObsTag);
            // Unlike LoadLocalData, plans, memos, lists, calendars, programme entries, events and
            // mBoardSort are not loaded here, so those caches stay empty after the clear.
            this.appFixBoard.LoadFixBoard();
            this.appPluginData.LoadLocalData(out this.listPlugin);
            // For a new user the default plugins are always created, after any stored ones are
            // loaded.
            this.appPluginData.CreateDefaultPlugin();
            //快捷键设置
            this.appHotKeyData.LoadLocalData();

            //产品数据
            this.productList.Clear();
            this.localDb.TProduct.GetAllProduct(out this.productList);

            //获取Vip状态
            if (CState.loginShare.mVipDays > 0)
            {
                this.appWeatherData.LoadWeatherData(weatherList);
            }

            this.holidayList.Clear();
            this.localDb.THoliday.GetAllHoliday(out this.holidayList);
        }

        /// <summary>
        /// Empties the caches that LoadLocalData fills, including ones held inside appMemoData,
        /// appListData and appHotKeyData. productList and holidayList are not cleared here, because
        /// the loaders replace them through out.
        /// </summary>
        private void ClearAppData()
        {
            this.listBingObsBoard.Clear();
            this.listBingObsNote.Clear();

            this.mBoardSort = null;
            this.listFixBoard.Clear();
            this.dicBoardSetting.Clear();
            this.listPlugin.Clear();

            this.listBingObsTag.Clear();

            this.listBingObsPlan.Clear();

            this.listBingObsMemo.Clear();
            this.appMemoData.listBingObsArchiveNew.Clear();
            this.appMemoData.dicNoteAndObs.Clear();

            this.listBingObsCalendar.Clear();

            this.dicModelListAll.Clear();
            this.appListData.listBingObsDoneNew.Clear();
            this.appListData.dicBoardAndObs.Clear();

            this.listBingObsProgramme.Clear();
            this.listBingObsEvents.Clear();

            this.weatherList.Clear();

            this.appHotKeyData.dicHotKey.Clear();
        }

        /// <summary>
        /// 防止丢失boardsetting
        /// </summary>
        private void CreateBoardSetting()
        {
            // For each cached board or note board with no entry in dicBoardSetting, a default is
            // written to TBoardSet and cached. Because both loops check the same dictionary, an id
            // present in both caches gets only one new setting.
            foreach (var board in this.listBingObsBoard)
            {
                if (!this.dicBoardSetting.ContainsKey(board.Key))
                {
                    var modelBoardSetting = this.appBoardData.GetDefaultModelBoardSetting(board.Key);
                    this.localDb.TBoardSet.CreateBoardSet(modelBoardSetting);
                    this.dicBoardSetting.Add(board.Key, modelBoardSetting);
                }
            }

            foreach (var board in this.listBingObsNote)
            {
                if (!this.dicBoardSetting.ContainsKey(board.Key))
                {
                    var modelBoardSetting = this.appBoardData.GetDefaultModelBoardSetting(board.Key);
                    this.localDb.TBoardSet.CreateBoardSet(modelBoardSetting);
                    this.dicBoardSetting.Add(board.Key, modelBoardSetting);
                }
            }
        }

        #endregion ***************** 数据层获取 ***************** 

        /// <summary>
        /// 标签变更后，从数据库取出的数据需替换标签
        /// </summary>
        /// <param name="dt"></param>
        public void ChangeTagList(DataTable dt)
        {
            if (dt == null || dt.Rows.Count < 0)
            {
                return;
            }

            // Tag names are read from TTag on every call. When tag_id rows repeat, the first name
            // is kept.
            var dtTag = LocalDbBase.HandleDBSelect("select tag_id,tag_name from TTag");
            var dicTag = new Dictionary<string, string>();

            for (int i = 0; i < dtTag.Rows.Count; i++)
            {
                string tag_id = $"{dtTag.Rows[i]["tag_id"]}";
                string tag_name = $"{dtTag.Rows[i]["tag_name"]}";
                if (!dicTag.ContainsKey(tag_id))
                {
                    dicTag.Add(tag_id, tag_name);
                }
            }

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                //tag变更
                if (CState.sysLanguage)
                {
                    // CState.sysLanguage selects the column: 标签 when true, Tag otherwise. The cell
                    // is parsed as a JSON string array of tag ids, and text that is not valid JSON
                    // makes DeserializeObject throw.
                    var tagList = JsonConvert.DeserializeObject<List<string>>($"{dt.Rows[i]["标签"]}");
                    var lst1 = new List<string>();
                    if (tagList != null && tagList.Count > 0)
                    {
                        foreach (var item in tagList)
                        {
                            if (dicTag.ContainsKey(item))
                            {
                                lst1.Add(dicTag[item]);
                            }
                        }
                    }

                    // Ids missing from TTag are dropped before the names are joined. For example,
                    // ["a","b"] with only "a" named Work in TTag becomes "Work". A null or empty
                    // array, or one with no known ids, leaves an empty string in the cell.
                    dt.Rows[i]["标签"] = string.Join(",", lst1);
                }
                else
                {
                    var tagList = JsonConvert.DeserializeObject<List<string>>($"{dt.Rows[i]["Tag"]}");
                    var lst1 = new List<string>();
                    if (tagList != null && tagList.Count > 0)
                    {
                        foreach (var item in tagList)
                        {
                            if (dicTag.ContainsKey(item))
                            {
                                lst1.Add(dicTag[item]);
                            }
                        }
                    }

                    // Writes back the same id-to-name mapping for the English column.
                    dt.Rows[i]["Tag"] = string.Join(",", lst1);
                }
            }
        }
    }
}
