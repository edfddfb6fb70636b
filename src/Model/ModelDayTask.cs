/*
 * Carries display settings for one task entry: visibility of its content and of a dot icon, a
 * title, tip text and a background brush. Each property is a plain get/set wrapper over a field.
 */
using System.Windows;
using System.Windows.Media;

namespace LorroRix.Model
{
    public class ModelDayTask
    {
        private Visibility _task_vb;
        private Visibility _ellipse_vb;
        private string _task_title;
        private string _tip_content;
        /// <summary>
        /// Public, unlike the other fields, so it can be changed directly as well as through
        /// back_brush.
        /// </summary>
        public Brush _back_brush;

        /// <summary>
        /// 内容是否可见
        /// </summary>
        public Visibility task_vb
        {
            get { return _task_vb; }
            set { _task_vb = value; }
        }

        /// <summary>
        /// 点图标是否可见
        /// </summary>
        public Visibility ellipse_vb
        {
            get { return _ellipse_vb; }
            set { _ellipse_vb = value; }
        }

        /// <summary>
        /// 标题
        /// </summary>
        public string task_tille
        {
            // Reads _task_title. The property keeps the spelling task_tille, which is the name
            // callers and bindings must use.
            get { return _task_title; }
            set { _task_title = value; }
        }

        /// <summary>
        /// 提示内容
        /// </summary>
        public string tip_content
        {
            get { return _tip_content; }
            set { _tip_content = value; }
        }

        /// <summary>
        /// 背景颜色
        /// </summary>
        public Brush back_brush
        {
            get { return _back_brush; }
            set { _back_brush = value; }
        }


    }
}
