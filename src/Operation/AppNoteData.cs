/*
 * Loads, creates, changes and deletes boards. Each change goes to the local database first, then
 * to the shared dictionary CState.appData.listBingObsNote keyed by board_id, and is then sent to
 * the server on a task that is not awaited. These methods do not rebuild the memo views kept in
 * AppMemoData.
 */
using System.Collections.Generic;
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
    /// Note相关操作类
    /// </summary>
    public class AppNoteData
    {
        #region 引用
        /// <summary>
        /// 本地数据库操作类
        /// </summary>
        private LocalDb localDb = new LocalDb();

        #endregion
        /// <summary>
        /// Clears the given dictionary and refills it with every stored board except those in state
        /// 2; when an id repeats, the first entry wins.
        /// </summary>
        public void LoadLocalData(Dictionary<string, ModelNote> listBingObsNote)
        {
            //先清空
            listBingObsNote.Clear();
            //获取本地数据
            Dictionary<string, ModelNote> allNoteList;
            localDb.TNote.GetAllNote(out allNoteList);
            if (allNoteList == null) return;

            var deleteState = 2;
            foreach (var item in allNoteList)
            {
                //删除状态的数据不添加到绑定数据源
                if (item.Value.state == deleteState) continue;
                //如果不存在才新增
                if (!listBingObsNote.ContainsKey(item.Key))
                {
                    listBingObsNote.Add(item.Key, item.Value);
                }
            }
        }
        /// <summary>
        /// 获取默认便签数据
        /// </summary>
        public ModelNote GetDefaultData(ModelTag tagItem)
        {
            // The id is a timestamp-based GUID with the board-list prefix. It serves as board_id
            // and later as the dictionary key.
            string noteId = CMethod.GetTimestampNewGuid(CString.Notelist_Prefix);
            ModelNote defaultData = new ModelNote()
            {                
                create_timeEx = CMethod.GetDateTimeNow(),
                modify_timeEx = CMethod.GetDateTimeNow(),
                board_id = noteId,
                board_name = "便签",
                state = (int)EnumState.Normal,
                board_filter_rule_TagList = new Cboard_filter_rule(new List<string> { tagItem.tag_id }, CState.contain_listDefault)
            };
            return defaultData;
        }
        /// <summary>
        /// Add throws if board_id is already present, and in that case the server call is never
        /// queued.
        /// </summary>
        public void CreateBoard(ModelNote item)
        {
            //先修改本地数据库
            localDb.TNote.CreateNote(item);
            //修改本地绑定数据源
            CState.appData.listBingObsNote.Add(item.board_id, item);
            //上送服务器
            Task.Run(() => { CState.asyncApp.asyncNote.CreateBoard(item); });

        }
        /// <summary>
        /// Upserts by board_id, so a board that is missing from memory is still added.
        /// </summary>
        public void ModifyBoard(ModelNote item)
        {
            //先修改本地数据库
            localDb.TNote.ModifyNote(item);
            //修改本地绑定数据源
            if (CState.appData.listBingObsNote.ContainsKey(item.board_id))
                CState.appData.listBingObsNote[item.board_id] = item;
            else
                CState.appData.listBingObsNote.Add(item.board_id, item);
            //上送服务器
            Task.Run(() => { CState.asyncApp.asyncNote.UpdateBoard(item); });
        }
        public void DeleteBoard(ModelNote item)
        {
            //先修改本地数据库
            localDb.TNote.DeleteNote(item, false);
            //修改本地绑定数据源
            CState.appData.listBingObsNote.Remove(item.board_id);
            //上送服务器
            Task.Run(() => { CState.asyncApp.asyncNote.DeleteBoard(item); });
        }
    }
}
