using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Panuon.WPF.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using LorroRix.Common;
using LorroRix.EventArg;
using LorroRix.Module;
using LorroRix.Utils;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uArchiveFilter.xaml 的交互逻辑
    /// </summary>
    public partial class uArchiveFilter : UserControl
    {
        /// <summary>
        /// Both types start checked; each flag mirrors the IsChecked state of its toggle.
        /// </summary>
        private bool IsTodoFilter = true;
        private bool IsNoteFilter = true;
        /// <summary>
        /// Holds the Tag keys of the currently highlighted tag buttons, including CState.noTag for
        /// the untagged button. Any key missing from this list is drawn with a transparent
        /// background and a white border.
        /// </summary>
        private List<string> tagList = new List<string>();

        /// <summary>
        /// Used to observe TextBlock.Text changes on TbFilter, which are routed to TbTextChanged.
        /// </summary>
        private System.ComponentModel.DependencyPropertyDescriptor descriptor = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof(TextBlock));

        public uArchiveFilter()
        {
            InitializeComponent();
            GdClose.Background = GlobalGdiResources.GetBrush("NClose");

            ResourceUtils.SetDynamicResourceKey(this.TbFilter,TextBlock.TextProperty, "ArchiveFilterText");
            ResourceUtils.SetDynamicResourceKey(this.TbType, TextBlock.TextProperty, "TypeText");
            ResourceUtils.SetDynamicResourceKey(this.TbTag, TextBlock.TextProperty, "TagText");
            ResourceUtils.SetDynamicResourceKey(this.TbTodo, uBorderTextBlock.TextProperty, "TodoListText");
            ResourceUtils.SetDynamicResourceKey(this.TbNote, uBorderTextBlock.TextProperty, "NoteText");

            descriptor.AddValueChanged(TbFilter, TbTextChanged);

            tagList.Clear();
            // The true argument makes InitData add every tag key to the freshly cleared list
            // instead of reading highlight state from it.
            InitData(true);
        }

        /// <summary>
        /// 绑定数据
        /// </summary>
        private void InitData(bool isInit = false)
        {
            TbTodo.IsChecked = this.IsTodoFilter;
            TbNote.IsChecked = this.IsNoteFilter;
            // Rebuilds all buttons from scratch. Clearing first keeps each child's position equal
            // to its Uid, which Tag_Click relies on.
            SpTag.Children.Clear();

            var none = new Button()
            {
                Uid = "0",
                Height = 20,
                Padding = new Thickness(9, 0, 9, 0),
                FontSize = 12,
                Tag = CState.noTag,
                Margin = new Thickness(0, 0, 12, 12),
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                Background = this.FindResource("sBrushButton") as LinearGradientBrush,
                BorderBrush = Brushes.Transparent,
                BorderThickness = new Thickness(1),
                Cursor = Cursors.Hand,
                Foreground = Brushes.White,
            };
            ResourceUtils.SetDynamicResourceKey(none, ContentControl.ContentProperty, "UnTagText");

            ButtonHelper.SetCornerRadius(none, new CornerRadius(10));
            none.Click += Tag_Click;

            // On the first build every button is selected and its key is recorded. On rebuilds the
            // list decides, so a tag key added to appData after construction appears deselected
            // because it was never recorded.
            if (isInit)
            {
                tagList.Add(CState.noTag);
            }
            else
            {
                if (tagList != null && !tagList.Contains(CState.noTag))
                {
                    none.BorderBrush = Brushes.White;
                    none.Background = Brushes.Transparent;
                }
            }

            SpTag.Children.Add(none);

            // Uid 0 belongs to the untagged button, and tag buttons get 1, 2, ... in enumeration
            // order, matching their index in SpTag.Children.
            int i = 1;

            //添加标签
            foreach (var item in CState.appData.listBingObsTag)
            {
                var bt = new Button()
                {
                    Uid = i.ToString(),
                    Height = 20,
                    Padding = new Thickness(9, 0, 9, 0),
                    FontSize = 12,
                    Content = item.Value.tag_name,
                    Tag = item.Key,
                    Margin = new Thickness(0, 0, 12, 12),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = this.FindResource("sBrushButton") as LinearGradientBrush,
                    BorderBrush = Brushes.Transparent,
                    BorderThickness = new Thickness(1),
                    Cursor = Cursors.Hand,
                    Foreground = Brushes.White,
                };

                ButtonHelper.SetCornerRadius(bt, new CornerRadius(10));

                bt.Click += Tag_Click;

                if (isInit)
                {
                    tagList.Add(item.Key);
                }
                else
                {
                    if (tagList != null && !tagList.Contains(item.Key))
                    {
                        bt.BorderBrush = Brushes.White;
                        bt.Background = Brushes.Transparent;

                    }
                }

                SpTag.Children.Add(bt);



                i++;

            }
        }

        /// <summary>
        /// 标签按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Tag_Click(object sender, RoutedEventArgs e)
        {
            var bt = sender as Button;

            // Selection is detected by reference comparison with Brushes.Transparent, so
            // deselected buttons must use exactly that brush instance, as both InitData and this
            // method do.
            if (bt.Background == Brushes.Transparent)
            {
                bt.BorderBrush = Brushes.Transparent;
                bt.Background = this.FindResource("sBrushButton") as LinearGradientBrush;

                // Re-selecting restyles the button in place and appends its key to tagList.
                tagList.Add(bt.Tag.ToString());
            }
            else
            {
                // Deselecting removes the key and swaps the button for a new transparent one at
                // the same index. The Uid supplies that index, so it must stay equal to the child
                // position. The new button copies the current Content value rather than a dynamic
                // resource reference.
                tagList.Remove(bt.Tag.ToString());

                var index = Convert.ToInt32(bt.Uid);

                var nbt = new Button()
                {
                    Uid = bt.Uid,
                    Height = 20,
                    Padding = new Thickness(9, 0, 9, 0),
                    FontSize = 12,
                    Content = bt.Content,
                    Tag = bt.Tag,
                    Margin = new Thickness(0, 0, 12, 12),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = Brushes.Transparent,
                    BorderBrush = Brushes.White,
                    BorderThickness = new Thickness(1),
                    Cursor = Cursors.Hand,
                    Foreground = Brushes.White,
                };
                ButtonHelper.SetCornerRadius(nbt, new CornerRadius(10));

                nbt.Click += Tag_Click;

                SpTag.Children.RemoveAt(index);
                SpTag.Children.Insert(index, nbt);

                // Focus moves to the replacement, since the clicked button is no longer in the
                // panel.
                SpTag.Children[index].Focus();

            }

            // Raised after either branch so listeners re-filter with the updated tagList.
            ArchiveFliterEvent();
        }

        private void TbTextChanged(object sender, EventArgs e)
        {

        }

        private void uArchiveFilter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A height of zero is skipped; any positive size change rebuilds the buttons so they
            // reflect tagList and the two flags.
            if (e.NewSize.Height > 0)
            {
                InitData();
            }
        }

        private void uArchiveFilter_MouseLeave(object sender, MouseEventArgs e)
        {
            // Moving the mouse out of the panel closes it without sending filter values; only the
            // close button's event carries them.
            var rea = new RoutedEventArgs(CloseArichiveNoFilterEvent, this);
            this.RaiseEvent(rea);
        }

        private void uArchiveFilter_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marks clicks inside the panel as handled so they do not bubble to ancestors.
            e.Handled = true;
        }

        /// <summary>
        /// 切换类型
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Type_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            // Any sender other than TbTodo is treated as the note toggle.
            if (sender == TbTodo)
            {
                if (IsTodoFilter)
                {
                    this.IsTodoFilter = false;
                    TbTodo.IsChecked = false;
                }
                else
                {
                    this.IsTodoFilter = true;
                    TbTodo.IsChecked = true;
                }
            }
            else
            {
                if (IsNoteFilter)
                {
                    this.IsNoteFilter = false;
                    TbNote.IsChecked = false;
                }
                else
                {
                    this.IsNoteFilter = true;
                    TbNote.IsChecked = true;
                }
            }
            // Toggling a type reports the new state at once, then stops the click from bubbling.
            ArchiveFliterEvent();
            e.Handled = true;
        }

        /// <summary>
        /// 筛选条件变化
        /// </summary>
        public event RoutedEventHandler HandleArichiveFilter
        {
            add
            {
                this.AddHandler(HandleArichiveFilterEvent, value);
            }
            remove
            {
                this.RemoveHandler(HandleArichiveFilterEvent, value);
            }
        }

        /// <summary>
        /// 关闭筛选菜单
        /// </summary>
        private void CloseArichiveFilter_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Carries the same three values as the change event, so a listener can apply the final
            // selection when the panel closes.
            var rea = new ArchiveFilterEventArgs(CloseArichiveFilterEvent, this);
            rea.IsTodoFilter = this.IsTodoFilter;
            rea.IsNoteFilter = this.IsNoteFilter;
            rea.NoContainTagList = this.tagList;
            this.RaiseEvent(rea);
        }
        /// <summary>
        /// All three events here use Bubble routing, so a containing element can attach handlers
        /// through the public event wrappers.
        /// </summary>
        public static readonly RoutedEvent HandleArichiveFilterEvent = EventManager.RegisterRoutedEvent("HandleArichiveFilter",
        RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<ArchiveFilterEventArgs>), typeof(int));

        public static readonly RoutedEvent CloseArichiveFilterEvent = EventManager.RegisterRoutedEvent("CloseArichiveFilter",
        RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<ArchiveFilterEventArgs>), typeof(int));

        public event RoutedEventHandler CloseArichiveFilter
        {
            add
            {
                this.AddHandler(CloseArichiveFilterEvent, value);
            }
            remove
            {
                this.RemoveHandler(CloseArichiveFilterEvent, value);
            }
        }



        /// <summary>
        /// 筛选变化
        /// </summary>
        private void ArchiveFliterEvent()
        {
            // Called after every type toggle and tag click; the args carry both type flags and
            // tagList as NoContainTagList.
            var rea = new ArchiveFilterEventArgs(HandleArichiveFilterEvent, this);
            rea.IsTodoFilter = this.IsTodoFilter;
            rea.IsNoteFilter = this.IsNoteFilter;
            rea.NoContainTagList = this.tagList;
            this.RaiseEvent(rea);
        }

        /// <summary>
        /// 关闭筛选菜单
        /// </summary>
        public event RoutedEventHandler CloseArichiveNoFilter
        {
            add
            {
                this.AddHandler(CloseArichiveNoFilterEvent, value);
            }
            remove
            {
                this.RemoveHandler(CloseArichiveNoFilterEvent, value);
            }
        }

        public static readonly RoutedEvent CloseArichiveNoFilterEvent = EventManager.RegisterRoutedEvent("CloseArichiveNoFilter",
        RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));
    }
}
