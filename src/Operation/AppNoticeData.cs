/*
 * Tracks which notices have been read by keeping their ids in the local database, and reports
 * whether a list of notices from the server holds any id not yet stored.
 */
using System.Collections.Generic;
using LorroRix.Local;
using LorroRix.Model;

namespace LorroRix.Operation
{
    /// <summary>
    /// Notice相关操作类
    /// </summary>
    public class AppNoticeData
    {
        #region 引用
        /// <summary>
        /// 本地数据库操作类
        /// </summary>
        private LocalDb localDb = new LocalDb();
        #endregion

        /// <summary>
        /// 检测到未读通知
        /// </summary>
        public bool IsExistUnReadNotice(List<ModelNotice> notices)
        {
            //先获取本地通知id列表
            var localNoticeList = localDb.TNotice.GetAllNoticeId();
            //判断服务器通知是否已读
            bool isUnRead = false;
            // Returns true at the first id that is not stored locally; an empty list gives false.
            foreach (var item in notices)
            {
                if (!localNoticeList.Contains(item.id))
                {
                    isUnRead = true;
                    break;
                }
            }
            return isUnRead;
        }

        /// <summary>
        /// 将通知记录到本地库
        /// </summary>
        public void UpdateNotice(long noticeId)
        {
            // Stores the id only when it is absent, so each notice id is recorded once.
            if (!localDb.TNotice.GetAllNoticeId().Contains(noticeId))
            {
                localDb.TNotice.AddNoticeId(noticeId);
            }
        }
    }
}
