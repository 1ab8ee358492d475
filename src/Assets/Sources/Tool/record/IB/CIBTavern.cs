/*
 * Encodes the barman's advice progress as one int, state = level*100 + index, and turns a state
 * into text keys looked up in CCSVDictionary. Level 0 is the state before any contact. Levels 1 to
 * 4 each have their own number of advice entries. get_next moves through the entries of one level
 * and wraps around without changing the level.
 */
using UnityEngine;
public static class IBTAVERN
{
    #region enum
    public static int NO_CONTACT = 0;

    public static int ADVICE1_01 = 101;
    public static int ADVICE1_02 = 102;
    public static int ADVICE1_03 = 103;
    public static int ADVICE1_04 = 104;
    public static int ADVICE1_05 = 105;
    public static int ADVICE1_06 = 106;
    public static int ADVICE2_01 = 201;
    public static int ADVICE2_02 = 202;
    public static int ADVICE2_03 = 203;
    public static int ADVICE2_04 = 204;
    public static int ADVICE2_05 = 205;
    public static int ADVICE2_06 = 206;
    public static int ADVICE3_01 = 301;
    public static int ADVICE3_02 = 302;
    public static int ADVICE3_03 = 303;
    public static int ADVICE3_04 = 304;
    public static int ADVICE3_05 = 305;
    public static int ADVICE3_06 = 306;
    public static int ADVICE4_01 = 401;
    public static int ADVICE4_02 = 402;

    /// <summary>
    /// Wrap points used by get_advice_level_count and so by get_next.
    /// </summary>
    public static int ADVICE1_COUNT = 7;
    public static int ADVICE2_COUNT = 7;
    public static int ADVICE3_COUNT = 6;
    public static int ADVICE4_COUNT = 2;
    #endregion

    #region 文字列←状態

    /// <summary>
    /// アドバイスレベルを取得する
    /// </summary>
    /// <param name="state"></param>
    /// <returns></returns>
    public static int get_advice_level(int state)
    {
        // Integer division, so 305 gives level 3.
        return state / 100;
    }
    /// <summary>
    /// アドバイスレベル毎のサイズを取得する
    /// </summary>
    /// <param name="state"></param>
    /// <returns></returns>
    public static int get_advice_level_count(int state)
    {
        // Level 0 and any level outside 1 to 4 count as 1.
        switch (get_advice_level(state))
        {
            case 0:
                return 1;
            case 1:
                return ADVICE1_COUNT;
            case 2:
                return ADVICE2_COUNT;
            case 3:
                return ADVICE3_COUNT;
            case 4:
                return ADVICE4_COUNT;
        }
        return 1;
    }
    /// <summary>
    /// アドバイスレベルからインデックスを取得する
    /// </summary>
    /// <param name="state"></param>
    /// <returns></returns>
    public static int get_advice_index(int state)
    {
        // The remainder, so 305 gives index 5.
        return state % 100;
    }
    /// <summary>
    /// アドバイスレベルとインデックスを生成する
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public static int get_advice_state(int level, int index)
    {
        return level * 100 + index;
    }
    public static int get_next(int state)
    {
        int index = get_advice_index(state);
        int count = get_advice_level_count(state);
        int level = get_advice_level(state);               

        // Moves to the next index and wraps to 1 after the last one, through (index % count) + 1:
        // 305 with count 6 gives 306, and 306 gives (6 % 6) + 1 = 1, that is 301. State 0 gives 0
        // % 1 + 1, which is 1.
        return get_advice_state(level, (index % (count)) + 1);
    }

    /// <summary>
    /// アドバイスの文字列キーを取得する
    /// </summary>
    /// <param name="state"></param>
    /// <returns></returns>
    public static string get_advice_key(int state)
    {
        int index = get_advice_index(state);
        int level = get_advice_level(state);

        // Level 0 has no advice text, so its key is the empty string.
        if (level == 0)
            return string.Empty;

        // The index is padded to two digits: 203 becomes subcontractor_barman_advice2_03.
        return string.Format("subcontractor_barman_advice{0}_{1:00}", level, index);
    }

    /// <summary>
    /// アドバイスの文字列を取得する
    /// </summary>
    /// <param name="state"></param>
    /// <returns></returns>
    public static string get_advice(int state)
    {
        
        string key = get_advice_key(state);
        return csvdictionary.CCSVDictionary.value(key);
    }

    /// <summary>
    /// バーマン挨拶の文字列キーを取得
    /// </summary>
    /// <param name="state"></param>
    /// <returns></returns>
    public static string get_greeting_key(int state)
    {
        int level = get_advice_level(state);
        // Level 0 gets the first greeting, level 4 the last, and levels 1 to 3 share one greeting;
        // any other level returns an empty key.
        switch (level)
        {
            case 0:
                return "subcontractor_barman_greeting_first";
            case 1:
            case 2:
            case 3:
                return "subcontractor_barman_greeting";
            case 4:
                return "subcontractor_barman_greeting_last";
        }

        return string.Empty;
    }
    /// <summary>
    /// バーマン挨拶の文字列キーを取得し、CSVから対応するデータを返す
    /// </summary>
    /// <param name="state"></param>
    /// <returns></returns>
    public static string get_greeting(int state)
    {
        string key = get_greeting_key(state);
        return csvdictionary.CCSVDictionary.value(key);
    }

    #endregion
}
