/*
 * Runs an assistant chat panel. Typed or preset questions are echoed into an observable chat list
 * and sent, with a device line appended, to a conversation API on a worker thread; the reply then
 * replaces a temporary searching entry. The list is bound to ListChat. After each non-placeholder
 * message it is saved as indented JSON under the user's Documents folder, and the constructor
 * reloads that file to rebuild the conversation. IsSuggestMode, toggled by BdSuggest, makes the
 * next submission prepend a localized prefix and then switches itself off.
 */
using Newtonsoft.Json;
using Panuon.WPF.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using LorroRix.Api;
using LorroRix.Base;
using LorroRix.Common;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Utils;

namespace LorroRix.View.Controls
{
    /// <summary>
    /// CustomerServiceView.xaml 的交互逻辑
    /// </summary>
    public partial class CustomerServiceView : BaseControl
    {
        /// <summary>
        /// Tracks whether the GdWeCom panel is shown; each GdCeo click flips it, and the
        /// constructor leaves it false to match the hidden state set in LoadChatHistory.
        /// </summary>
        private bool IsShowQrCode;
        /// <summary>
        /// When true, the next SubmitQuery sends a prefixed question, then turns the mode and its
        /// button colours back off.
        /// </summary>
        private bool IsSuggestMode;
        /// <summary>
        /// 对话历史最大条数，超过则覆盖写入
        /// </summary>
        private const int MaxHistoryCount = 100;

        /// <summary>
        /// Folder under the user's Personal (Documents) folder; SaveChatHistory creates it on
        /// demand before writing, so loading tolerates its absence.
        /// </summary>
        private static readonly string ChatHistoryDir = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.Personal), "LorroRix");
        private static readonly string ChatHistoryPath = Path.Combine(ChatHistoryDir, "chat_history.json");

        /// <summary>
        /// 获取设备/操作系统信息，用于问答请求时携带客户端类型
        /// 格式：[设备信息：PC_26.07.12, Windows 11 Home]
        /// </summary>
        private string GetDeviceInfo()
        {
            // Fallback used when the registry key or ProductName is missing, or when reading them
            // throws.
            string osName = "Windows";
            try
            {
                using (var key = Registry.LocalMachine.OpenSubKey(
                    @"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
                {
                    if (key != null)
                    {
                        string productName = key.GetValue("ProductName") as string;
                        if (!string.IsNullOrEmpty(productName))
                        {
                            // DisplayVersion is appended after a space only when present;
                            // otherwise ProductName is used alone.
                            string displayVersion = key.GetValue("DisplayVersion") as string;
                            osName = string.IsNullOrEmpty(displayVersion)
                                ? productName
                                : productName + " " + displayVersion;
                        }
                    }
                }
            }
            catch { }

            // The PC prefix is a fixed literal; only the OS part varies between machines.
            return $"[设备信息：PC_26.07.12, {osName}]";
        }


        /// <summary>
        /// Shared API client; submitQuery calls its conversation method from a thread-pool task.
        /// </summary>
        private ApiV5 apiV5 = new ApiV5();
        /// <summary>
        /// Backing store for ListChat; every display and save path reads it, and ReleaseResources
        /// sets it to null.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ModelChat> chatList = new System.Collections.ObjectModel.ObservableCollection<ModelChat>();
        public CustomerServiceView()
        {
            InitializeComponent();

            //动态资源绑定
            ResourceUtils.SetDynamicResourceKey(TbCustomerService, TextBlock.TextProperty, "AiCustomerService");
            ResourceUtils.SetDynamicResourceKey(TbQuestion1, TextBlock.TextProperty, "CommonQuestionOne");
            ResourceUtils.SetDynamicResourceKey(TbQuestion2, TextBlock.TextProperty, "CommonQuestionTwo");
            ResourceUtils.SetDynamicResourceKey(TbQuestion3, TextBlock.TextProperty, "CommonQuestionThree");
            ResourceUtils.SetDynamicResourceKey(TbSuggest, TextBlock.TextProperty, "SubmitRecommendText");

            // CState.sysLanguage true selects the Chinese watermark, false the English one.
            TextBoxHelper.SetWatermark(TbQuery,CState.sysLanguage? "输入问题，回车键发送": "Enter your question and press Enter");
            this.GdCeo.Background = GlobalGdiResources.GetBrush("NCustomer");
            this.GdWeCom.Background = GlobalGdiResources.GetBrush("NWeCom");

            GdCeo.ToolTip = ResourceUtils.GetResource("AddGroupWechatTip");
            // Bound before LoadChatHistory runs, so restored entries appear in ListChat and its
            // Items count is available for scrolling to the newest one.
            chatList.Clear();
            ListChat.ItemsSource = chatList;

            LoadChatHistory();

            IsShowQrCode = false;
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Bindings and brushes are dropped first, then the handler unsubscribes itself so a
            // later Unloaded on this instance does not run it again.
            BindingOperations.ClearAllBindings(this);

            ReleaseResources();

            this.Unloaded -= Window_Unloaded;
            GC.SuppressFinalize(this);

        }

        private void ReleaseResources()
        {
            this.GdCeo.Background =null;
            this.GdWeCom.Background=null;
            ListChat.ItemsSource=null;
            chatList = null;
        }

        private void GdCeo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Toggles the QR panel: a visible panel is hidden and the flag cleared, otherwise it
            // is shown and the flag set.
            if (IsShowQrCode)
            {
                this.GdWeCom.Visibility= Visibility.Hidden;
                IsShowQrCode = false;
            }
            else
            {
                this.GdWeCom.Visibility = Visibility.Visible;
                IsShowQrCode = true;
            }
        }

        /// <summary>
        /// The three preset questions share this handler; the sender decides which text is echoed
        /// as a user entry (showType 1) and submitted, so one question is sent per click.
        /// </summary>
        private void TbQuestion_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SpCommonQuestion.Visibility= Visibility.Hidden;
            ListChat.Visibility= Visibility.Visible;
            ModelChat chat = new ModelChat();
      
            chat.showType = 1;
            if (sender ==this.TbQuestion1)
            {
                chat.content = TbQuestion1.Text;
                AddChatList(chat);

                submitQuery(TbQuestion1.Text);
            }
            if (sender == this.TbQuestion2)
            {
                chat.content = TbQuestion2.Text;
                AddChatList(chat);

                submitQuery(TbQuestion2.Text);
            }
            if (sender == this.TbQuestion3)
            {
                chat.content = TbQuestion3.Text;
                AddChatList(chat);

                submitQuery(TbQuestion3.Text);
            }
        }

        private void BdSuggest_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each click flips the mode; on shows an orange fill with white text, off restores the
            // transparent fill with orange text.
            IsSuggestMode = !IsSuggestMode;
            if (IsSuggestMode)
            {
                BdSuggest.Background = ColorHelper.GetBrush("#FF9900");
                TbSuggest.Foreground = Brushes.White;
            }
            else
            {
                BdSuggest.Background = Brushes.Transparent;  // 取消建议模式时恢复透明
                TbSuggest.Foreground = ColorHelper.GetBrush("#FF9900");
            }
        }


        private void TbQuery_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                SubmitQuery();
            }
        }

        /// <summary>
        /// 提交输入框中的问题到问答 API
        /// </summary>
        private void SubmitQuery()
        {
            // Input that is empty after trimming is ignored, so nothing is echoed, sent or
            // cleared.
            string query = TbQuery.Text.Trim();
            if (string.IsNullOrEmpty(query)) return;

            // 提交建议模式：重组问题
            string submitQuestion = query;
            if (IsSuggestMode)
            {
                // The chat shows the raw query while the API gets the localized prefix, a newline,
                // then the query; e.g. prefix P with query "slow sync" sends "P\nslow sync".
                submitQuestion = ResourceUtils.GetResource("SubmitRecommendText") + "\n" + query;
                // Suggest mode lasts for one submission; these colours match the off state set in
                // BdSuggest_MouseLeftButtonDown.
                IsSuggestMode = false;
                BdSuggest.Background = Brushes.Transparent;
                TbSuggest.Foreground = ColorHelper.GetBrush("#FF9900");
            }

            // 隐藏常见问题区域，显示聊天列表
            SpCommonQuestion.Visibility = Visibility.Hidden;
            ListChat.Visibility = Visibility.Visible;

            // 显示用户消息
            ModelChat userChat = new ModelChat();
            userChat.showType = 1;
            userChat.content = query;
            AddChatList(userChat);

            // 提交问题
            Application.Current.Dispatcher.Invoke(() =>
            {
                // submitQuery is started here but not awaited, so the text box is cleared at once
                // while the reply arrives later.
                submitQuery(submitQuestion);
            });

            // 清空输入框
            TbQuery.Text = string.Empty;
        }

        /// <summary>
        /// 问答模式：
        /// 0—未获取到答案时回复
        /// 1—网络问题时回复
        /// 2 - 答案返回模式
        /// </summary>


        private async Task submitQuery(string query)
        {
            // 在发送请求的问题中带上设备信息，让 AI 知道用户使用的操作系统
            string queryWithDevice = query + "\n" + GetDeviceInfo();

            // 显示"检索中"提示
            ModelChat searchingChat = new ModelChat();
            // showType 3 marks the temporary searching entry; AddChatList skips saving it, and the
            // finally block removes it once a reply or error is in.
            searchingChat.showType = 3;
            searchingChat.content = CState.sysLanguage ? "检索中..." : "Searching...";
            AddChatList(searchingChat);

            // 调用 API 获取回复
            ModelChat responseChat = new ModelChat();
            responseChat.showType = 2;
            try
            {
                // The API call runs on the thread pool; because this method is entered on the UI
                // thread, the code after await resumes there, so the list updates stay on the
                // dispatcher thread.
                var result = await Task.Run(() => apiV5.ApiConversation.ConversationCS(queryWithDevice));
                // ocr_result 0 maps to the NoAnswerMsg resource and 1 to NoNetWorkMsg; any other
                // value shows the returned content.
                if (result.ocr_result == 0)
                {
                    responseChat.content = ResourceUtils.GetResource("NoAnswerMsg");
                }
                else if (result.ocr_result == 1)
                {
                    responseChat.content = ResourceUtils.GetResource("NoNetWorkMsg");
                }
                else
                {
                    responseChat.content = result.content;
                }
            }
            catch
            {
                // Any exception from the call yields the same no-answer text as result 0, so a
                // reply entry is still added.
                responseChat.content = ResourceUtils.GetResource("NoAnswerMsg");
            }
            finally
            {
                // 移除"检索中"提示
                chatList?.Remove(searchingChat);

                // 显示回复
                AddChatList(responseChat);

                // GdCeo is revealed after each reply only when CState.sysArea is true; otherwise
                // it stays hidden.
                if (CState.sysArea)
                {
                    GdCeo.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// 添加聊天记录并滚动到底部
        /// </summary>
        private void AddChatList(ModelChat modelChat)
        {
            // Entries restored from history already carry a timestamp and keep it; new ones get
            // local time as yyyy-MM-dd HH:mm:ss.
            if (string.IsNullOrEmpty(modelChat.timestamp))
            {
                modelChat.timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            chatList.Add(modelChat);
            // Selecting and scrolling to the last item keeps the newest message visible.
            if (ListChat.Items.Count > 0)
            {
                var item = ListChat.Items[ListChat.Items.Count - 1];
                ListChat.SelectedItem = item;
                ListChat.ScrollIntoView(item);
            }

            // 保存对话历史（showType != 3 的消息才保存，避免"检索中"写入历史）
            if (modelChat.showType != 3)
            {
                // Each saved message rewrites the whole file from the current list.
                SaveChatHistory();
            }
        }

        /// <summary>
        /// 移除最后一条聊天记录（"检索中"提示）
        /// </summary>
        private void RemoveLastChat()
        {
            // Guards against a released or empty list before removing the last entry.
            if (chatList != null && chatList.Count > 0)
            {
                chatList.RemoveAt(chatList.Count - 1);
            }
        }

        /// <summary>
        /// 启动时隐藏所有功能区域，然后读取本地 JSON 重建对话
        /// 文件路径：C:\Users\{用户名}\Documents\LorroRix\chat_history.json
        /// </summary>
        private void LoadChatHistory()
        {
            // 启动时先隐藏所有控件
            GdCeo.Visibility = Visibility.Hidden;
            // Both panels start hidden; only a successful history load may reveal GdCeo.
            GdWeCom.Visibility = Visibility.Hidden;

            try
            {
                // A missing file, a null or empty list, or any read or parse exception falls
                // through to the common-question view below.
                if (File.Exists(ChatHistoryPath))
                {
                    string json = File.ReadAllText(ChatHistoryPath, System.Text.Encoding.UTF8);
                    var history = JsonConvert.DeserializeObject<List<ModelChat>>(json);
                    if (history != null && history.Count > 0)
                    {
                        foreach (var chat in history)
                        {
                            // Entries are added directly rather than through AddChatList, so
                            // loading neither triggers a save nor re-stamps times.
                            chatList.Add(chat);
                        }

                        // 有历史数据时显示聊天视图
                        SpCommonQuestion.Visibility = Visibility.Hidden;
                        ListChat.Visibility = Visibility.Visible;

                        if (ListChat.Items.Count > 0)
                        {
                            var item = ListChat.Items[ListChat.Items.Count - 1];
                            ListChat.SelectedItem = item;
                            ListChat.ScrollIntoView(item);
                        }

                        // 最后再显示 CEO 叩叩按钮
                        if (CState.sysArea)
                        {
                            GdCeo.Visibility = Visibility.Visible;
                        }
                        // Returning here skips the fallback that would show the common-question
                        // view and hide the chat list.
                        return; // 有历史数据，直接返回
                    }
                }
            }
            catch { }

            // 无历史数据，显示常见问题视图
            SpCommonQuestion.Visibility = Visibility.Visible;
            // With no history, the common questions are shown instead of an empty chat list.
            ListChat.Visibility = Visibility.Hidden;
            // CEO 按钮保持 Hidden
        }

        /// <summary>
        /// 保存对话历史到 JSON 文件
        /// 超过 100 条时只保留最新的 100 条
        /// </summary>
        private void SaveChatHistory()
        {
            try
            {
                // 过滤掉 showType == 3（检索中）的临时消息
                List<ModelChat> toSave = chatList.Where(x => x.showType != 3).ToList();

                // 4. 超过最大条数时覆盖，只保留最新的 MaxHistoryCount 条
                if (toSave.Count > MaxHistoryCount)
                {
                    // Keeps only the newest entries: with 105 messages, Skip(5) drops the five
                    // oldest and leaves 100.
                    toSave = toSave.Skip(toSave.Count - MaxHistoryCount).ToList();
                }

                // 5. 写入文件到自定义路径
                // 确保目录存在
                if (!Directory.Exists(ChatHistoryDir))
                {
                    Directory.CreateDirectory(ChatHistoryDir);
                }
                // The file is replaced in full on each save; errors are swallowed, and the
                // in-memory list is unaffected either way.
                string json = JsonConvert.SerializeObject(toSave, Formatting.Indented);
                File.WriteAllText(ChatHistoryPath, json, System.Text.Encoding.UTF8);
            }
            catch { }
        }
    }
}
