/*
 * Snaps a moved window against other registered, visible windows. Each window is registered under
 * a string id, and its edges and size are cached in seven static dictionaries keyed by that id;
 * Update refreshes one entry and Delete removes one. When docking is enabled and at least two
 * registered windows are visible, AutoDock first tries a side-by-side snap for windows whose tops
 * or bottoms line up within 80 units. Only if that fails does it try a stacked snap for windows
 * whose left or right edges line up. The nearest facing neighbour is chosen, and the window is
 * placed 1 unit away from it.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace LorroRix.Module
{
    /// <summary>
    /// 窗口吸附助手
    /// </summary> 
    public class DockingManager
    {
        /// <summary>
        /// 窗口borderId
        /// </summary>
        public static Dictionary<string, Window> WindowDict { get; set; } = new Dictionary<string, Window>();

        /// <summary>
        /// 左边框
        /// </summary>
        public static Dictionary<string, double> LeftBorder { get; set; } = new Dictionary<string, double>();

        /// <summary>
        /// 上边框
        /// </summary>
        public static Dictionary<string, double> TopBorder { get; set; } = new Dictionary<string, double>();

        /// <summary>
        /// 右边框
        /// </summary>
        public static Dictionary<string, double> RightBorder { get; set; } = new Dictionary<string, double>();

        /// <summary>
        /// 下边框
        /// </summary>
        public static Dictionary<string, double> BottomBorder { get; set; } = new Dictionary<string, double>();

        /// <summary>
        /// 宽度
        /// </summary>
        public static Dictionary<string, double> WidthBorder { get; set; } = new Dictionary<string, double>();

        /// <summary>
        /// 高度
        /// </summary>
        public static Dictionary<string, double> HeightBorder { get; set; } = new Dictionary<string, double>();

        /// <summary>
        /// 停靠边距范围 
        /// </summary>
        private static int dockerMargin = 80;

        /// <summary>
        /// 吸附使能标识
        /// </summary>
        private static bool IsEnableDock = false;

        /// <summary>
        /// 更新待吸附窗口
        /// </summary>
        /// <param name="boardId"></param>
        /// <param name="w"></param>
        public static void Update(string boardId, Window w)
        {
            // A null or empty id, or a null window, leaves every cache untouched.
            if (string.IsNullOrEmpty(boardId) || w == null)
            {
                return;
            }

            try
            {
                // Indexer assignment inserts or overwrites, so calling Update again for the same
                // id replaces its cached values instead of throwing on a duplicate key. All seven
                // dictionaries are written together, which the lookup helpers below rely on.
                WindowDict[boardId] = w;

                LeftBorder[boardId] = w.Left;
                TopBorder[boardId] = w.Top;
                // Right and bottom are derived values: a window at Left 100 with Width 300 caches
                // RightBorder 400.
                RightBorder[boardId] = w.Left + w.Width;
                BottomBorder[boardId] = w.Top + w.Height;

                WidthBorder[boardId] = w.Width;
                HeightBorder[boardId] = w.Height;

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 删除吸附
        /// </summary>
        /// <param name="boardId"></param>
        public static void Delete(string boardId)
        {
            if (string.IsNullOrEmpty(boardId))
            {
                return;
            }

            // Remove on a missing key returns false without throwing, so deleting an unknown id
            // does nothing. All seven dictionaries are cleared together to keep their key sets
            // equal.
            WindowDict.Remove(boardId);
            LeftBorder.Remove(boardId);
            TopBorder.Remove(boardId);
            RightBorder.Remove(boardId);
            BottomBorder.Remove(boardId);

            WidthBorder.Remove(boardId);
            HeightBorder.Remove(boardId);
        }

        /// <summary>
        /// 使能自动吸附
        /// </summary>
        /// <param name="enable"></param>
        public static void EnableAutoDock(bool enable)
        {
            IsEnableDock = enable;
        }

        /// <summary>
        /// 自动吸附
        /// </summary>
        /// <param name="boardId"></param>
        public static bool AutoDock(string boardId, Window w)
        {
            // Caches the window's current position first. This gives every helper up-to-date
            // values for boardId and lets the visible count below include this window.
            Update(boardId, w);

            // While docking is disabled, the cache entry is still refreshed, but the window is
            // never moved.
            if (!IsEnableDock)
            {
                return false;
            }

            // The count includes the moving window itself, so at least one other visible
            // registered window is needed.
            if (GetVisibleWindowCount() < 2)
            {
                return false;
            }

            // 先做左右吸附
            bool isLeftRightDock = LeftRightDock(boardId, w);

            // Side-by-side snapping takes priority; the stacked pass runs only when no
            // side-by-side neighbour was found.
            if (isLeftRightDock)
            {
                // Re-caches after the window was moved, so the stored edges match the snapped
                // position for later calls.
                Update(boardId, w);
                return isLeftRightDock;
            }

            // 上下吸附
            bool isTopDownDock = TopDownDock(boardId, w);

            // Runs whether or not the stacked pass moved the window, keeping the cache in step
            // with w.
            Update(boardId, w);

            return isLeftRightDock || isTopDownDock;
        }

        /// <summary>
        /// 计算界面显示数目
        /// </summary>
        /// <returns></returns>
        private static int GetVisibleWindowCount()
        {
            int num = 0;
            foreach (Window item in WindowDict.Values)
            {
                if (item.Visibility == Visibility.Visible)
                {
                    num++;
                }
            }

            return num;
        }

        /// <summary>
        /// 左右吸附
        /// </summary>
        /// <param name="boardId"></param>
        /// <param name="w"></param>
        /// <returns></returns>
        private static bool LeftRightDock(string boardId, Window w)
        {
            bool isbSucceed = false;
            // The edges are read straight from w. They agree with the cache because AutoDock has
            // just called Update.
            double selfTop = w.Top;
            double selfBottom = w.Top + w.Height;
            double selfLeft = w.Left;
            double selfRight = w.Left + w.Width;
            bool isTop = false;

            List<string> dockingBoardIds = new List<string>();

            // 寻找top 一致的窗口
            Dictionary<string, double> topBoarders = GetTopWindows(boardId);
            // Collects every other visible window whose top lies within dockerMargin of this top.
            // With margin 80 and a neighbour top of 200, tops from 120 to 280 qualify.
            foreach (string temboardId in topBoarders.Keys)
            {
                if (selfTop >= topBoarders[temboardId] - dockerMargin && selfTop <= topBoarders[temboardId] + dockerMargin)
                {
                    dockingBoardIds.Add(temboardId);
                    isTop = true;
                }
            }


            // 寻找底部一致的窗口
            if (!isTop)
            {
                // Bottom alignment is tried only when no top matched, so the candidate list never
                // mixes the two kinds. isTop later decides which edge the snapped window copies.
                Dictionary<string, double> bottomBorders = GetBottomWindows(boardId);
                foreach (string temboardId in bottomBorders.Keys)
                {
                    if (selfBottom >= bottomBorders[temboardId] - dockerMargin && selfBottom <= bottomBorders[temboardId] + dockerMargin)
                    {
                        dockingBoardIds.Add(temboardId);
                    }
                }
            }

            // No aligned neighbour means no side-by-side snap, and the window is left where it is.
            if (dockingBoardIds.Count == 0)
            {
                return isbSucceed;
            }

            // 查找左侧最一近的一个窗口
            CompareModel leftLastBoard = GetLeftLastBoard(dockingBoardIds, selfRight);

            // 查找右侧最近的一个窗口
            CompareModel rightLastBoard = GetRightLastBoard(dockingBoardIds, selfLeft);

            // Each search helper returns an empty id when no candidate has its facing edge within
            // the margin. Both being empty means nothing qualifies.
            if (string.IsNullOrEmpty(leftLastBoard.dockBoardId) && string.IsNullOrEmpty(rightLastBoard.dockBoardId))
            {
                return isbSucceed;
            }
            else if (!string.IsNullOrEmpty(leftLastBoard.dockBoardId) && string.IsNullOrEmpty(rightLastBoard.dockBoardId))
            {
                // 选择左侧
                double leftBorder = GetLeftBorder(leftLastBoard.dockBoardId);

                isbSucceed = true;
                // Places this window to the left of the neighbour, with its right edge 1 unit
                // before the neighbour's left edge. Top or bottom is copied from the neighbour,
                // depending on which alignment matched. Example: neighbour Left 500 and own Width
                // 300 give Left 199, so the right edge is 499.
                w.Top = isTop ? GetTopBorder(leftLastBoard.dockBoardId) : GetBottomBorder(leftLastBoard.dockBoardId) - w.Height;
                w.Left = leftBorder - w.Width - 1;
            }
            else if (string.IsNullOrEmpty(leftLastBoard.dockBoardId) && !string.IsNullOrEmpty(rightLastBoard.dockBoardId))
            {
                // 选择右侧
                double leftBorder = GetLeftBorder(rightLastBoard.dockBoardId);
                double width = GetWidthBorder(rightLastBoard.dockBoardId);

                isbSucceed = true;
                w.Top = isTop ? GetTopBorder(rightLastBoard.dockBoardId) : GetBottomBorder(rightLastBoard.dockBoardId) - w.Height;
                // Places this window to the right of the neighbour, using its cached width:
                // neighbour Left 100 and Width 300 give Left 401, one unit past the neighbour's
                // right edge.
                w.Left = leftBorder + width + 1;
            }
            else
            {
                // 两边都有合适的
                if (leftLastBoard.marginValue <= rightLastBoard.marginValue)
                {
                    // 选择左侧
                    double leftBorder = GetLeftBorder(leftLastBoard.dockBoardId);

                    // Reached when both sides qualify. The smaller distance wins, and an equal
                    // distance picks the left-side neighbour, because the test above uses <=.
                    isbSucceed = true;
                    w.Top = isTop ? GetTopBorder(leftLastBoard.dockBoardId) : GetBottomBorder(leftLastBoard.dockBoardId) - w.Height;
                    w.Left = leftBorder - w.Width - 1;
                }
                else
                {
                    // 选择右侧
                    double leftBorder = GetLeftBorder(rightLastBoard.dockBoardId);
                    double width = GetWidthBorder(rightLastBoard.dockBoardId);

                    isbSucceed = true;
                    // The right-side neighbour is strictly nearer, so the window goes 1 unit past
                    // that neighbour's right edge.
                    w.Top = isTop ? GetTopBorder(rightLastBoard.dockBoardId) : GetBottomBorder(rightLastBoard.dockBoardId) - w.Height;
                    w.Left = leftBorder + width + 1;
                }
            }
            return isbSucceed;
        }

        /// <summary>
        /// 查找左侧最近的窗口
        /// </summary>
        /// <param name="dockingBoardIds"></param>
        /// <param name="r"></param>
        /// <returns></returns>
        private static CompareModel GetLeftLastBoard(List<string> dockingBoardIds, double r)
        {
            // Among the candidates, finds the one whose left edge is nearest to r, this window's
            // right edge, within dockerMargin. A marginValue of -1 with an empty id means none
            // qualified.
            CompareModel com = new CompareModel();
            double marginvalue = -1;
            string dockBoardId = string.Empty;

            foreach (string temboardId in dockingBoardIds)
            {
                double leftBorder = GetLeftBorder(temboardId);
                if (r >= leftBorder - dockerMargin && r <= leftBorder + dockerMargin)
                {
                    // Absolute distance between the two edges: r 470 and leftBorder 500 give 30.
                    double tem = leftBorder - r < 0 ? r - leftBorder : leftBorder - r;
                    // -1 marks that nothing has been kept yet. After that, only a strictly smaller
                    // distance replaces the kept one, so among equally near candidates the first
                    // in list order is kept.
                    if (marginvalue < 0)
                    {
                        marginvalue = tem;
                        dockBoardId = temboardId;
                    }
                    else
                    {
                        if (tem < marginvalue)
                        {
                            marginvalue = tem;
                            dockBoardId = temboardId;
                        }
                    }
                }
            }

            com.marginValue = marginvalue;
            com.dockBoardId = dockBoardId;

            return com;
        }

        /// <summary>
        /// 查找右侧最近的窗口
        /// </summary>
        /// <param name="dockingBoardIds"></param>
        /// <param name="l"></param>
        /// <returns></returns>
        private static CompareModel GetRightLastBoard(List<string> dockingBoardIds, double l)
        {
            // Same search, but compares l, this window's left edge, with each candidate's right
            // edge. The local named leftBorder holds that right edge.
            CompareModel com = new CompareModel();
            double marginvalue = -1;
            string dockBoardId = string.Empty;

            foreach (string temboardId in dockingBoardIds)
            {
                double leftBorder = GetRightBorder(temboardId);
                double width = GetWidthBorder(temboardId);
                if (l >= leftBorder - dockerMargin && l <= leftBorder + dockerMargin)
                {
                    // Absolute distance: a right edge of 400 and l 430 give 30.
                    double tem = leftBorder - l < 0 ? l - leftBorder : leftBorder - l;
                    if (marginvalue < 0)
                    {
                        marginvalue = tem;
                        dockBoardId = temboardId;
                    }
                    else
                    {
                        if (tem < marginvalue)
                        {
                            marginvalue = tem;
                            dockBoardId = temboardId;
                        }
                    }
                }
            }

            com.marginValue = marginvalue;
            com.dockBoardId = dockBoardId;

            return com;
        }

        /// <summary>
        /// 上下吸附
        /// </summary>
        /// <param name="boardId"></param>
        /// <param name="w"></param>
        private static bool TopDownDock(string boardId, Window w)
        {
            // Vertical counterpart of LeftRightDock. Candidates are windows whose left edge, or
            // failing that whose right edge, lies within the margin of this window's, and the
            // window is then stacked directly above or below the nearest one.
            bool isbSucceed = false;
            double selfTop = w.Top;
            double selfBottom = w.Top + w.Height;
            double selfLeft = w.Left;
            double selfRight = w.Left + w.Width;
            bool isLeft = false;

            List<string> dockingBoardIds = new List<string>();

            // 寻找左侧一致的窗口
            Dictionary<string, double> leftBoarders = GetLeftWindows(boardId);
            foreach (string temboardId in leftBoarders.Keys)
            {
                // With margin 80 and a neighbour left of 300, lefts from 220 to 380 qualify.
                if (selfLeft >= leftBoarders[temboardId] - dockerMargin && selfLeft <= leftBoarders[temboardId] + dockerMargin)
                {
                    dockingBoardIds.Add(temboardId);
                    isLeft = true;
                }
            }


            // 寻找右侧一致的窗口
            if (!isLeft)
            {
                // Right alignment is checked only when no left edge matched. isLeft then decides
                // whether Left copies the neighbour's left edge or lines up the right edges.
                Dictionary<string, double> rightBorders = GetRigthWindows(boardId);
                foreach (string temboardId in rightBorders.Keys)
                {
                    if (selfRight >= rightBorders[temboardId] - dockerMargin && selfRight <= rightBorders[temboardId] + dockerMargin)
                    {
                        dockingBoardIds.Add(temboardId);
                    }
                }
            }

            if (dockingBoardIds.Count == 0)
            {
                return isbSucceed;
            }

            // 查找上侧最近的窗口
            CompareModel topLastBoard = GetTopLastBoard(dockingBoardIds, selfBottom);

            // 查找下侧最近的窗口
            CompareModel bottomLastBoard = GetBottomLastBoard(dockingBoardIds, selfTop);

            // Both searches came back empty, so no vertical edge lies within the margin and the
            // window stays put.
            if (string.IsNullOrEmpty(topLastBoard.dockBoardId) && string.IsNullOrEmpty(bottomLastBoard.dockBoardId))
            {
                return isbSucceed;
            }
            else if (!string.IsNullOrEmpty(topLastBoard.dockBoardId) && string.IsNullOrEmpty(bottomLastBoard.dockBoardId))
            {
                // 选择上侧
                double topBorder = GetTopBorder(topLastBoard.dockBoardId);

                isbSucceed = true;
                // Stacked above: the bottom ends 1 unit above the neighbour's top, so a neighbour
                // Top of 400 and an own Height of 200 give Top 199.
                w.Top = topBorder - w.Height - 1;
                // With right alignment, Left is the neighbour's right edge minus this window's
                // width, so both right edges coincide.
                w.Left = isLeft ? GetLeftBorder(topLastBoard.dockBoardId) : GetRightBorder(topLastBoard.dockBoardId) - w.Width;
            }
            else if (string.IsNullOrEmpty(topLastBoard.dockBoardId) && !string.IsNullOrEmpty(bottomLastBoard.dockBoardId))
            {
                // 选择下侧
                double leftBorder = GetBottomBorder(bottomLastBoard.dockBoardId);

                isbSucceed = true;
                // Stacked below: the local named leftBorder holds the neighbour's bottom edge, and
                // the top starts 1 unit below it.
                w.Top = leftBorder + 1;
                w.Left = isLeft ? GetLeftBorder(bottomLastBoard.dockBoardId) : GetRightBorder(bottomLastBoard.dockBoardId) - w.Width;
            }
            else
            {
                // 两边都有合适的
                if (topLastBoard.marginValue <= bottomLastBoard.marginValue)
                {
                    // 选择上侧
                    double topBorder = GetTopBorder(topLastBoard.dockBoardId);

                    // Equal distances pick the upper neighbour, because the test above uses <=.
                    isbSucceed = true;
                    w.Top = topBorder - w.Height - 1;
                    w.Left = isLeft ? GetLeftBorder(topLastBoard.dockBoardId) : GetRightBorder(topLastBoard.dockBoardId) - w.Width;
                }
                else
                {
                    // 选择下侧
                    double leftBorder = GetBottomBorder(bottomLastBoard.dockBoardId);

                    isbSucceed = true;
                    w.Top = leftBorder + 1;
                    w.Left = isLeft ? GetLeftBorder(bottomLastBoard.dockBoardId) : GetRightBorder(bottomLastBoard.dockBoardId) - w.Width;
                }
            }
            return isbSucceed;
        }

        /// <summary>
        /// 查找上侧最近的窗口
        /// </summary>
        /// <param name="dockingBoardIds"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        private static CompareModel GetTopLastBoard(List<string> dockingBoardIds, double b)
        {
            // Finds the candidate whose top edge is nearest to b, this window's bottom, within
            // dockerMargin. It uses the same -1 and empty-id result for no match as
            // GetLeftLastBoard.
            CompareModel com = new CompareModel();
            double marginvalue = -1;
            string dockBoardId = string.Empty;

            foreach (string temboardId in dockingBoardIds)
            {
                double topBorder = GetTopBorder(temboardId);
                if (b >= topBorder - dockerMargin && b <= topBorder + dockerMargin)
                {
                    double tem = topBorder - b < 0 ? b - topBorder : topBorder - b;
                    if (marginvalue < 0)
                    {
                        marginvalue = tem;
                        dockBoardId = temboardId;
                    }
                    else
                    {
                        if (tem < marginvalue)
                        {
                            marginvalue = tem;
                            dockBoardId = temboardId;
                        }
                    }
                }
            }

            com.marginValue = marginvalue;
            com.dockBoardId = dockBoardId;

            return com;
        }

        /// <summary>
        /// 查找下侧最近的窗口
        /// </summary>
        /// <param name="dockingBoardIds"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        private static CompareModel GetBottomLastBoard(List<string> dockingBoardIds, double t)
        {
            // Finds the candidate whose bottom edge is nearest to t, this window's top. Only a
            // strictly smaller distance replaces the first one found.
            CompareModel com = new CompareModel();
            double marginvalue = -1;
            string dockBoardId = string.Empty;

            foreach (string temboardId in dockingBoardIds)
            {
                double bottomBorder = GetBottomBorder(temboardId);
                if (t >= bottomBorder - dockerMargin && t <= bottomBorder + dockerMargin)
                {
                    double tem = bottomBorder - t < 0 ? t - bottomBorder : bottomBorder - t;
                    if (marginvalue < 0)
                    {
                        marginvalue = tem;
                        dockBoardId = temboardId;
                    }
                    else
                    {
                        if (tem < marginvalue)
                        {
                            marginvalue = tem;
                            dockBoardId = temboardId;
                        }
                    }
                }
            }

            com.marginValue = marginvalue;
            com.dockBoardId = dockBoardId;

            return com;
        }

        /// <summary>
        /// 获取当前显示窗口
        /// </summary>
        private static Dictionary<string, double> GetTopWindows(string boardId)
        {
            // Returns the top edges of every other registered window that is currently visible.
            // The caller's own id is excluded, so a window never snaps to itself.
            Dictionary<string, double> dic = new Dictionary<string, double>();

            foreach (string key in TopBorder.Keys)
            {
                // Indexing WindowDict with a TopBorder key depends on Update and Delete always
                // writing and removing every dictionary together.
                if (key != boardId && WindowDict[key].Visibility == Visibility.Visible)
                {
                    dic.Add(key, TopBorder[key]);
                }
            }

            return dic;
        }

        /// <summary>
        /// 获取当前显示窗口
        /// </summary>
        private static Dictionary<string, double> GetBottomWindows(string boardId)
        {
            // Same filter over the cached bottom edges.
            Dictionary<string, double> dic = new Dictionary<string, double>();

            foreach (string key in BottomBorder.Keys)
            {
                if (key != boardId && WindowDict[key].Visibility == Visibility.Visible)
                {
                    dic.Add(key, BottomBorder[key]);
                }
            }

            return dic;
        }

        /// <summary>
        /// 获取当前显示窗口
        /// </summary>
        private static Dictionary<string, double> GetLeftWindows(string boardId)
        {
            // Same filter over the cached left edges.
            Dictionary<string, double> dic = new Dictionary<string, double>();

            foreach (string key in LeftBorder.Keys)
            {
                if (key != boardId && WindowDict[key].Visibility == Visibility.Visible)
                {
                    dic.Add(key, LeftBorder[key]);
                }
            }

            return dic;
        }

        /// <summary>
        /// 获取当前显示窗口
        /// </summary>
        private static Dictionary<string, double> GetRigthWindows(string boardId)
        {
            // Same filter over the cached right edges.
            Dictionary<string, double> dic = new Dictionary<string, double>();

            foreach (string key in RightBorder.Keys)
            {
                if (key != boardId && WindowDict[key].Visibility == Visibility.Visible)
                {
                    dic.Add(key, RightBorder[key]);
                }
            }

            return dic;
        }

        /// <summary>
        /// 获取窗口属性
        /// </summary>
        /// <param name="boardId"></param>
        /// <returns></returns>
        private static double GetTopBorder(string boardId)
        {
            // Scans the keys for an exact match. An id that is not cached yields 0 instead of
            // throwing.
            double value = 0;

            foreach (string key in TopBorder.Keys)
            {
                if (key == boardId)
                {
                    value = TopBorder[key];
                    break;
                }
            }

            return value;
        }

        /// <summary>
        /// 获取窗口属性
        /// </summary>
        /// <param name="boardId"></param>
        /// <returns></returns>
        private static double GetBottomBorder(string boardId)
        {
            // Same lookup over bottom edges; a missing id gives 0.
            double value = 0;

            foreach (string key in BottomBorder.Keys)
            {
                if (key == boardId)
                {
                    value = BottomBorder[key];
                    break;
                }
            }

            return value;
        }

        /// <summary>
        /// 获取窗口属性
        /// </summary>
        /// <param name="boardId"></param>
        /// <returns></returns>
        private static double GetLeftBorder(string boardId)
        {
            // Same lookup over left edges; a missing id gives 0.
            double value = 0;

            foreach (string key in LeftBorder.Keys)
            {
                if (key == boardId)
                {
                    value = LeftBorder[key];
                    break;
                }
            }

            return value;
        }

        /// <summary>
        /// 获取窗口属性
        /// </summary>
        /// <param name="boardId"></param>
        /// <returns></returns>
        private static double GetRightBorder(string boardId)
        {
            // Same lookup over right edges; a missing id gives 0.
            double value = 0;

            foreach (string key in RightBorder.Keys)
            {
                if (key == boardId)
                {
                    value = RightBorder[key];
                    break;
                }
            }

            return value;
        }

        /// <summary>
        /// 获取窗口属性
        /// </summary>
        /// <param name="boardId"></param>
        /// <returns></returns>
        private static double GetWidthBorder(string boardId)
        {
            // Same lookup over cached widths; a missing id gives 0.
            double value = 0;

            foreach (string key in WidthBorder.Keys)
            {
                if (key == boardId)
                {
                    value = WidthBorder[key];
                    break;
                }
            }

            return value;
        }

        /// <summary>
        /// 获取窗口属性
        /// </summary>
        /// <param name="boardId"></param>
        /// <returns></returns>
        private static double GetHeightBorder(string boardId)
        {
            // Same lookup over cached heights; a missing id gives 0.
            double value = 0;

            foreach (string key in HeightBorder.Keys)
            {
                if (key == boardId)
                {
                    value = HeightBorder[key];
                    break;
                }
            }

            return value;
        }

    }

    /// <summary>
    /// 比较模型
    /// </summary>
    public class CompareModel
    {
        /// <summary>
        /// 边距
        /// </summary>
        public double marginValue { get; set; }

        /// <summary>
        /// 吸附窗口Id
        /// </summary>
        public string dockBoardId { get; set; }
    }
}
