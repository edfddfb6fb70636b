/*
 * Keeps the memo data in step across four places: the local database, the shared dictionary
 * CState.appData.listBingObsMemo keyed by memo_id, the per-board views in dicNoteAndObs and the
 * archive view listBingObsArchiveNew. Each mutating method writes the local database first and
 * then updates the shared dictionary. It then rebuilds both views from that dictionary and finally
 * queues the server call on a thread-pool task, which is not awaited, so the caller returns before
 * any upload finishes. The board views depend on CState.appData.listBingObsNote being loaded,
 * because boards and their tag rules are read from it. The file also exports the memo table to a
 * DataTable for spreadsheet output.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using LorroRix.Base;
using LorroRix.Common;
using LorroRix.Local;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Utils;
using System.Threading.Tasks;

namespace LorroRix.Operation
{
    /// <summary>
    /// Memo相关操作类
    /// </summary>
    public class AppMemoData
    {
        #region 引用
        /// <summary>
        /// 本地数据库操作类
        /// </summary>
        private LocalDb localDb = new LocalDb();
        #endregion

        #region 本地缓存
        /// <summary>
        /// 便签与Memo的对应数据源
        /// </summary>
        public Dictionary<string, SortableObservableCollection<ModelMemo>> dicNoteAndObs = new Dictionary<string, SortableObservableCollection<ModelMemo>>();
        /// <summary>
        /// 存档界面绑定数据源
        /// </summary>
        public SortableObservableCollection<ModelMemo> listBingObsArchiveNew = new SortableObservableCollection<ModelMemo>();
        #endregion

        #region 本地数据库操作
        /// <summary>
        /// 加载本地数据到缓存
        /// </summary>
        public void LoadLocalData(Dictionary<string, ModelMemo> listBingObsMemo)
        {
            //先清空
            listBingObsMemo.Clear();
            //获取本地数据
            Dictionary<string, ModelMemo> allMemoList;
            // The out dictionary comes back keyed by memo id; a null or empty result leaves the
            // caller's dictionary empty after the Clear above.
            localDb.TMemo.GetAllMemo(out allMemoList);
            if (allMemoList == null || allMemoList.Count == 0) return;

            //添加到绑定数据源
            var deleteState = 2;
            // Rows whose state is 2 are skipped, so deleted memos never reach the bound source.
            // When a key is already present, the first entry is kept.
            foreach (var item in allMemoList)
            {
                //删除状态的数据不添加到绑定数据源
                if (item.Value.state == deleteState) continue;
                //如果不存在才新增
                if (!listBingObsMemo.ContainsKey(item.Key))
                {
                    listBingObsMemo.Add(item.Key, item.Value);
                }
            }
        }
        #endregion

        #region 一些基本操作
        /// <summary>
        /// Adds the memo under memo_id. Dictionary.Add throws if that id is already present, and in
        /// that case neither view is rebuilt and no upload is queued.
        /// </summary>
        public void CreateMemo(ModelMemo item)
        {
            //先修改本地数据库
            localDb.TMemo.CreateMemo(item);
            //修改本地绑定数据源
            CState.appData.listBingObsMemo.Add(item.memo_id, item);
            // Both views are rebuilt from the whole dictionary rather than patched, so the new
            // memo lands in every board whose tag rule accepts it.
            RefreshNoteDataSrc();
            RefreshArchiveDataSrc();
            //上送服务器
            Task.Run(() => { CState.asyncApp.asyncMemo.CreateMemo(item); });

        }
        /// <summary>
        /// Upserts by memo_id, so this works whether or not the memo was loaded before. StickMemo,
        /// UnStickMemo, DoneMemo and RecoverMemo share this local path and differ only in the
        /// server call.
        /// </summary>
        public void ModifyMemo(ModelMemo item)
        {
            //先修改本地数据库
            localDb.TMemo.ModifyMemo(item);
            //修改本地绑定数据源
            if (CState.appData.listBingObsMemo.ContainsKey(item.memo_id))
                CState.appData.listBingObsMemo[item.memo_id] = item;
            else
                CState.appData.listBingObsMemo.Add(item.memo_id, item);
            RefreshNoteDataSrc();
            RefreshArchiveDataSrc();
            //上送服务器
            Task.Run(() => { CState.asyncApp.asyncMemo.UpdateMemo(item); });
        }
        /// <summary>
        /// The database call passes false as its second argument. The memo is then removed from the
        /// shared dictionary; Remove on a missing id does nothing.
        /// </summary>
        public void DeleteMemo(ModelMemo item)
        {
            //先修改本地数据库
            localDb.TMemo.DeleteMemo(item, false);
            //修改本地绑定数据源
            CState.appData.listBingObsMemo.Remove(item.memo_id);
            RefreshNoteDataSrc();
            RefreshArchiveDataSrc();
            //上送服务器
            Task.Run(() => { CState.asyncApp.asyncMemo.DeleteMemo(item); });
        }
        /// <summary>
        /// Pinning state is expected to be set on the item already, because this method only
        /// persists it and notifies the server.
        /// </summary>
        public void StickMemo(ModelMemo item)
        {
            //先修改本地数据库
            localDb.TMemo.ModifyMemo(item);
            //修改本地绑定数据源
            if (CState.appData.listBingObsMemo.ContainsKey(item.memo_id))
                CState.appData.listBingObsMemo[item.memo_id] = item;
            else
                CState.appData.listBingObsMemo.Add(item.memo_id, item);
            RefreshNoteDataSrc();
            RefreshArchiveDataSrc();
            //上送服务器
            Task.Run(() => { CState.asyncApp.asyncMemo.StickMemo(item); });
        }
        /// <summary>
        /// Mirrors StickMemo; the item arrives with its pin already cleared.
        /// </summary>
        public void UnStickMemo(ModelMemo item)
        {
            //先修改本地数据库
            localDb.TMemo.ModifyMemo(item);
            //修改本地绑定数据源
            if (CState.appData.listBingObsMemo.ContainsKey(item.memo_id))
                CState.appData.listBingObsMemo[item.memo_id] = item;
            else
                CState.appData.listBingObsMemo.Add(item.memo_id, item);
            RefreshNoteDataSrc();
            RefreshArchiveDataSrc();
            //上送服务器
            Task.Run(() => { CState.asyncApp.asyncMemo.UnStickMemo(item); });
        }
        /// <summary>
        /// The caller is expected to have set state to Done and done_timeEx, since
        /// RefreshArchiveDataSrc only keeps memos with both.
        /// </summary>
        public void DoneMemo(ModelMemo item)
        {
            //先修改本地数据库
            localDb.TMemo.ModifyMemo(item);
            //修改本地绑定数据源
            if (CState.appData.listBingObsMemo.ContainsKey(item.memo_id))
                CState.appData.listBingObsMemo[item.memo_id] = item;
            else
                CState.appData.listBingObsMemo.Add(item.memo_id, item);
            //归档
            listBingObsArchiveNew.Insert(0, item);
            RefreshNoteDataSrc();
            RefreshArchiveDataSrc();
            //上送服务器
            Task.Run(() => { CState.asyncApp.asyncMemo.DoneMemo(item); });
        }
        /// <summary>
        /// The recovered memo's state must be back to Normal for RefreshNoteDataSrc to show it on
        /// boards again.
        /// </summary>
        public void RecoverMemo(ModelMemo item)
        {
            //先修改本地数据库
            localDb.TMemo.ModifyMemo(item);
            //修改本地绑定数据源
            if (CState.appData.listBingObsMemo.ContainsKey(item.memo_id))
                CState.appData.listBingObsMemo[item.memo_id] = item;
            else
                CState.appData.listBingObsMemo.Add(item.memo_id, item);
            //恢复,因为会显示这条数据，就不需要从数组中删掉
            RefreshNoteDataSrc();
            RefreshArchiveDataSrc();
            //上送服务器
            Task.Run(() => { CState.asyncApp.asyncMemo.RecoverMemo(item); });
        }

        #endregion

        #region 界面数据源筛选
        /// <summary>
        /// 刷新数据源，筛选符合条件的数据
        /// </summary>
        public void RefreshNoteDataSrc()
        {
            // Any exception is logged and swallowed. Because dicNoteAndObs is cleared first, a
            // failure part way leaves only the boards built so far.
            try
            {
                // Only boards in Normal state get an entry, so a board that is absent from
                // dicNoteAndObs is either not Normal or unknown.
                List<string> listNote = CState.appData.listBingObsNote.Where(item => item.Value.state == (int)EnumState.Normal).Select(item => item.Key).ToList();
                dicNoteAndObs.Clear();
                foreach (var noteId in listNote)
                {
                    //初始化字典
                    SortableObservableCollection<ModelMemo> sobNewMemo = new SortableObservableCollection<ModelMemo>();
                    // Each board gets a fresh collection, so bound views must re-read the
                    // dictionary after a refresh instead of keeping the old collection.
                    dicNoteAndObs.Add(noteId, sobNewMemo);
                    //获取标签集合
                    List<string> tagsForBoard = CState.appData.listBingObsNote[noteId].board_filter_rule_TagList.contain_tag;
                    //获取所有备忘录
                    List<ModelMemo> memoAll = CState.appData.listBingObsMemo.Where(itemData => itemData.Value.state == (int)EnumState.Normal).OrderByDescending(itemData => itemData.Value.create_timeEx).Select(itemData => itemData.Value).ToList();

                    //获取符合条件的集合
                    for (int i = 0; i < memoAll.Count; i++)
                    {
                        //判断是否符合条件
                        if (CalcNoteViewList(tagsForBoard, memoAll[i]))
                            sobNewMemo.Add(memoAll[i]);
                    }
                }
            }
            catch (Exception e)
            {
                WriteLog.Write("Refresh Note Data", e);
            }
        }

        /// <summary>
        /// Decides whether a memo belongs on a board. Any board that contains CState.allTag accepts
        /// every memo. A memo with a null or empty tag_list matches only boards that contain
        /// CState.noTag. Otherwise one shared tag is enough. Example: board tags [A, B] and memo
        /// tags [C, B] gives true at B; memo tags [C] gives false.
        /// </summary>
        public bool CalcNoteViewList(List<string> tagsForBoard, ModelMemo m)
        {
            bool isHave = false;
            if (tagsForBoard.Contains(CState.allTag))
            {
                isHave = true;
            }
            else if (m.tag_list == null)
            {
                if (tagsForBoard.Contains(CState.noTag))
                {
                    isHave = true;
                }
            }
            else if (m.tag_list.Count == 0 && tagsForBoard.Contains(CState.noTag))
            {
                isHave = true;
            }
            else
            {
                // An empty tag_list on a board without noTag also reaches this loop, which runs
                // zero times and leaves the result false.
                foreach (var tag in m.tag_list)
                {
                    if (tagsForBoard.Contains(tag))
                    {
                        isHave = true;
                        break;
                    }
                }
            }
            return isHave;
        }

        /// <summary>
        /// 刷新数据源，筛选符合条件的数据
        /// </summary>
        public void RefreshArchiveDataSrc()
        {
            // On an exception the old listBingObsArchiveNew stays assigned and the error is only
            // logged.
            try
            {
                // Only Done memos that have a done time are kept. They are sorted by done day,
                // newest first, and then by the full time within a day.
                var listArchive = new SortableObservableCollection<ModelMemo>(CState.appData.listBingObsMemo.Values.Where(item => item.state == (int)EnumState.Done && item.done_timeEx.HasValue)
                                                                                                                .OrderByDescending(item => item.done_timeEx.Value.Date)
                                                                                                                .ThenByDescending(item => item.done_timeEx));

                //计算时间展示逻辑
                DateTime sensitiveDate = CMethod.GetDateTimeNow();
                // isTimeVisible marks the first memo of each day so the view shows one date header
                // per group. Days are taken from done_timeEx, the same time the sort uses.
                for (int i = 0; i < listArchive.Count; i++)
                {
                    // Example: done times converted to day D at 10:00 and at 09:00, then a time on
                    // day D-1, give isTimeVisible true, false, true. The starting value of
                    // sensitiveDate from GetDateTimeNow is always replaced here at i = 0.
                    if (i == 0)
                    {
                        //第一个，显示日期
                        sensitiveDate = TimeZoneUtils.ConversionTimeZone(listArchive[i].done_timeEx.Value).Date;
                        listArchive[i].isTimeVisible = true;
                    }
                    else
                    {
                        //判断是否是同一天
                        if ((TimeZoneUtils.ConversionTimeZone(listArchive[i].done_timeEx.Value).Date - sensitiveDate).Days == 0)
                        {
                            listArchive[i].isTimeVisible = false;
                        }
                        else
                        {
                            listArchive[i].isTimeVisible = true;
                            sensitiveDate = TimeZoneUtils.ConversionTimeZone(listArchive[i].done_timeEx.Value).Date;
                        }
                    }
                }
                //赋值
                listBingObsArchiveNew = listArchive;
            }
            catch (Exception e)
            {
                WriteLog.Write("Refresh Archive Data", e);
            }
        }
        #endregion

        #region excel操作
        /// <summary>
        /// 获取memo数据转为DataTable
        /// </summary>
        /// <returns></returns>
        public DataTable ExportMemoDataTable()
        {
            // The query keeps states 0 to 3 and rows whose uid is 0 or the logged-in user. IIf
            // maps state 2 to deleted, state 1 to unarchived and any other state to archived.
            // Column aliases follow CState.sysLanguage, and the later steps address columns by
            // those aliases, so they must match.
            StringBuilder strSql = new StringBuilder();
            if (CState.sysLanguage)
                strSql.Append(string.Format("select memo_name as 标题, content as 内容, tag_list, create_time as 创建时间,modify_time as 编辑时间,done_time as 归档时间," +
                    "IIf(state=2, '已删除', IIf(state=1, '未归档', '归档')) as 状态 from [TMemo] where state in (0,1,2,3) and uid in (0,{0})", CState.loginShare.myUid));
            else
                strSql.Append(string.Format("select memo_name as Title, content as Content1, tag_list, create_time as CreateTime,modify_time as ModifyTime,done_time as ArchiveTime," +
                    " IIf(state=2, 'Deleted', IIf(state=1, 'Unarchived', 'Archived')) as State1 from [TMemo] where state in (0,1,2,3) and uid in (0,{0})", CState.loginShare.myUid));
            //加入备忘录数据
            DataTable dt = LocalDbBase.HandleDBSelect(strSql.ToString());
            // If HandleDBSelect returns null, the null is passed straight back to the caller.
            if (dt != null && dt.Rows.Count >= 0)
            {
                // Builds a tag_id to tag_name lookup; when an id repeats, the first name is kept.
                DataTable dtTag = LocalDbBase.HandleDBSelect("select tag_id,tag_name from TTag");
                Dictionary<string, string> tagList = new Dictionary<string, string>();
                for (int k = 0; k < dtTag.Rows.Count; k++)
                {
                    var tagId = string.Format("{0}", dtTag.Rows[k]["tag_id"]);
                    var tagName = string.Format("{0}", dtTag.Rows[k]["tag_name"]);
                    if (!tagList.ContainsKey(tagId)) tagList.Add(tagId, tagName);
                }
                //每一行
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    //时间转为本地时间
                    if (CState.sysLanguage)
                    {
                        // Each time is converted from its stored string form to the local time
                        // zone in place, and the result is written back into the same column.
                        dt.Rows[i]["创建时间"] = TimeZoneUtils.ConversionTimeZoneByStr(dt.Rows[i]["创建时间"].ToString());
                        dt.Rows[i]["编辑时间"] = TimeZoneUtils.ConversionTimeZoneByStr(dt.Rows[i]["编辑时间"].ToString());
                        dt.Rows[i]["归档时间"] = TimeZoneUtils.ConversionTimeZoneByStr(dt.Rows[i]["归档时间"].ToString());
                    }
                    else
                    {
                        dt.Rows[i]["CreateTime"] = TimeZoneUtils.ConversionTimeZoneByStr(dt.Rows[i]["CreateTime"].ToString());
                        dt.Rows[i]["ModifyTime"] = TimeZoneUtils.ConversionTimeZoneByStr(dt.Rows[i]["ModifyTime"].ToString());
                        dt.Rows[i]["ArchiveTime"] = TimeZoneUtils.ConversionTimeZoneByStr(dt.Rows[i]["ArchiveTime"].ToString());
                    }
                    //处理过程：反序列化再拼接再赋值
                    List<string> list = JsonConvert.DeserializeObject<List<string>>(String.Format("{0}", dt.Rows[i]["tag_list"]));
                    List<string> tagNameList = new List<string>();
                    if (list != null && list.Count > 0)
                    {
                        foreach (var tagId in list)
                        {
                            if (tagList.ContainsKey(tagId))
                            {
                                tagNameList.Add(tagList[tagId]);
                            }
                        }
                    }
                    dt.Rows[i]["tag_list"] = string.Join(",", tagNameList);
                }

                // Column names are changed only after the row loop, because that loop reads the
                // cells through their query aliases.
                if (CState.sysLanguage)
                {
                    dt.Columns["tag_list"].ColumnName = "标签";
                }
                else
                {
                    dt.Columns["tag_list"].ColumnName = "Tag";
                    // The English query aliases Content1 and State1 are renamed here to Content
                    // and State.
                    dt.Columns["Content1"].ColumnName = "Content";
                    dt.Columns["State1"].ColumnName = "State";
                }

            }
            return dt;
        }
        #endregion

    }
}
