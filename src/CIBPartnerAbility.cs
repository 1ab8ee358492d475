/*
 * Loads CSV rows that pair a partner kind with an item it can make, its productivity and its unit
 * price. CIBPartnerAbilityManager keeps them in CSV order and looks them up by partner, or by
 * partner and item.
 */
using System.Collections.Generic;
using csv;

/// 新入社員が製作できるアイテムのデータ構造
public class CIBPartnerAbility
{
    public IBPARTNER partner;
    public int item_id;         // 製作できる商材のアイテムID
    public float productibity;  // 製作できる商材の生産力
    public int unit_price;      // 雇用価格はこちらに含まれる

    /// <summary>
    /// Resolves through the global item table, so it returns null when item_id has no loaded item.
    /// </summary>
    public CIBItemData itemdata() { return IBData.item.item(item_id); }
    /// <summary>
    /// Linear cost; for example, a unit price of 200 and a count of 3 gives 600.
    /// </summary>
    public int price(int count) { return unit_price * count; }
}

/// 新入社員が製作できるアイテムのデータを管理する
public class CIBPartnerAbilityManager
{
    List<CIBPartnerAbility> abis = new List<CIBPartnerAbility>();
    
    public CIBPartnerAbilityManager() {}

    //-------------------
    // データを登録する
    //-------------------
    public void init(string csvcontent)
    {
        abis.Clear();
        CCSVReader csv = new CCSVReader();
        csv.init();
        csv.load_csv(csvcontent);
        for (int r = 0; r < csv.num_row(); r++) {
            // Rows with no first cell are skipped. A partner name that is not one of the three
            // exact strings also skips the row.
            if (csv.out_of_range(0, r)) { continue; }
            
            CIBPartnerAbility abi = new CIBPartnerAbility();
            if (csv.cell(0, r) == "rookie") {
                abi.partner = IBPARTNER.rookie;
            }
            else if (csv.cell(0, r) == "swiftrunner") {
                abi.partner = IBPARTNER.swiftrunner;
            }
            else if (csv.cell(0, r) == "exsergeant") {
                abi.partner = IBPARTNER.ex_sergeant;
            }
            else { continue; }

            abi.item_id = csv.si_cell(1, r, -1);
            abi.productibity = csv.sf_cell(2, r, 0.0f);
            abi.unit_price = csv.si_cell(3, r, -1);

            abis.Add(abi);
        }
    }
    
    //-----------------
    // データを返答する
    //-----------------
    public List<CIBPartnerAbility> get_ability(IBPARTNER partner)
    {
        // Builds a new list on each call, in CSV order; it is empty when the partner has no rows.
        List<CIBPartnerAbility> r = new List<CIBPartnerAbility>();

        for (int i = 0; i < abis.Count; i++)
        {
            if (abis[i].partner == partner) {
                r.Add(abis[i]);
            }
        }

        return r;
    }

    public int count_partner_ability() {
        return abis.Count;
    }
    
    public CIBPartnerAbility partner_ability(int index) {
        return abis[index];
    }

    /// <summary>
    /// Returns the first row matching both partner and item id, or null.
    /// </summary>
    public CIBPartnerAbility partner_ability(IBPARTNER partner, int item_id) {
        for (int i=0; i<abis.Count; i++) {
            if (abis[i].partner == partner && abis[i].item_id == item_id) {
                return abis[i];
            }
        }

        return null;
    }
}
