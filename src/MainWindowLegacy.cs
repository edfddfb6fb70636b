using System.Collections.Generic;
using System.Windows.Forms;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.View;

namespace LorroRix
{
    /// <summary>
    /// The members the older windows (frmSetting, frmShortCut, wincalendartag, uMask) call on
    /// their main window. Each one hands the job to the part of the app that does it now.
    /// </summary>
    public partial class MainWindow
    {
        // The open older settings window (frmSetting), which clears it when it closes.
        public static System.Windows.Window frmSetting;

        public HotKey hotKey
        {
            get { return CState.hotKeyTask.hotKey; }
        }

        public Dictionary<string, ModelTag> listBingObsTag
        {
            get { return CState.appData.listBingObsTag; }
        }

        public Dictionary<string, ModelList> dicModelListAll
        {
            get { return CState.appData.dicModelListAll; }
        }

        public Dictionary<string, ModelBoardSetting> dicBoardSetting
        {
            get { return CState.appData.dicBoardSetting; }
        }

        // Layer of every board; frmSetting reads it back from "Form"/"lType".
        public void SetFormStyle(ETypeLayer typeLayer)
        {
            CState.ini.IniWriteInt("Form", "lType", (int)typeLayer);
            CState.windowControl.ChangeAllWinMode((int)typeLayer);
        }

        // The boards have no skins of their own; the choice is kept where frmSetting reads it ("Form"/"fType").
        public void SetFormStyle(ETypeForm typeForm)
        {
            CState.ini.IniWriteInt("Form", "fType", (int)typeForm);
        }

        public void SwitchHotKey(List<HotKey.KeyFlags> listKeySys, List<Keys> listKeyUser)
        {
            CState.hotKeyTask.SwitchHotKey_Board(listKeySys, listKeyUser);
        }

        // True when the user is signed out afterwards (false when the confirmation was cancelled).
        public bool ExitUser()
        {
            LoginSystem.ExitUser();
            return !CState.loginShare.IsValid();
        }

        public void StartBwTodo(bool isFirstSync)
        {
            CState.syncServerData.StartSyncData(false, isFirstSync);
        }

        // Redraws the boards' to-do items after a font change.
        public void SetFontRefresh()
        {
            CState.windowControl.RefreshPluginTodoList();
        }

        public void SetMargin(int margin)
        {
            CState.fontMargin = margin;
        }

        public void SetCalendarBoardMonthView()
        {
            CState.windowControl.UpdateWinCalenderBoardData();
        }

        public void setCalendarBoardWeekView()
        {
            CState.windowControl.UpdateWinCalenderBoardData();
        }

        public void RefreshMask()
        {
            CState.windowControl.UpdateMemberMask();
        }

        // The account row reads the sign-in state itself.
        public void SetStateLoginOrNot(bool isLogin)
        {
            CState.windowControl.UpdateLoginStatus();
        }

        public void SetAutoRun(bool isAutoRun)
        {
            new AutoRun().SetMeAutoStart(isAutoRun);
            CState.is_start_up = isAutoRun;
        }

        public void ShowText(string text)
        {
            new WinMessage(text).ShowDialog();
        }
    }
}
