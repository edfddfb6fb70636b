/*
 * Holds the in-memory views of list items and keeps them in step with the local database and a
 * background sync. Each write persists locally, updates CState.appData.dicModelListAll, rebuilds
 * the per-board collections in dicBoardAndObs and the done collection listBingObsDoneNew from that
 * dictionary, then starts the matching CState.asyncApp.asyncList call on a task that is not
 * awaited. ExportListDataTable reads the database directly and yields a localized table with
 * converted times and tag names.
 */
using LorroRix.Base;
using LorroRix.Common;
using LorroRix.Local;
using LorroRix.Model;
using LorroRix.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using LorroRix.Module;

namespace LorroRix.Operation {
	public class AppListData {
		private LocalDb localDb = new LocalDb();
		public SortableObservableCollection<ModelList> listBingObsDoneNew = new SortableObservableCollection<ModelList>();	//绑定的ObservableCollection(昨日，本周，30天内，全部 数据源) 分组时用到的数据源
		public Dictionary<string, SortableObservableCollection<ModelList>> dicBoardAndObs = new Dictionary<string, SortableObservableCollection<ModelList>>();       //每个看板作为一个key，value是一个集合

		/// <summary>
		/// Fills the caller's dictionary rather than returning one: it is cleared first, left empty
		/// when the database has no rows, and gets each item whose state is not Deleted, skipping
		/// keys already present.
		/// </summary>
		public void LoadLocalData(Dictionary<string,ModelList> dicModelListAll) {
			dicModelListAll.Clear();
			localDb.TList.GetAllList(out var listAll);
			if(listAll == null || listAll.Count == 0){
				return;
			}
			int deleteState = (int)Cenums.TodoListState.Deleted;
			foreach (var item in listAll){
				if(item.Value.state != deleteState && !dicModelListAll.ContainsKey(item.Key)){
					dicModelListAll.Add(item.Key, item.Value);
				}
			}
		}

		/// <summary>
		/// Builds an all-day item spanning the target date: a targetDate of D gives begin time "D
		/// 00:00" and end time "D 23:59"; targetDate is used as given, with no format check.
		/// </summary>
		public void CreateCountdownList(string content, string targetDate) {
			var now = CMethod.GetDateTimeNow();
			var model = new ModelList {
				list_id = CMethod.GetTimestampNewGuid(CString.Todo_Prefix),
				list_all_day = ((int)Cenums.TodoListAllDay.Active).ToString(),
				content = content,
				target_date = targetDate,
				list_begin_time = targetDate + " 00:00",
				list_end_time = targetDate + " 23:59",
				create_timeEx = now,
				modify_timeEx = now,
				state = (int)Cenums.TodoListState.UnCollected
			};
			CreateList(model);
		}

		/// <summary>
		/// Order matters: the local write and cache insert come before the refreshes, which read
		/// dicModelListAll, and the remote call starts last on a task that is not awaited, so its
		/// exceptions do not reach the caller.
		/// </summary>
		public void CreateList(ModelList item) {
			localDb.TList.CreateList(item, false);
			CState.appData.dicModelListAll.Add(item.list_id, item);
			RefreshBoardDataSrc();
			RefreshDoneDataSrc();
			Task.Run(() => {
				CState.asyncApp.asyncList.CreateList(item);
			});
		}
		public void ModifyList(ModelList item) {
			localDb.TList.ModifyList(item);
			// Replaces the cached item or adds it when absent; StickList, UnStickList, DoneList
			// and RecoverList repeat this pattern and differ only in the sync call.
			if (CState.appData.dicModelListAll.ContainsKey(item.list_id)) {
				CState.appData.dicModelListAll[item.list_id] = item;
			} else {
				CState.appData.dicModelListAll.Add(item.list_id, item);
			}
			RefreshBoardDataSrc();
			RefreshDoneDataSrc();
			Task.Run(() => {
				CState.asyncApp.asyncList.UpdateList(item);
			});
		}

		public void DeleteList(ModelList item) {
			localDb.TList.DeleteList(item, false);
			CState.appData.dicModelListAll.Remove(item.list_id);
			RefreshBoardDataSrc();
			RefreshDoneDataSrc();
			Task.Run(() => {
				CState.asyncApp.asyncList.DeleteList(item);
			});
		}

		public void StickList(ModelList item) {
			localDb.TList.ModifyList(item);
			if (CState.appData.dicModelListAll.ContainsKey(item.list_id)) {
				CState.appData.dicModelListAll[item.list_id] = item;
			} else {
				CState.appData.dicModelListAll.Add(item.list_id, item);
			}
			RefreshBoardDataSrc();
			RefreshDoneDataSrc();
			Task.Run(() => {
				CState.asyncApp.asyncList.StickList(item);
			});
		}
		public void UnStickList(ModelList item) {
			localDb.TList.ModifyList(item);
			if (CState.appData.dicModelListAll.ContainsKey(item.list_id)) {
				CState.appData.dicModelListAll[item.list_id] = item;
			} else {
				CState.appData.dicModelListAll.Add(item.list_id, item);
			}
			RefreshBoardDataSrc();
			RefreshDoneDataSrc();
			Task.Run(() => {
				CState.asyncApp.asyncList.UnStickList(item);
			});
		}

		public void DoneList(ModelList item) {
			localDb.TList.ModifyList(item);
			if (CState.appData.dicModelListAll.ContainsKey(item.list_id)) {
				CState.appData.dicModelListAll[item.list_id] = item;
			} else {
				CState.appData.dicModelListAll.Add(item.list_id, item);
			}
			RefreshBoardDataSrc();
			RefreshDoneDataSrc();
			Task.Run(() => {
				CState.asyncApp.asyncList.DoneList(item);
			});
		}

		public void RecoverList(ModelList item) {
			localDb.TList.ModifyList(item);
			if (CState.appData.dicModelListAll.ContainsKey(item.list_id)) {
				CState.appData.dicModelListAll[item.list_id] = item;
			} else {
				CState.appData.dicModelListAll.Add(item.list_id, item);
			}
			RefreshBoardDataSrc();
			RefreshDoneDataSrc();
			Task.Run(() => {
				CState.asyncApp.asyncList.RecoverList(item);
			});
		}
		/// <summary>
		/// Changes only list_color on the cached object and neither refreshes the views nor starts
		/// a sync; an uncached item is added whole.
		/// </summary>
		public void ModifyListColor(ModelList item) {
			localDb.TList.ModifyListColor(item);
			if (CState.appData.dicModelListAll.ContainsKey(item.list_id)) {
				CState.appData.dicModelListAll[item.list_id].list_color = item.list_color;
			} else {
				CState.appData.dicModelListAll.Add(item.list_id, item);
			}
		}

		/// <summary>
		/// 看板再次处理  绑定ObservableCollection Done数据
		/// </summary>
		public void RefreshDoneDataSrc() {
			// Errors are logged and swallowed, leaving listBingObsDoneNew as it was.
			try {
				// Takes Collected items that have a done time, newest day first and earliest time
				// first within a day.
				var list = new SortableObservableCollection<ModelList>(CState.appData.dicModelListAll.Values.Where(item => item.state == (int)Cenums.TodoListState.Collected && item.done_timeEx.HasValue).OrderByDescending(item => item.done_timeEx.Value.Date).ThenBy(item => item.done_timeEx));
				var tempDate = CMethod.GetDateTimeNow();
				// isTimeVisible marks the first item of each run of equal converted dates, so a
				// date header shows once per day; e.g. items done at 09:00 and 15:00 on one day
				// and 10:00 the day before get true, false, true.
				for (int i = 0; i < list.Count; i++) {
					if (i == 0) {
						// Date headers are grouped by done_timeEx, the same time the list is
						// ordered by.
						tempDate = list[i].done_timeEx.Value.ConversionTimeZone().Date;
						list[i].isTimeVisible = true;
					} else {
						if ((list[i].done_timeEx.Value.ConversionTimeZone().Date - tempDate).Days == 0) {
							list[i].isTimeVisible = false;
						} else {
							list[i].isTimeVisible = true;
							tempDate = list[i].done_timeEx.Value.ConversionTimeZone().Date;
						}
					}
				}
				// The field gets a new collection rather than updated contents, so holders of the
				// old reference keep the old items.
				listBingObsDoneNew = list;
			} catch (Exception ex) {
				WriteLog.Write("Refresh Done Data", ex);
			}
		}
		/// <summary>
		/// 刷新看板
		/// </summary>
		public void RefreshBoardDataSrc() {
			try {
				// Only Collected boards get a collection; dicBoardAndObs is cleared after this
				// list is built, so an exception later leaves it partly rebuilt.
				var listBoardName = CState.appData.listBingObsBoard.Where(item => item.Value.state == (int)Cenums.BoardState.Collected).Select(item => item.Key).ToList();
				dicBoardAndObs.Clear();
				foreach (var boardName in listBoardName) {
					var obs = new SortableObservableCollection<ModelList>();
					dicBoardAndObs.Add(boardName, obs); //先添加绑定对象
					//计算需要筛选的标签
					var tagsForBoard = CState.appData.listBingObsBoard[boardName].board_filter_rule_TagList.contain_tag;//看板中需要显示的数据的筛选规则
																													  //计算待办筛选的规则                                                                                                    
					var lists = CState.appData.dicModelListAll.Where(itemData => itemData.Value.state == (int)Cenums.TodoListState.UnCollected).Select(itemData => itemData.Value).ToList();
					// Each board receives the UnCollected items that pass CalcBoardViewList for
					// its tag rule, so one item can appear in several boards.
					for (int i = 0; i < lists.Count; i++) {
						if (CalcBoardViewList(tagsForBoard, lists[i])) {
							obs.Add(lists[i]);
						}
					}
				}
			} catch (Exception ex) {
				WriteLog.Write("Refresh Todo Data", ex);
			}
		}
		/// <summary>
		/// True when the rule holds CState.allTag, when the item has no tags (null or empty) and
		/// the rule holds CState.noTag, or when any item tag is in the rule; e.g. rule [noTag, A]
		/// accepts [B, A] via A and [] via noTag, but rejects [B].
		/// </summary>
		public bool CalcBoardViewList(List<String> tagsForBoard, ModelList m) {
			bool isAdd = false;
			if (tagsForBoard.Contains(CState.allTag)) {
				isAdd = true;
			} else {
				//如果没带标签
				if (m.tag_list == null && tagsForBoard.Contains(CState.noTag)) {
					isAdd = true;
				} else if (m.tag_list != null && m.tag_list.Count == 0 && tagsForBoard.Contains(CState.noTag)) {
					isAdd = true;
				}
				// The ?? lets a null tag_list pass with no iterations.
				foreach (var tag in m.tag_list ?? new List<String>()) {
					if (tagsForBoard.Contains(tag)) {
						isAdd = true;
						break;
					}
				}
			}
			return isAdd;
		}
		
		/// <summary>
		/// CState.sysLanguage picks Chinese or English column aliases; both queries take rows with
		/// state 0, 1 or 2 whose uid is 0 or the logged-in uid, and use IIf to turn list_all_day
		/// and state into readable words.
		/// </summary>
		public DataTable ExportListDataTable() {
			StringBuilder sbSql = new StringBuilder();
			if (CState.sysLanguage) {
				sbSql.Append(string.Format("select create_time as 创建时间,modify_time as 编辑时间,done_time as 完成时间,content as 内容, [describe] as 描述, [position] as 地点, list_begin_time as 开始时间, list_end_time as 结束时间, IIf(list_all_day='0', '否', '是') as 全天, remind_date as 提醒日期, remind_time as 提醒时间, IIf(state=2, '已删除', IIf(state=0, '未完成', '已完成')) as 状态,tag_list from [TList] where state in (0,1,2) and uid in (0,{0})", CState.loginShare.myUid));
			} else {
				sbSql.Append(string.Format("select create_time as CreateTime,modify_time as ModifyTime,done_time as DoneTime,content as Content1, [describe] as Describe1, [position] as Location, list_begin_time as StartTime, list_end_time as EndTime, IIf(list_all_day='0', 'No', 'Yes') as AllDay, remind_date as RemindDate, remind_time as RemindTime, IIf(state=2, 'Deleted', IIf(state=0, 'ToDo', 'Done')) as State1,tag_list from [TList] where state in (0,1,2) and uid in (0,{0})", CState.loginShare.myUid));
			}
			var dt = LocalDbBase.HandleDBSelect(sbSql.ToString());
			// Count >= 0 always holds, so this branch runs whenever dt is not null, even with zero
			// rows.
			if (dt != null && dt.Rows.Count >= 0) {
				// Maps tag_id to tag_name, keeping the first name when an id repeats.
				var dtTag = LocalDbBase.HandleDBSelect(string.Format("select tag_id,tag_name from TTag"));
				var dicTagAll = new Dictionary<string, string>();
				for (int i = 0; i < dtTag.Rows.Count; i++) {
					var tagId = string.Format("{0}", dtTag.Rows[i]["tag_id"]);
					var tag = string.Format("{0}", dtTag.Rows[i]["tag_name"]);
					if (!dicTagAll.ContainsKey(tagId)){
						dicTagAll.Add(tagId, tag);
					}
				}
				for (int i = 0; i < dt.Rows.Count; i++) {
					if (CState.sysLanguage) {
						// Times are rewritten through ConversionTimeZoneByStr using the aliases of
						// the active language, so these names must match the query above.
						dt.Rows[i]["创建时间"] = dt.Rows[i]["创建时间"].ToString().ConversionTimeZoneByStr();
						dt.Rows[i]["编辑时间"] = dt.Rows[i]["编辑时间"].ToString().ConversionTimeZoneByStr();
						dt.Rows[i]["完成时间"] = dt.Rows[i]["完成时间"].ToString().ConversionTimeZoneByStr();
					} else {
						dt.Rows[i]["CreateTime"] = dt.Rows[i]["CreateTime"].ToString().ConversionTimeZoneByStr();
						dt.Rows[i]["ModifyTime"] = dt.Rows[i]["ModifyTime"].ToString().ConversionTimeZoneByStr();
						dt.Rows[i]["DoneTime"] = dt.Rows[i]["DoneTime"].ToString().ConversionTimeZoneByStr();
					}
					// tag_list holds a JSON array of tag ids; e.g. [t1, t9] with only t1 in TTag
					// as Work becomes Work, and unknown ids or a null result give an empty string.
					var tagIds = JsonConvert.DeserializeObject<List<String>>(string.Format("{0}", dt.Rows[i]["tag_list"]));
					var tags = new List<String>();
					if (tagIds != null && tagIds.Count > 0){
						foreach (var tag in tagIds){
							if (dicTagAll.ContainsKey(tag)) {
								tags.Add(dicTagAll[tag]);
							}
						}
					}
					dt.Rows[i]["tag_list"] = string.Join(",", tags);
				}
				// Renaming happens after the row loop, which reads tag_list by its query name; the
				// English aliases Content1, Describe1 and State1 get their final names here.
				if (CState.sysLanguage) {
					dt.Columns["tag_list"].ColumnName = "标签";
				} else {
					dt.Columns["tag_list"].ColumnName = "Tag";
					dt.Columns["Content1"].ColumnName = "Content";
					dt.Columns["Describe1"].ColumnName = "Describe";
					dt.Columns["State1"].ColumnName = "State";
				}
			}
			return dt;//返回结果集	
		}
	}
}
