/*
 * Keeps regular and fixed boards in step between the local TBoard table, the caches held by
 * CState.appData and a background sync service. Create, modify and delete for regular boards write
 * the local row first, then update listBingObsBoard on the calling thread, and then queue the
 * server call with Task.Run without awaiting it. The fixed-board methods only touch the local
 * store and listFixBoard, and queue no sync. LoadLocalData fills a caller's dictionary from the
 * table. The GetDefault methods only build new objects, so the caller must still persist them.
 * GetBoardSetting reads the shared dicBoardSetting cache and creates and stores a default when the
 * id is missing.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using LorroRix.Common;
using LorroRix.Local;
using LorroRix.Model;

namespace LorroRix.Operation
{
    /// <summary>
    /// Board数据
    /// </summary>
    public class AppBoardData
    {
        /// <summary>
        /// Each instance of this class has its own LocalDb, and every table call in it goes through
        /// this field.
        /// </summary>
        LocalDb localDb = new LocalDb();

        #region ********************** Board列表 ********************** 

        /// <summary>
        /// 查询所有Board
        /// </summary>
        /// <returns></returns>
        public void LoadLocalData(Dictionary<string, ModelBoard> listBingObsBoard)
        {
            // The target is cleared before the read, so a missing or empty table leaves the caller
            // with an empty dictionary rather than stale boards.
            listBingObsBoard.Clear();
            localDb.TBoard.GetAllBoard(out Dictionary<string, ModelBoard> dicBoards);
            if (dicBoards == null || dicBoards.Count == 0)
            {
                return;
            }
            int iState = 2;//防止存在删除但是还没同步状态

            foreach (var item in dicBoards)
            {
                // Boards whose state is 2 are left out. A key already in the target is skipped
                // rather than making Add throw, so the first entry for an id wins.
                if (item.Value.state != iState && !listBingObsBoard.ContainsKey(item.Key))
                {
                    listBingObsBoard.Add(item.Key, item.Value);
                }
            }
        }

        /// <summary>
        /// 获取默认Board 
        /// </summary>
        /// <returns></returns>
        public ModelBoard GetDefaultData(ModelTag tagItem)
        {
            string sBoardId = CMethod.GetTimestampNewGuid(CString.Todolist_Prefix);
            // The filter rule holds only tagItem.tag_id, so tagItem must not be null. New boards
            // start with state 1 and type 0.
            ModelBoard board = new ModelBoard
            {
                create_timeEx = CMethod.GetDateTimeNow(),
                modify_timeEx = CMethod.GetDateTimeNow(),
                board_id = sBoardId,
                board_name = "ToDo",
                state = 1,
                type = 0,
                board_filter_rule_TagList = new Cboard_filter_rule(new List<string>() { tagItem.tag_id }, CState.contain_listDefault),
            };
            return board;
        }
        /// <summary>
        /// Same as GetDefaultData, except the filter rule lists CState.allTag instead of one tag
        /// id, so no tag has to exist first.
        /// </summary>
        public ModelBoard GetDefaultBoardData()
        {
            string sBoardId = CMethod.GetTimestampNewGuid(CString.Todolist_Prefix);
            ModelBoard board = new ModelBoard
            {
                create_timeEx = CMethod.GetDateTimeNow(),
                modify_timeEx = CMethod.GetDateTimeNow(),
                board_id = sBoardId,
                board_name = "ToDo",
                state = 1,
                type = 0,
                board_filter_rule_TagList = new Cboard_filter_rule(new List<string>() { CState.allTag }, CState.contain_listDefault)
            };
            return board;
        }

        /// <summary>
        /// 获取Board窗体设置的默认值
        /// </summary>
        /// <param name="boardId"></param>
        /// <returns></returns>
        public ModelBoardSetting GetDefaultModelBoardSetting(string boardId)
        {
            // Builds defaults for boardId without storing them. GetBoardSetting,
            // AppData.CreateBoardSetting and the new-user setup write the result to TBoardSet
            // themselves.
            return new ModelBoardSetting
            {
                board_id = boardId,
                WeekStart = 0,
                DisplayHoliday = true,
                DisplayLunar = true,
                RealSorption = false,
                TodoSorption = true,
                DoneSorption = false,

                DisplayWeather = 0,
                WeatherAddress = string.Empty,
                WeatherLocation = string.Empty,

                HiddenMemoTime = 1,
                HiddenMemoTag = 0,
                HiddenEvents = 0,
                HiddenCountdowns = 0,
                TimeLineStart = 8,
                TimeLineEnd = 20
            };
        }

        /// <summary>
        /// 获取board窗体设置
        /// </summary>
        /// <param name="boardId"></param>
        /// <returns></returns>
        public ModelBoardSetting GetBoardSetting(string boardId)
        {
            // On a cache hit the stored entry is returned without any database access.
            if (CState.appData.dicBoardSetting.ContainsKey(boardId))
            {
                return CState.appData.dicBoardSetting[boardId];
            }

            // On a miss a default is built, written to TBoardSet and cached, so a second call for
            // the same id finds it and inserts nothing more.
            var modelBoardSetting = CState.appData.appBoardData.GetDefaultModelBoardSetting(boardId);
            this.localDb.TBoardSet.CreateBoardSet(modelBoardSetting);
            CState.appData.dicBoardSetting[boardId] = modelBoardSetting;
            return modelBoardSetting;
        }
        #endregion ********************** Board列表 **********************

        #region ***************** Board ***************** 

        public void CreateBoard(ModelBoard item)
        {
            // The local row is written before the cache and the sync. Dictionary.Add throws if
            // board_id is already cached, so the item must carry a new id.
            this.localDb.TBoard.CreateBoard(item);
            CState.appData.listBingObsBoard.Add(item.board_id, item);

            // The sync runs on the thread pool and is not awaited. This method returns before it
            // finishes, and an exception inside it does not reach the caller.
            Task.Run(() =>
            {
                CState.asyncApp.asyncBoard.CreateBoard(item);
            });
        }

        public void CreateFixBoard(ModelBoard item)
        {
            // Writes only the local row: the board is neither cached nor synced here.
            this.localDb.TBoard.CreateBoard(item);
        }

        public void ModifyFixBoard(ModelBoard item)
        {
            this.localDb.TBoard.ModifyFixBoard(item);
            // listFixBoard is keyed by board_name, not board_id. A fixed board whose name is
            // already cached replaces that entry; otherwise it is added.
            if (CState.appData.listFixBoard.ContainsKey(item.board_name))
            {
                CState.appData.listFixBoard[item.board_name] = item;
            }
            else
            {
                CState.appData.listFixBoard.Add(item.board_name, item);
            }
        }

        public void ModifyBoard(ModelBoard item)
        {
            localDb.TBoard.ModifyBoard(item);

            // Upsert by board_id, so a board missing from the cache is added rather than ignored.
            if (CState.appData.listBingObsBoard.ContainsKey(item.board_id))
            {
                CState.appData.listBingObsBoard[item.board_id] = item;
            }
            else
            {
                CState.appData.listBingObsBoard.Add(item.board_id, item);
            }

            Task.Run(() =>
            {
                CState.asyncApp.asyncBoard.UpdateBoard(item);
            });
        }

        /// <summary>
        /// 删除board
        /// </summary>
        /// <param name="item"></param>
        public void DeleteBoard(ModelBoard item)
        {
            localDb.TBoard.DeleteBoard(item, false);
            // Remove on an id that is not cached returns false without throwing. The row is still
            // deleted and the sync is still queued.
            CState.appData.listBingObsBoard.Remove(item.board_id);

            Task.Run(() =>
            {
                CState.asyncApp.asyncBoard.DeleteBoard(item);
            });
        }
        #endregion ***************** Board ***************** 
    }


}
