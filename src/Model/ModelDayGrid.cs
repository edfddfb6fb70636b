/*
 * Holds display data for one day cell in a WPF view: visibility flags for the task, dot and
 * holiday marks, a title, an index and an attached ModelList. Two getters derive their result from
 * that model. When Model.state is 1, BackBrush returns a gray brush and TextDecorations returns a
 * strikethrough; otherwise they return the stored brush and no decoration.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace LorroRix.Model
{
    public class ModelDayGrid
    {
        Visibility _TaskVb;
        /// <summary>
        /// 任务可见
        /// </summary>
        public Visibility TaskVb
        {
            get { return _TaskVb; }
            set { _TaskVb = value; }
        }

        /// <summary>
        /// Public backing field, so writes here and writes through IsHoliday reach the same value.
        /// </summary>
        public bool _IsHoliday;
        /// <summary>
        /// 是否假日
        /// </summary>
        public bool IsHoliday
        {
            get { return _IsHoliday; }
            set { _IsHoliday = value; }
        }

        public Brush _BackBrush;
        /// <summary>
        /// 背景色
        /// </summary>
        public Brush BackBrush
        {
            get
            {
                // The null check runs first, so a cell without a model returns its assigned brush
                // instead of throwing. A state of 1 overrides whatever the setter stored.
                if (this.Model != null && this.Model.state == 1)
                {
                    // A new brush is built on every read, so two reads return different objects.
                    return new SolidColorBrush((Color)ColorConverter.ConvertFromString("#999999"));
                }

                return _BackBrush;

            }
            set { _BackBrush = value; }
        }

        Visibility _EllipseVb;
        /// <summary>
        /// 点可见
        /// </summary>
        public Visibility EllipseVb
        {
            get { return _EllipseVb; }
            set { _EllipseVb = value; }
        }

        Visibility _HoliDayVb;
        /// <summary>
        /// 休息日可见
        /// </summary>
        public Visibility HoliDayVb
        {
            get { return _HoliDayVb; }
            set { _HoliDayVb = value; }
        }

        string _Title;
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }

        int _Index;
        /// <summary>
        /// 序号
        /// </summary>
        public int Index
        {
            get { return _Index; }
            set { _Index = value; }
        }

        ModelList _Model;
        /// <summary>
        /// 数据模型
        /// </summary>
        public ModelList Model
        {
            get { return _Model; }
            set { _Model = value; }
        }

        public TextDecorationCollection TextDecorations
        {
            get
            {
                // Null means no decoration. With no setter, the result depends on Model alone.
                if (this.Model != null && this.Model.state == 1)
                {
                    return System.Windows.TextDecorations.Strikethrough;
                }
                return null;
            }
        }
    }
}
