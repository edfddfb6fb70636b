namespace LorroRix.EnumClass
{
    /// <summary>
    /// Shares its name with the ETypeLogin in the LorroRix namespace; which one a file sees depends
    /// on its using directives.
    /// </summary>
    public enum ETypeLogin
    {
        mail,
        google,
        facebook,
        weixin,
        qq,
    }
}
