namespace LorroRix.EnumClass
{
    /// <summary>
    /// API version path segment; ApiBase writes the member name into the URL, none leaves it out.
    /// </summary>
    public enum EVersion
    {
        none,
        v5,
    }

    /// <summary>
    /// Class path segment of a server call (the member name is the segment); none leaves it out.
    /// </summary>
    public enum EClass
    {
        none,
        board,
        calendar,
        crash,
        events,
        holiday,
        list,
        login_auth,
        memo,
        note,
        notice,
        pay,
        plan,
        programme,
        tag,
        user,
        version,
        weather,
    }

    /// <summary>
    /// Method path segment of a server call, written after /secret/ as the member name.
    /// </summary>
    public enum EMethod
    {
        none,
        add_order,
        bind,
        check,
        check_token,
        conversation,
        create,
        customerService,
        delete,
        done,
        @get,
        getByType,
        getCompress,
        getlist,
        getlistByCompress,
        getlistById,
        getnow,
        list,
        login,
        order_list,
        order_reward_list,
        product_list,
        queryOrder,
        queryboardsort,
        recommend,
        recover,
        refundOrder,
        register_days,
        server_time,
        stick,
        submit,
        sync_all,
        sync_type,
        syncbyid,
        unbind,
        unified_order,
        update,
        updateboardsort,
        vip_days,
        activity_status,
    }

    /// <summary>
    /// Kind of change a *Obj wrapper in ModelLogin carries.
    /// </summary>
    public enum EUpdateStatus
    {
        none,
        add,
        update,
        delete,
    }
}
