/*
 * Lets the user record a new global hotkey for the main window. The key-down handler rebuilds two
 * lists from the keys held at that moment: modifier flags, and at most one ordinary key. It then
 * shows them as text. Confirm hands those lists to the owning MainWindow for re-registration,
 * reports any registration errors and closes the window. The text box starts out showing the
 * hotkey currently stored in CState.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LorroRix.Common;
using static LorroRix.CLanguage;

namespace LorroRix
{
    /// <summary>
    /// 托盘的设置窗口
    /// </summary>
    public partial class frmShortCut : Window
    {
        /// <summary>
        /// Owner that receives the new hotkey. It stays null when the parameterless constructor is
        /// used, and then Confirm only closes the window.
        /// </summary>
        public MainWindow f;
        public frmShortCut()
        {
            InitializeComponent();
        }
        public frmShortCut(MainWindow _f)
        {
            InitializeComponent();
            f = _f;
            // Shows the stored modifiers joined by plus signs, followed by only the first stored
            // user key if there is one. For example, two modifiers and one key give three parts.
            tbKey.Text = string.Join("+", CState.listKeySys) + (CState.listKeyUser.Count > 0 ? "+" + CState.listKeyUser[0].ToString() : "");
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left button is no longer pressed, so the call is
                // wrapped and the exception is ignored.
                this.DragMove();
            }
            catch (Exception)
            {
            }
        }

        private void btnsClick(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                if (sender == btnConfirm)
                {
                    if (f != null)
                    {
                        // The registration is switched only when JudgeHotKeyChange accepts the
                        // captured lists; otherwise the window just closes.
                        if (CMethod.JudgeHotKeyChange(listKeySys, listKeyUser))
                        {
                            f.SwitchHotKey(listKeySys, listKeyUser);
                            
                            //如果修改可能出现注册热键无效，提示
                            if (f.hotKey.dicError.Count > 0)
                            {
                                MessageBox.Show(CState.clan.GetLanFromEnum(EMulLanguage.hotKeyErr));
                                // Clearing the errors means the next check after a switch starts
                                // from an empty set.
                                f.hotKey.dicError.Clear();
                            }
                        }
                    }

                    Close();
                }
                else if (sender == btnCancel)
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// Modifier flags held at the last key press, in the order DicSysKey enumerates them. They
        /// are rebuilt on every press and passed as they are to the owner on Confirm.
        /// </summary>
        private List<HotKey.KeyFlags> listKeySys = new List<HotKey.KeyFlags>();
        //用户的快捷键
        private List<System.Windows.Forms.Keys> listKeyUser = new List<System.Windows.Forms.Keys>();
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            listKeySys.Clear();
            listKeyUser.Clear();
            // Key has several names for one numeric value, so Enum.GetValues returns duplicates.
            // This list records values already examined so each value is tested once.
            List<int> listIgnore = new List<int>();
            //过滤功能键部分              
            foreach (var keyPair in CMethod.DicSysKey)
            {
                if (Keyboard.IsKeyDown(keyPair.Key))
                {
                    listKeySys.Add(keyPair.Value);
                }
            }

            //处理用户快捷键            
            foreach (Key item in Enum.GetValues(typeof(Key)))
            {
                var keyValue = (int)item;

                if (listIgnore.Contains(keyValue))
                {
                    continue;
                }
                
                listIgnore.Add(keyValue);

                // Modifiers were collected by the loop above and must not also become the user
                // key.
                if (CMethod.DicSysKey.ContainsKey(item))
                    continue;

                if (item == Key.None)
                    continue;

                if (Keyboard.IsKeyDown(item))
                {
                    //将Key转化为Keys
                    var key2 = (System.Windows.Forms.Keys)KeyInterop.VirtualKeyFromKey(item);

                    //排除空的
                    if (string.IsNullOrWhiteSpace(LorroRix.Helper.User32Helper.KeyCodeToStr(key2)))
                        continue;

                    listKeyUser.Add(key2);
                    // Stops at the first pressed ordinary key whose name is not blank, so at most
                    // one user key is kept even when several keys are held.
                    break;
                }
            }

            var text= CMethod.GetHotKeyText(listKeySys, listKeyUser);
            tbKey.Text = text;
        }
    }
}
