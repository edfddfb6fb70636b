/*
 * A ListBox that holds four styling values (font family, brush, size and a vertical margin) as
 * plain properties. Each setter raises PropertyChanged, so bindings that read these values from
 * this control refresh when they change.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LorroRix.ViewCtrl
{
    internal class uListBox : ListBox, INotifyPropertyChanged
    {
        private FontFamily _mFont = new("Microsoft YaHei UI");
        private Brush _mFontColor = new SolidColorBrush(Colors.White);
        private int _mFontSize = 12;
        /// <summary>
        /// Left and right are 0, top and bottom are 7.
        /// </summary>
        private Thickness _mFontInterval = new(0, 7d, 0, 7d);

        /// <summary>
        /// Raises PropertyChanged with the given name and does nothing when there are no
        /// subscribers. The setters call it without comparing old and new values, so assigning the
        /// same value still notifies.
        /// </summary>
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// These are plain CLR properties, not dependency properties, so they can act as binding
        /// sources but not as binding or style targets.
        /// </summary>
        public FontFamily mFont
        {
            get
            {
                return _mFont;
            }

            set
            {
                _mFont = value;
                OnPropertyChanged(nameof(mFont));
            }
        }


        public Brush mFontColor
        {
            get
            {
                return _mFontColor;
            }

            set
            {
                _mFontColor = value;
                OnPropertyChanged(nameof(mFontColor));
            }
        }

        public int mFontSize
        {
            get
            {
                return _mFontSize;
            }

            set
            {
                _mFontSize = value;
                OnPropertyChanged(nameof(mFontSize));
            }
        }

        public Thickness mFontInterval
        {
            get
            {
                return _mFontInterval;
            }

            set
            {
                _mFontInterval = value;
                OnPropertyChanged(nameof(mFontInterval));
            }
        }
    }
}
