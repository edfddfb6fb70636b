/*
 * Login-type, window-layer and note-form enumerations in the root namespace.
 */
namespace LorroRix
{
    public enum ETypeLogin
    {
        none = 0,
        wx = 1,
        mailLogin = 2,
        mailRegister = 3    
    }
    
    /// <summary>
    /// Explicit values 0 to 8; login requests send the member name via ToString as open_type, so
    /// renaming a member changes the request.
    /// </summary>
    public enum ETypeLoginNew
    {
        none = 0,
        weixin = 1,
        qq = 2,
        facebook = 3,
        google = 4,
        mail = 5,
        huawei = 6,
        microsoft = 7,
        apple = 8,
    }
    
    //置顶层级
    public enum ETypeLayer
    {
        embed,//嵌入桌面
        normal,//无置顶              
        topmost,//多窗口置顶
        
    }

    public enum ETypeForm
    {
        Simple,//简单到达
        Transparency,//透明便签
        Note,//便签
    }
       
}
