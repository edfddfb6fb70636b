/*
 * Registers five global hotkeys against the main window, each under a fixed id from 100 to 500:
 * calendar board, new item, transparency lock, sync and voice. It also runs the matching action
 * when one fires. InitHotKey reads the stored modifier mask and key code for types 1 to 5.
 * GetHotKeyList splits each pair into modifier flags and at most one key, and the matching
 * SwitchHotKey_ method registers it, copies the lists into CState and saves the pair back. The
 * SwitchHotKey_ methods are public, so they also accept lists built elsewhere. GetHotKeyText
 * formats such lists and JudgeHotKeyChange compares two pairs of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using LorroRix.Common;
using LorroRix.Model;
using LorroRix.Utils;
using LorroRix.View;

namespace LorroRix.Module
{
    public class HotKeyTask
    {
        /// <summary>
        /// Every SwitchHotKey_ call replaces this with a new instance, so it holds the one from the
        /// most recent registration, and the Logout methods act through that instance.
        /// </summary>
        public HotKey hotKey;
        /// <summary>
        /// The window opened by the new-item hotkey. It is null when none is open, and its Closed
        /// handler sets it back to null so the next press builds a new one.
        /// </summary>
        private WinMainItem winMainItem;

        /// <summary>
        /// Reads CState.appData and, through the registrations, CState.windowControl.mainWindow, so
        /// both must exist first. Types 1 to 5 here are the same numbers the SwitchHotKey_ methods
        /// save under, and they pair with registration ids 100 to 500.
        /// </summary>
        public void InitHotKey()
        {
            //日历快捷键
            ModelHotKey mmCodeBoardData = CState.appData.appHotKeyData.GetHotKeyByType(1);
            // ControlKey holds all modifiers as one combined flag value and FuncKey holds one key
            // code. GetHotKeyList ignores either one when it is 0 or less.
            int hotBoardKey1 = mmCodeBoardData.ControlKey;
            int hotBoardKey2 = mmCodeBoardData.FuncKey;

            //新增快捷键
            ModelHotKey newHotKeyData = CState.appData.appHotKeyData.GetHotKeyByType(2);
            int hotNewKey1 = newHotKeyData.ControlKey;
            int hotNewKey2 = newHotKeyData.FuncKey;

            //透明快捷键
            ModelHotKey transHotKeyData = CState.appData.appHotKeyData.GetHotKeyByType(3);
            int hotLockKey1 = transHotKeyData.ControlKey;
            int hotLockKey2 = transHotKeyData.FuncKey;

            //同步快捷键
            ModelHotKey syncHotKeyData = CState.appData.appHotKeyData.GetHotKeyByType(4);
            int hotSyncKey1 = syncHotKeyData.ControlKey;
            int hotSyncKey2 = syncHotKeyData.FuncKey;

            //语音快捷键
            ModelHotKey voiceHotKeyData = CState.appData.appHotKeyData.GetHotKeyByType(5);
            int hotVoiceKey1 = voiceHotKeyData.ControlKey;
            int hotVoiceKey2 = voiceHotKeyData.FuncKey;

            // Each registration creates its own HotKey object, so after these calls the field
            // holds the one from the last action that actually registered.
            AddBoardHotKey(hotBoardKey1, hotBoardKey2);//日历快捷键
            AddNewTodoHotKey(hotNewKey1, hotNewKey2);//新增快捷键
            AddLockHotKey(hotLockKey1, hotLockKey2);//透明快捷键
            AddSyncHotKey(hotSyncKey1, hotSyncKey2);//同步快捷键
            AddVoiceHotKey(hotVoiceKey1, hotVoiceKey2);//语音
        }

        /// <summary>
        /// 注销热键
        /// </summary>
        public void LogoutHotKey()
        {
            // Releases ids 100 to 500 on the current instance. The null check covers the case
            // where no SwitchHotKey_ method has run yet.
            if (hotKey != null)
            {
                hotKey.UnHotKey(100);
                hotKey.UnHotKey(200);
                hotKey.UnHotKey(300);
                hotKey.UnHotKey(400);
                hotKey.UnHotKey(500);
            }
        }

        /// <summary>
        /// Releases only id 500, the voice hotkey.
        /// </summary>
        public void LogoutHotKeyVoidce()
        {
            if (hotKey != null)
            {
                hotKey.UnHotKey(500);
            }
        }


        /// <summary>
        /// Releases only id 200, the new-item hotkey.
        /// </summary>
        public void LogoutHotKeyNew()
        {
            if (hotKey != null)
            {
                hotKey.UnHotKey(200);
            }
        }

        /// <summary>
        /// Releases id 100, which SwitchHotKey_Board registers for the calendar board.
        /// </summary>
        public void LogoutHotKeyAdd()
        {
            if (hotKey != null)
            {
                hotKey.UnHotKey(100);
            }
        }

        /// <summary>
        /// Releases only id 300, the transparency-lock hotkey.
        /// </summary>
        public void LogoutHotKeyLock()
        {
            if (hotKey != null)
            {
                hotKey.UnHotKey(300);
            }

        }

        /// <summary>
        /// Releases only id 400, the sync hotkey.
        /// </summary>
        public void LogoutHotKeySync()
        {
            if (hotKey != null)
            {
                hotKey.UnHotKey(400);
            }

        }

        /// <summary>
        /// Each Add method follows the same pattern: split the stored pair, then register only if
        /// at least one modifier or key came out. A stored 0,0 pair leaves the action unregistered,
        /// leaves its CState lists as they were, and saves nothing.
        /// </summary>
        private void AddVoiceHotKey(int hotKey1, int hotKey2)
        {
            List<HotKey.KeyFlags> listKeySys;
            List<Keys> listKeyUser;
            GetHotKeyList(hotKey1, hotKey2, out listKeySys, out listKeyUser);

            if (listKeySys.Count > 0 || listKeyUser.Count > 0)
            {
                SwitchHotKey_VoiceTodo(listKeySys, listKeyUser);
            }
        }

        private void AddBoardHotKey(int hotKey1, int hotKey2)
        {
            List<HotKey.KeyFlags> listKeySys;
            List<Keys> listKeyUser;
            GetHotKeyList(hotKey1, hotKey2, out listKeySys, out listKeyUser);

            if (listKeySys.Count > 0 || listKeyUser.Count > 0)
            {
                SwitchHotKey_Board(listKeySys, listKeyUser);
            }
        }

        private void AddNewTodoHotKey(int hotKey1, int hotKey2)
        {
            List<HotKey.KeyFlags> listKeySys;
            List<Keys> listKeyUser;
            GetHotKeyList(hotKey1, hotKey2, out listKeySys, out listKeyUser);

            if (listKeySys.Count > 0 || listKeyUser.Count > 0)
            {
                SwitchHotKey_NewTodo(listKeySys, listKeyUser);
            }
        }

        private void AddLockHotKey(int hotKey1, int hotKey2)
        {
            List<HotKey.KeyFlags> listKeySys;
            List<Keys> listKeyUser;
            GetHotKeyList(hotKey1, hotKey2, out listKeySys, out listKeyUser);

            if (listKeySys.Count > 0 || listKeyUser.Count > 0)
            {
                SwitchHotKey_Lock(listKeySys, listKeyUser);
            }
        }

        private void AddSyncHotKey(int hotKey1, int hotKey2)
        {
            List<HotKey.KeyFlags> listKeySys;
            List<Keys> listKeyUser;
            GetHotKeyList(hotKey1, hotKey2, out listKeySys, out listKeyUser);

            if (listKeySys.Count > 0 || listKeyUser.Count > 0)
            {
                SwitchHotKey_Sync(listKeySys, listKeyUser);
            }
        }

        /// <summary>
        /// Creates new lists on every call, so the out parameters are never null. hotKey1 is a bit
        /// mask, and each KeyFlags member whose AND with it is nonzero and itself a defined member
        /// value is added. Example: a mask holding the Ctrl and Alt bits yields Ctrl and Alt and
        /// skips None, whose AND is 0.
        /// </summary>
        private void GetHotKeyList(int hotKey1, int hotKey2, out List<HotKey.KeyFlags> listKeySys, out List<Keys> listKeyUser)
        {
            listKeySys = new List<HotKey.KeyFlags>();
            listKeyUser = new List<Keys>();
            if (hotKey1 > 0)
            {
                foreach (HotKey.KeyFlags value in Enum.GetValues(typeof(HotKey.KeyFlags)))
                {
                    int hotkeyType = (int)hotKey1 & (int)value;
                    if (hotkeyType > 0 && Enum.IsDefined(typeof(HotKey.KeyFlags), hotkeyType))
                    {
                        listKeySys.Add(value);
                    }
                }
            }

            if (hotKey2 > 0)
            {
                // hotKey2 is taken as a single Keys code. A value of 0 or less gives an empty list
                // rather than Keys.None.
                listKeyUser.Add(((Keys)hotKey2));
            }
        }

        /// <summary>
        /// Uses id 100 and type 1. Binds a new HotKey to the board handler, ORs the modifiers into
        /// one KeyFlags value and registers it with the first key or Keys.None. It then copies both
        /// lists into CState and saves the pair so the next InitHotKey restores it.
        /// </summary>
        public void SwitchHotKey_Board(List<HotKey.KeyFlags> listKeySys, List<Keys> listKeyUser)
        {
            hotKey = new HotKey();
            hotKey.OnHotKey += new HotKey.OnHotKeyEventHandler(HotKey_OnHotKey_Board);
            if (hotKey != null)
            {
                hotKey.UnHotKey(100);
            }
            HotKey.KeyFlags keyFlagsSys = HotKey.KeyFlags.None;
            foreach (HotKey.KeyFlags item in listKeySys)
            {
                keyFlagsSys = keyFlagsSys | item;
            }
            // Only listKeyUser[0] is used. Any further keys are still copied into CState below but
            // are neither registered nor saved.
            hotKey.RegisterHotKey(CState.windowControl.mainWindow, keyFlagsSys, listKeyUser.Count > 0 ? listKeyUser[0] : Keys.None, 100);

            // The CState lists are cleared and refilled rather than replaced, so any reference to
            // these list objects held elsewhere sees the new contents.
            CState.listKeySys.Clear();
            CState.listKeyUser.Clear();
            foreach (HotKey.KeyFlags item in listKeySys)
            {
                CState.listKeySys.Add(item);
            }
            foreach (Keys item in listKeyUser)
            {
                CState.listKeyUser.Add(item);
            }

            // The sum equals the OR above when the flags are distinct single bits; for example,
            // Ctrl plus Alt gives the same number either way. That sum is saved as the type 1
            // ControlKey.
            int hotkey1 = 0;
            foreach (HotKey.KeyFlags item in listKeySys)
            {
                hotkey1 += (int)item;
            }
            // Key code 0 is saved when no key was given, and GetHotKeyList reads it back as an
            // empty key list.
            ModelHotKey newHotKey = CState.appData.appHotKeyData.GetNewHotKey(1, hotkey1, listKeyUser.Count > 0 ? ((int)listKeyUser[0]) : 0);
            CState.appData.appHotKeyData.SaveOrUpdateHotKey(newHotKey);
        }

        /// <summary>
        /// Same steps as SwitchHotKey_Board, using id 500, type 5 and the CState ...Voice lists.
        /// </summary>
        public void SwitchHotKey_VoiceTodo(List<HotKey.KeyFlags> listKeySys, List<Keys> listKeyUser)
        {
            hotKey = new HotKey();
            hotKey.OnHotKey += new HotKey.OnHotKeyEventHandler(HotKey_OnHotKey_VoiceTodo);
            if (hotKey != null)
            {
                hotKey.UnHotKey(500);
            }
            HotKey.KeyFlags keyFlagsSys = HotKey.KeyFlags.None;
            foreach (HotKey.KeyFlags item in listKeySys)
            {
                keyFlagsSys = keyFlagsSys | item;
            }
            hotKey.RegisterHotKey(CState.windowControl.mainWindow, keyFlagsSys, listKeyUser.Count > 0 ? listKeyUser[0] : Keys.None, 500);

            CState.listKeySysVoice.Clear();
            CState.listKeyUserVoice.Clear();
            foreach (HotKey.KeyFlags item in listKeySys)
            {
                CState.listKeySysVoice.Add(item);
            }
            foreach (Keys item in listKeyUser)
            {
                CState.listKeyUserVoice.Add(item);
            }

            int hotkey1 = 0;
            foreach (HotKey.KeyFlags item in listKeySys)
            {
                hotkey1 += (int)item;
            }
            ModelHotKey newHotKey = CState.appData.appHotKeyData.GetNewHotKey(5, hotkey1, listKeyUser.Count > 0 ? ((int)listKeyUser[0]) : 0);
            CState.appData.appHotKeyData.SaveOrUpdateHotKey(newHotKey);
        }

        /// <summary>
        /// Same steps as SwitchHotKey_Board, using id 200, type 2 and the CState ...New lists.
        /// </summary>
        public void SwitchHotKey_NewTodo(List<HotKey.KeyFlags> listKeySys, List<Keys> listKeyUser)
        {
            hotKey = new HotKey();
            hotKey.OnHotKey += new HotKey.OnHotKeyEventHandler(HotKey_OnHotKey_NewTodo);
            if (hotKey != null)
            {
                hotKey.UnHotKey(200);
            }
            HotKey.KeyFlags keyFlagsSys = HotKey.KeyFlags.None;
            foreach (HotKey.KeyFlags item in listKeySys)
            {
                keyFlagsSys = keyFlagsSys | item;
            }
            hotKey.RegisterHotKey(CState.windowControl.mainWindow, keyFlagsSys, listKeyUser.Count > 0 ? listKeyUser[0] : Keys.None, 200);

            CState.listKeySysNew.Clear();
            CState.listKeyUserNew.Clear();
            foreach (HotKey.KeyFlags item in listKeySys)
            {
                CState.listKeySysNew.Add(item);
            }
            foreach (Keys item in listKeyUser)
            {
                CState.listKeyUserNew.Add(item);
            }

            int hotkey1 = 0;
            foreach (HotKey.KeyFlags item in listKeySys)
            {
                hotkey1 += (int)item;
            }
            ModelHotKey newHotKey = CState.appData.appHotKeyData.GetNewHotKey(2, hotkey1, listKeyUser.Count > 0 ? ((int)listKeyUser[0]) : 0);
            CState.appData.appHotKeyData.SaveOrUpdateHotKey(newHotKey);
        }

        /// <summary>
        /// Same steps as SwitchHotKey_Board, using id 300, type 3 and the CState ...Lock lists.
        /// </summary>
        public void SwitchHotKey_Lock(List<HotKey.KeyFlags> listKeySys, List<Keys> listKeyUser)
        {
            hotKey = new HotKey();
            hotKey.OnHotKey += new HotKey.OnHotKeyEventHandler(HotKey_OnHotKey_Lock);
            if (hotKey != null)
            {
                hotKey.UnHotKey(300);
            }
            HotKey.KeyFlags keyFlagsSys = HotKey.KeyFlags.None;
            foreach (HotKey.KeyFlags item in listKeySys)
            {
                keyFlagsSys = keyFlagsSys | item;
            }
            hotKey.RegisterHotKey(CState.windowControl.mainWindow, keyFlagsSys, listKeyUser.Count > 0 ? listKeyUser[0] : Keys.None, 300);

            CState.listKeySysLock.Clear();
            CState.listKeyUserLock.Clear();
            foreach (HotKey.KeyFlags item in listKeySys)
            {
                CState.listKeySysLock.Add(item);
            }
            foreach (Keys item in listKeyUser)
            {
                CState.listKeyUserLock.Add(item);
            }

            int hotkey1 = 0;
            foreach (HotKey.KeyFlags item in listKeySys)
            {
                hotkey1 += (int)item;
            }
            ModelHotKey newHotKey = CState.appData.appHotKeyData.GetNewHotKey(3, hotkey1, listKeyUser.Count > 0 ? ((int)listKeyUser[0]) : 0);
            CState.appData.appHotKeyData.SaveOrUpdateHotKey(newHotKey);
        }

        /// <summary>
        /// Same steps as SwitchHotKey_Board, using id 400, type 4 and the CState ...Sync lists.
        /// </summary>
        public void SwitchHotKey_Sync(List<HotKey.KeyFlags> listKeySys, List<Keys> listKeyUser)
        {
            hotKey = new HotKey();
            hotKey.OnHotKey += new HotKey.OnHotKeyEventHandler(HotKey_OnHotKey_Sync);
            if (hotKey != null)
            {
                hotKey.UnHotKey(400);
            }
            HotKey.KeyFlags keyFlagsSys = HotKey.KeyFlags.None;
            foreach (HotKey.KeyFlags item in listKeySys)
            {
                keyFlagsSys = keyFlagsSys | item;
            }
            hotKey.RegisterHotKey(CState.windowControl.mainWindow, keyFlagsSys, listKeyUser.Count > 0 ? listKeyUser[0] : Keys.None, 400);

            CState.listKeySysSync.Clear();
            CState.listKeyUserSync.Clear();
            foreach (HotKey.KeyFlags item in listKeySys)
            {
                CState.listKeySysSync.Add(item);
            }
            foreach (Keys item in listKeyUser)
            {
                CState.listKeyUserSync.Add(item);
            }

            int hotkey1 = 0;
            foreach (HotKey.KeyFlags item in listKeySys)
            {
                hotkey1 += (int)item;
            }
            ModelHotKey newHotKey = CState.appData.appHotKeyData.GetNewHotKey(4, hotkey1, listKeyUser.Count > 0 ? ((int)listKeyUser[0]) : 0);
            CState.appData.appHotKeyData.SaveOrUpdateHotKey(newHotKey);
        }



        void HotKey_OnHotKey_Board()
        {
            // The getters give true for a hidden (or absent) board: when both are hidden they are
            // shown; in every other case both are hidden. The plugin boards toggle on their own
            // state, independent of this.
            bool canlendar = CState.windowControl.GetWinCanlendarVisibility();
            bool wether = CState.windowControl.GetWinWeatherVisibility();

            if (canlendar && wether)
            {
                CState.windowControl.SetWinCanlendarVisibility(Visibility.Visible);
                CState.windowControl.SetWinWeatherVisibility(Visibility.Visible);
            }
            else
            {
                CState.windowControl.SetWinCanlendarVisibility(Visibility.Hidden);
                CState.windowControl.SetWinWeatherVisibility(Visibility.Hidden);
            }

            if (CState.windowControl.IsPluginVisibility())
            {
                CState.windowControl.SetPluginVisibility(Visibility.Hidden);
            }
            else
            {
                CState.windowControl.SetPluginVisibility(Visibility.Visible);
            }

            CState.windowControl.UpdateWinviewTopmost();
        }

        void HotKey_OnHotKey_VoiceTodo()
        {
        }
        /// <summary>
        /// Keeps at most one new-item window. If one is visible the press does nothing; a hidden
        /// one is reused and shown again; otherwise a new one is created.
        /// </summary>
        void HotKey_OnHotKey_NewTodo()
        {
            if (winMainItem == null)
            {
                winMainItem = new WinMainItem();
            }
            else if (winMainItem != null && winMainItem.IsVisible)
            {
                return;
            }


            // Clearing the field on close lets the next press construct a new window, because a
            // closed WPF window cannot be shown again.
            winMainItem.Closed += (o1, e1) =>
            {
                winMainItem = null;
            };
            winMainItem.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // InitDefault runs before Show on every open, whether the window is reused or new.
            winMainItem.InitDefault();

            winMainItem.Show();
            winMainItem.Activate();
        }
        /// <summary>
        /// Counts the plugins that have pageLock set. Only when every plugin, the calendar board
        /// and the weather board all report locked does it unlock the two boards; otherwise it
        /// locks whichever of the two is not locked yet. With no plugins the count 0 equals Count
        /// 0, so the choice rests on the two boards alone.
        /// </summary>
        void HotKey_OnHotKey_Lock()
        {
            int pageLocked = 0;
            foreach (var item in CState.windowControl.dicPlugin)
            {
                if (item.Value.pageLock)
                {
                    pageLocked++;
                }
            }
            bool pluginAllLock = pageLocked == CState.windowControl.dicPlugin.Count;//插件全部透明
            bool res1 = CState.windowControl.GetWinCanlendarLockStatus();//日历视图看板透明
            bool res2 = CState.windowControl.GetWinWeatherLockStatus();//桌面天气看板透明

            if (pluginAllLock && res1 && res2)//插件全部透明 并且 is日历视图看板透明 并且 is桌面天气看板透明
            {
                foreach (var item in CState.windowControl.dicPlugin)
                {
                    // In this branch LockBoard is called while each plugin's pageLock is still
                    // true.
                    item.Value.LockBoard();
                }
                CState.windowControl.UnLockWinCanlendar();
                CState.windowControl.UnLockWinWeather();
            }
            else
            {
                foreach (var item in CState.windowControl.dicPlugin)
                {
                    // Here pageLock is forced to false first, so every plugin enters LockBoard
                    // from the same state, whatever it held before.
                    item.Value.pageLock = false;
                    item.Value.LockBoard();
                }
                if (CState.windowControl.IsLockWinCanlendar == false)
                {
                    CState.windowControl.LockWinCanlendar();
                }
                if (CState.windowControl.IsLockWinWeather == false)
                {
                    CState.windowControl.LockWinWeather();
                }

            }
        }
        /// <summary>
        /// Sync starts only when the login is valid; otherwise the press is ignored.
        /// </summary>
        void HotKey_OnHotKey_Sync()
        {
            if (CState.loginShare.IsValid())
            {
                CState.syncServerData.StartSyncData(false, false);
            }
        }

        /// <summary>
        /// Modifiers always come out in the order Ctrl, Shift, Alt, Win, whatever the list order,
        /// joined by "+" and followed by the first key as text from KeyCodeToStr. Example: [Alt,
        /// Ctrl] with key A gives "Ctrl+Alt+" and then the text for A. Two empty lists give the
        /// HotKeyDefaultText resource instead.
        /// </summary>
        public string GetHotKeyText(List<HotKey.KeyFlags> listKeySys, List<Keys> listKeyUser)
        {
            StringBuilder sb = new StringBuilder();
            if (listKeySys.Contains(HotKey.KeyFlags.Ctrl))
            {
                if (sb.Length > 0)
                {
                    sb.Append("+");
                }
                sb.Append(HotKey.KeyFlags.Ctrl.ToString());
            }
            if (listKeySys.Contains(HotKey.KeyFlags.Shift))
            {
                if (sb.Length > 0)
                {
                    sb.Append("+");
                }
                sb.Append(HotKey.KeyFlags.Shift.ToString());
            }
            if (listKeySys.Contains(HotKey.KeyFlags.Alt))
            {
                if (sb.Length > 0)
                {
                    sb.Append("+");
                }
                sb.Append(HotKey.KeyFlags.Alt.ToString());
            }
            if (listKeySys.Contains(HotKey.KeyFlags.Win))
            {
                if (sb.Length > 0)
                {
                    sb.Append("+");
                }
                sb.Append(HotKey.KeyFlags.Win.ToString());
            }
            if (listKeyUser.Count > 0)
            {
                if (sb.Length > 0)
                {
                    sb.Append("+");
                }
                sb.Append(Helper.User32Helper.KeyCodeToStr(listKeyUser[0]));
            }
            if (listKeySys.Count == 0 && listKeyUser.Count == 0)
            {
                sb.Append(ResourceUtils.GetResource("HotKeyDefaultText"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns true when the shortcut differs. Modifiers are compared by the sum of their
        /// values and keys by the first element only, and a key on one side but not the other
        /// counts as a change. Example: equal modifiers with key F on both sides gives false; key F
        /// against an empty new list gives true.
        /// </summary>
        public bool JudgeHotKeyChange(List<HotKey.KeyFlags> stateListKeySys, List<Keys> stateListKeyUser, List<HotKey.KeyFlags> newListKeySys, List<Keys> newListKeyUser)
        {
            bool ret = false;
            int keyFlags1 = 0;
            int keyFlags2 = 0;
            foreach (HotKey.KeyFlags item in newListKeySys)
            {
                keyFlags1 += (int)item;
            }
            foreach (HotKey.KeyFlags item in stateListKeySys)
            {
                keyFlags2 += (int)item;
            }
            if (keyFlags2 == keyFlags1)
            {
                if (newListKeyUser.Count == 0 && stateListKeyUser.Count == 0)
                {
                    ret = false;
                }
                else if (newListKeyUser.Count > 0 && stateListKeyUser.Count > 0)
                {
                    if (newListKeyUser[0] == stateListKeyUser[0])
                    {
                        ret = false;
                    }
                    else
                    {
                        ret = true;
                    }
                }
                else
                {
                    ret = true;
                }
            }
            else
            {
                ret = true;
            }
            return ret;
        }
    }
}
