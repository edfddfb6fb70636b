/*
 * Loads tags from the local database into a caller-supplied dictionary, skipping hidden ones.
 * Creates, modifies and deletes tags by writing the local database, then
 * CState.appData.listBingObsTag, and then starting the matching server call on a background task.
 * Name lookups scan the dictionary with exact, case-sensitive matching, and CreateTag returns the
 * existing tag when the name is already taken.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorroRix.Common;
using LorroRix.Model;

namespace LorroRix.Operation
{
    /// <summary>
    /// 标签数据操作
    /// </summary>
    public class AppTagData
    {
        #region 变量
        /// <summary>
        /// 本地数据库操作
        /// </summary>
        Local.LocalDb localDb = new Local.LocalDb();
        #endregion

        #region 加载本地数据
        /// <summary>
        /// 加载本地数据
        /// </summary>
        public void LoadLocalData(Dictionary<string, ModelTag> listBingObsTag)
        {
            // Clears the dictionary first, so a reload replaces its contents. If the database has
            // no tags, the dictionary is left empty.
            listBingObsTag.Clear();

            localDb.TTag.GetAllTag(out var dic);
            if (dic == null || dic.Count == 0)
            {
                return;
            }

            foreach (var item in dic)
            {
                // Tags in the Hide state are skipped. The ContainsKey check keeps a duplicate key
                // from throwing.
                if (item.Value.state != (int)DataState.Hide && listBingObsTag.ContainsKey(item.Key) == false)
                {
                    listBingObsTag.Add(item.Key, item.Value);
                }
            }
        }
        #endregion

        #region 数据操作
        /// <summary>
        /// 创建Tag
        /// </summary>
        /// <param name="tagName"></param>
        public ModelTag CreateTag(string tagName)
        {
            // A tag with the same name is returned as is, with no database write and no server
            // call.
            if (IsExistTag(tagName))
            {
                return GetExistTag(tagName);
            }

            var tagItem = new ModelTag();
            tagItem.tag_id = CMethod.GetTimestampNewGuid(CString.Tag_Prefix);
            tagItem.tag_name = tagName;
            // Both timestamps get the same value at creation.
            tagItem.create_timeEx = tagItem.modify_timeEx = CMethod.GetDateTimeNow();
            //创建单个标签
            localDb.TTag.CreateTag(tagItem);
            // Task.Run is not awaited, so the local tag exists even if the upload fails, and any
            // exception from it goes unobserved here.
            CState.appData.listBingObsTag.Add(tagItem.tag_id, tagItem);

            //异步上传网络数据库
            Task.Run(() => CState.asyncApp.asyncTag.CreateTag(tagItem));

            return tagItem;
        }
        /// <summary>
        /// 修改 Tag
        /// </summary>
        /// <param name="item"></param>
        public void ModifyTag(ModelTag item)
        {
            localDb.TTag.ModifyTag(item);

            if (CState.appData.listBingObsTag.ContainsKey(item.tag_id))
            {
                CState.appData.listBingObsTag[item.tag_id] = item;
            }
            else
            {
                CState.appData.listBingObsTag.Add(item.tag_id, item);
            }

            //异步上传网络数据库
            Task.Run(() => CState.asyncApp.asyncTag.UpdateTag(item));
        }
        /// <summary>
        /// 删除 Tag
        /// </summary>
        /// <param name="item"></param>
        public void DeleteTag(ModelTag item)
        {
            //不考虑批量删除、物理删除
            localDb.TTag.DeleteTag(item, false);
            // Remove returns false, without throwing, when the id is already absent.
            CState.appData.listBingObsTag.Remove(item.tag_id);

            //异步上传网络数据库
            Task.Run(() => CState.asyncApp.asyncTag.DeleteTag(item));
        }
        #endregion

        #region 外部方法
        /// <summary>
        /// 检查输入标签是否已经存在
        /// </summary>
        /// <param name="tagName"></param>
        public bool IsExistTag(string tagName)
        {
            foreach (var item in CState.appData.listBingObsTag)
            {
                // Equals is ordinal and case-sensitive, so "Work" and "work" count as different
                // tags. A null tag_name would throw here.
                if (item.Value.tag_name.Equals(tagName))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 检查输入标签是否已经存在，并返回存在的标签
        /// </summary>
        /// <param name="tagName"></param>
        public ModelTag GetExistTag(string tagName)
        {
            foreach (var item in CState.appData.listBingObsTag)
            {
                if (item.Value.tag_name.Equals(tagName))
                {
                    return item.Value;
                }
            }
            // Returns null when no tag has this name. CreateTag calls this only after IsExistTag
            // has found a match.
            return null;
        }
        #endregion
    }
}
