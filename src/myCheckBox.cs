using LorroRix.ViewCtrl;

namespace LorroRix
{
    /// <summary>
    /// The older windows' check box (frmSetting, fSettingProxy) is the app's uCheckBox.
    /// </summary>
    public class myCheckBox : uCheckBox
    {
    }
}
