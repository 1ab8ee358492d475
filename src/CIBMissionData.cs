/*
 * Loads mission definitions from CSV rows into CIBMissionData objects. It then builds a count
 * table per client, level and level-up flag. pop_mission uses that table to draw a random matching
 * mission by walking the list to the nth match. Level and level-up are packed into one CSV column,
 * and the reward and term are linear in the item count.
 */
using System.Collections.Generic;
using UnityEngine;
using csv;
using csvdictionary;

// 依頼情報の定数クラス
public static class IBMISSION {
    /// <summary>
    /// Bounds of the missionnums table. Clients 0 to num_client-1 and levels 0 to max_level
    /// inclusive are counted.
    /// </summary>
    public static int num_client = 5;           // 依頼者の数
    public static int max_level = 3;            // 依頼の最大レベル
}

/// 依頼情報　システムクラス
public class CIBMissionData
{
    private int id;                     // 依頼ID
    private IBCLIENT cid;               // 依頼者ID
    private IBCLIENT cidhalt1;          // 依頼者増加先１
    private IBCLIENT cidhalt2;          // 依頼者増加先２
    private int lv;                     // レベル
    private bool lvup;                  // 達成でレベルアップ　trueなら要達成数多い
    private int itemid;                 // 要求アイテムID
    private int itemnummin;             // 要求アイテム数（下限）
    private int itemnummax;             // 要求アイテム数（上限）
    private int unitreward;             // 報酬単価
    private float unitterm;             // 日数単価
    private int appcid;                 // あまりのアイテムを持つキャラのキャラID
    private string cmnt;                // 依頼コメント
    private string ocmnt;               // 次の脱却指示コメント
    
    /// コンストラクタ
    public CIBMissionData() {}

    /// 指定行とCSVオブジェクトから、依頼情報を生成する
    public void init(CCSVReader csv, int index)
    {
        id          = csv.si_cell(0,index,-1);
        cid         = (IBCLIENT)csv.si_cell(1, index, -1);
        cidhalt1    = (IBCLIENT)csv.si_cell(2, index, -1);
        cidhalt2    = (IBCLIENT)csv.si_cell(3, index, -1);
        // Column 4 packs two values: the tens give the level and a nonzero units digit sets lvup.
        // For example, 21 gives level 2 with lvup true, and 30 gives level 3 with lvup false.
        lv          = csv.si_cell(4, index, -1) / 10;
        lvup        = ((csv.si_cell(4, index, -1) % 10) != 0);

        itemid      = csv.si_cell(5,  index, -1);
        itemnummin  = csv.si_cell(6,  index, -1);
        itemnummax  = csv.si_cell(7,  index, -1);
        unitreward  = csv.si_cell(8,  index, -1);
        unitterm    = csv.sf_cell(9,  index, 0.0f);
        appcid      = csv.si_cell(10, index, -1);
        cmnt        = CCSVDictionary.value(csv.s_cell(11, index));

        // The objection comment is looked up only when a first halt client exists; otherwise ocmnt
        // stays null.
        if (cidhalt1 != IBCLIENT.NONE) {
            ocmnt   = CCSVDictionary.value(csv.s_cell(12, index));
        }
    }

    /// 依頼IDを返す
    public int mission_id() { return id; }

    /// 依頼者IDを返す
    public global::IBCLIENT client_id() { return cid; }

    /// 依頼者増加先IDを返す
    public global::IBCLIENT halt_client1() { return cidhalt1; }
    public global::IBCLIENT halt_client2() { return cidhalt2; }
    
    /// レベルを返す
    public int level() { return lv; }

    /// trueならレベルアップ
    public bool is_levelup() { return lvup; }

    /// 依頼アイテム（アイテムID）を返す
    public int item_id() { return itemid; }

    /// 依頼アイテム数（下限）を返す
    public int item_num_min() { return itemnummin; }

    /// 依頼アイテム数（上限）を返す
    public int item_num_max() { return itemnummax; }

    /// 報酬単価を返す
    public int unit_reward() { return unitreward; }

    /// 日数単価を返す
    public float unit_term() { return unitterm; }
    
    /// 納品余りアイテムの所持キャラIDを返す
    public int appear_charid() { return appcid; }

    /// 依頼者コメントを返す
    public string comment() { return cmnt; }
    
    /// 次の脱却指示コメントを返す
    public string objection_comment() { return ocmnt; }

    /// 指定した依頼数からの報酬金額
    public int get_reward(int itemnum, bool express) {
        // Linear in the item count; for example, 4 items at a unit reward of 50 gives 200.
        return itemnum * unitreward;
    }
 
    /// 指定した依頼数からの納品日数
    public int get_term(int itemnum, bool express) {
        // A base of 3 days plus the truncated per-item term. For example, 5 items at 1.5 gives 3 +
        // (int)7.5 = 10.
        return 3 + (int)(itemnum * unitterm);
    }

    /// 依頼アイテム数を返す
    public int get_itemnum() { return IBRAND.rand(itemnummin, itemnummax, 3); }
}

///-----------------------------------------
/// 依頼情報を管理するシステムクラス
///-----------------------------------------
public class CIBMissionDataManager {
    private List<CIBMissionData> mds = new List<CIBMissionData>();
    /// <summary>
    /// Indexed [client][level][0 for no level-up, 1 for level-up] and holds how many missions in
    /// mds match that combination.
    /// </summary>
    private List<List<List<int>>> missionnums
            = new List<List<List<int>>>();   //[クライアント][レベル][レベルアップ] = 依頼数

    /// コンストラクタ
    public CIBMissionDataManager() { }

    private int count_mission(IBCLIENT client_id, int level, bool is_levelup) {

        int num = 0;
        for (int i = 0; i < mds.Count; i++) {
            if ((mds[i].client_id() == client_id)
                && (mds[i].level() == level)
                && (mds[i].is_levelup() == is_levelup)) {
                num++;
            }
        }
        return num;
    }
    /// <summary>
    /// Appends to missionnums and casts each client index to IBCLIENT. It must run after mds is
    /// filled, because the counts come from count_mission.
    /// </summary>
    private void init_missionnums() {

        for (int c = 0; c < IBMISSION.num_client; c++) {
            missionnums.Add(new List<List<int>>());
            for (int i = 0; i <= IBMISSION.max_level; i++) {
                missionnums[c].Add(new List<int>());
                missionnums[c][i].Add(count_mission((IBCLIENT)c, i, false));
                missionnums[c][i].Add(count_mission((IBCLIENT)c, i, true));
            }
        }
    }

    /// 指定したcsv.ファイルをもとに初期化する
    public void init(string missiondata_csvcontent) {

        CCSVReader csv = new CCSVReader();
        csv.init();
        csv.load_csv(missiondata_csvcontent);
        for (int i=0; i < csv.num_row(); i++)
        {
            // Rows whose id reads as 0 are skipped.
            if (0 == csv.si_cell(0, i, -1)){ continue; }

            CIBMissionData md = new CIBMissionData();
            md.init(csv, i);
            mds.Add(md);
        }
        init_missionnums();
    }

    /// 指定クライエントの指定した優先度の依頼を抽選して返す
    public CIBMissionData pop_mission(IBCLIENT client_id, int level, bool is_levelup)
    {
        // Draws n between 1 and the number of matching missions, then walks mds and decrements n
        // on each match. It returns the mission that brings n to 0. For example, with 3 matches
        // and n = 2, the second matching mission in CSV order is returned.
        int n = IBRAND.rand(1, missionnums[(int)client_id][level][(is_levelup) ? 1 : 0], 1);
        
        for (int i = 0; i < mds.Count; i++) {
            if ((mds[i].client_id() == client_id)
                && (mds[i].level() == level)
                && (mds[i].is_levelup() == is_levelup)) {
                n--;
            }
            
            if (n == 0) {
                return (mds[i]);
            }
        }

        // 見つからなかった…
        return null;
    }
    
    /// 指定した依頼情報を返す
    /// 見つからない場合はNULLを返す
    public CIBMissionData get_mission(int missionid)
    {
        // Returns the first mission with that id in CSV order, or null.
        foreach (CIBMissionData md in mds) {
            if (md.mission_id() == missionid) {
                return md;
            }
        }

        return null;
    }
}
