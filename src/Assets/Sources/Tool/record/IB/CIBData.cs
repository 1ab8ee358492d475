/*
 * Bundles a message code with three untyped parameters in SMsgData, whose int helpers convert a
 * parameter on each read. IBData holds one shared static instance per data manager, created when
 * the class is first used, so every caller reaches the same item, map, character, object, mission,
 * partner ability and resume data.
 */
using System;

//インベジョネサガージョンシステムで使用するデータ

#region System
struct SMsgData
{
    public EIBMessage message;
    public object param1;
    public object param2;
    public object param3;
    public SMsgData(EIBMessage msg, object p1, object p2, object p3)
    {
        this.message = msg;
        this.param1 = p1;
        this.param2 = p2;
        this.param3 = p3;
    }
    /// <summary>
    /// Convert.ToInt32 turns null into 0, rounds a double to the nearest even integer (2.5 gives
    /// 2), and throws for non-numeric strings or values outside the int range.
    /// </summary>
    public int param1_int()
    {
        return System.Convert.ToInt32(param1);
    }
    public int param2_int()
    {
        return System.Convert.ToInt32(param2);
    }
    public int param3_int()
    {
        return System.Convert.ToInt32(param3);
    }
}
#endregion

public static class IBData
{
    #region items
    static public CIBItemDataManager item = new CIBItemDataManager();
    #endregion
    
    #region map

    /// <summary>
    /// マップ
    /// </summary>
    static public CMapDataManager map = new CMapDataManager();

    #endregion
    #region character

    /// <summary>
    /// キャラクター
    /// </summary>
    static public CCharacterDataManager character = new CCharacterDataManager();

    #endregion    
    #region object

    /// <summary>
    /// オブジェクト
    /// </summary>
    static public CIBObjectDataManager obj = new CIBObjectDataManager();

    #endregion
    #region mission

    /// <summary>
    /// ミッション
    /// </summary>
    static public CIBMissionDataManager mission = new CIBMissionDataManager();

    #endregion

    #region partnerabilty

    /// <summary>
    /// 相方の特技
    /// </summary>
    static public CIBPartnerAbilityManager partnerability = new CIBPartnerAbilityManager();

    #endregion

    #region resume

    /// <summary>
    /// シュレディンガー
    /// </summary>
    static public CIBResumeDataManager resume = new CIBResumeDataManager();

    #endregion
}
