/*
 * Turns item CSV rows into item definitions, choosing a subclass from the tens digit of the type
 * column. The base init reads the common columns and pulls name and outline from CCSVDictionary.
 * Each subclass then reads its own columns from 6 onward and overrides the type predicates.
 * CIBItemDataManager parses a whole CSV, keys items by id and tracks the highest id. The static
 * helpers compute delivery days from productivity, and an order price that subtracts material
 * prices looked up through IBData.item.
 */
using System.Collections.Generic;
using csv;
using csvdictionary;

// アイテムの基本情報
public class CIBItemData
{
    private int id;
    private string name;
    private int type;
    private int img;
    private int prc;
    private int times;

    /// <summary>
    /// Defaults to true in the base init. Weapon, shield and book override it to false after
    /// calling base.init.
    /// </summary>
    protected bool bandlable;   // trueなら売れる
    /// <summary>
    /// -1 means no material. item_order_price prices any material whose lookup returns null at 0.
    /// </summary>
    protected int mat1;         // 材料アイテム1 (-1はなし)
    protected int mat2;         // 材料アイテム2 (-1はなし)
    private string outline;

    /// コンストラクタ
    public CIBItemData() { }
    
    /// 指定行とCSVオブジェクトから、アイテム情報を生成する
    public virtual void init(CCSVReader csv, int row) {
        // アイテムID, (名前), アイテムタイプ, 画像ID, 価格, 鑑定回数
        id = csv.si_cell(0, row, -1);
        type = csv.si_cell(2, row, -1);
        img = csv.si_cell(3, row, -1);
        prc = csv.si_cell(4, row, -1);
        times = csv.si_cell(5, row, -1);

        bandlable = true;
        mat1 = mat2 = -1;

        name = CCSVDictionary.value("item_name_" + id.ToString());
        outline = CCSVDictionary.value("item_outline_" + id.ToString());
    }

    /// アイテムID
    public int item_id() { return id; }

    /// アイテム名
    public string item_name() { return name; }

    /// アイテムタイプ
    public int item_type() { return type; }

    /// 画像ID
    public int item_image() { return img; }

    /// 価格
    public int item_price() { return prc; }

    /// 鑑定回数
    public int item_times() { return times; }

    /// 返品可能なアイテムか？
    public bool item_bandable() { return bandlable; }

    /// 作成に必要な素材１
    public int item_material1_itemid() { return mat1; }

    /// 作成に必要な素材２
    public int item_material2_itemid() { return mat2; }

    public string item_outline() { return outline; }

    /// 画像ファイル名
    public string item_imagefile() {
        // Every item shares the same image sheet name, which is also what the manager returns.
        return "dropitem";
    }

    /// 種別＞＞装備品か？
    public virtual bool is_type_weapon() { return false; }
    public virtual bool is_mineable() { return false; }
    public virtual bool is_cuttable() { return false; }

    /// 種別＞＞盾か？
    public virtual bool is_type_shield() { return false; }

    /// 種別＞＞スキルブックか？
    public virtual bool is_type_book() { return false; }

    /// 種別＞回復アイテムか?
    public virtual bool is_type_herb() { return false; }

    /// 種別＞＞強化アイテムか?
    public virtual bool is_type_tonic() { return false; }

    /// 種別＞＞配置アイテムか?
    public virtual bool is_type_object() { return false; }
    
    /// 種別＞＞雑貨か？
    public virtual bool is_type_misc() { return true; }

    /// 生産可能ならTRUE
    public virtual bool is_productable() { return false; }

    /// 生産力
    public virtual int item_productivity() { return 0; }

    /// 納品日数を返す
    public int item_deliver_days(int count) {
        // Uses this item's own productivity; it is 0 in the base class and in CIBObjectItemData.
        return item_deliver_days(item_productivity(), count); 
    }
    
    /// 発注量を返す
    public int item_order_price(int count) {
        // Uses this item's price and its two material ids as loaded from the CSV.
        return item_order_price(item_price(), count, mat1, mat2);
    }

    /// 静的メソッド
    /// 指定した生産力をもつ職員が作る納品日数を返す
    public static int item_deliver_days(float item_productivity, int count) {
        // A ceiling division done in float. With productivity 3: count 9 gives 9 % 3 == 0, so 3;
        // count 10 gives (int)(3.33 + 1.0) = 4.
        if ((count % item_productivity) == 0) {
            return (int)(count / item_productivity);
        }
        return (int)(count / item_productivity + 1.0f);
    }
    /// 静的メソッド
    /// 指定した商品ボリューム数から発注量を返す
    public static int item_order_price(int price, int count, int material1 = -1, int material2 = -1) {
        int m1p = 0;
        int m2p = 0;
        CIBItemData itemdata;
        
        itemdata = IBData.item.item(material1);
        if (itemdata != null) {
            m1p = itemdata.item_price();
        }
        itemdata = IBData.item.item(material2);
        if (itemdata != null) {
            m2p = itemdata.item_price();
        }
        
        // The material prices are taken out of the unit price before multiplying. With price 100,
        // materials 30 and 20 and count 5, the result is (100-30-20)*5 = 250. It goes negative
        // when the materials cost more than the price.
        return (price - m1p - m2p) * count;
    }

    /// 静的メソッド
    /// アイテムインスタンスを勝手に生成して返す
    public static CIBItemData get_instance(CCSVReader csv, int row) {
        CIBItemData data;
        // Integer division keeps the tens digit: type 23 gives 2, so a book. A missing type cell
        // reads as -1, and -1/10 is 0 in C#, so it selects CIBWeaponData.
        int btype = csv.si_cell(2, row, -1) / 10;
        switch (btype) {
        case 0: data = new CIBWeaponData(); break;
        case 1: data = new CIBShieldData(); break;
        case 2: data = new CIBBookData(); break;
        case 3: data = new CIBHerbData(); break;
        case 4: data = new CIBTonicData(); break;
        case 6: data = new CIBObjectItemData(); break;
        default:data = new CIBItemData(); break;
        }
        
        // init is virtual, so calling it after choosing the subclass lets the subclass read its
        // extra columns.
        data.init(csv, row);
        return data;
    }
}

/// 武器
public class CIBWeaponData : CIBItemData {
    private int eqpicon_index;
    private int eqpimg_index;
    private int ap;
    private int prod;

    public CIBWeaponData() {}

    public override void init(CCSVReader csv, int row) {
        base.init(csv, row);
        // Set after base.init so it overrides the base default of true. Columns 6 to 11 are
        // attack, productivity, two materials, equip icon and equip image.
        bandlable = false;

        ap = csv.si_cell(6, row, -1);
        prod = csv.si_cell(7, row, -1);
        mat1 = csv.si_cell(8, row, -1);
        mat2 = csv.si_cell(9, row, -1);
        
        eqpicon_index = csv.si_cell(10, row, -1);
        eqpimg_index = csv.si_cell(11, row, -1);
    }
    // 装備時の装備アイコンID
    public int item_equip_icon() { return eqpicon_index; }
    
    // 装備時の装備画像ID
    public int item_equip_image_index() { return eqpimg_index; }

    public int item_AP() { return ap; }

    public override int item_productivity() {
        return prod;
    }

    public override bool is_productable() {
        // A missing productivity cell reads as -1, so only a positive value makes the item
        // producible.
        return (0 < prod);
    }

    // 種別＞＞攻撃アイテムか？
    public override bool is_type_weapon() { return true; }

    /// <summary>
    /// Compares the full type value, not the tens digit; types 1 and 2 both have tens digit 0 and
    /// so are loaded as weapons.
    /// </summary>
    public override bool is_cuttable() {
        return item_type() == (1);
    }

    public override bool is_mineable() {
        return item_type() == (2);
    }

    // 種別＞＞盾か？
    public override bool is_type_shield() { return false; }
    
    // 種別＞＞スキルブックか？
    public override bool is_type_book() { return false; }

    // 種別＞回復アイテムか?
    public override bool is_type_herb() { return false; }
    
    // 種別＞＞強化アイテムか?
    public override bool is_type_tonic() { return false; }

    // 種別＞＞配置アイテムか?
    public override bool is_type_object() { return false; }
    
    // 種別＞＞雑貨か？
    public override bool is_type_misc() { return false; }
}

/// <summary>
/// Same column layout as CIBWeaponData, with column 6 holding defense instead of attack.
/// </summary>
public class CIBShieldData : CIBItemData {
    private int eqpicon_index;
    private int eqpimg_index;
    private int dp;
    private int prod;

    public CIBShieldData() {}

    public override void init(CCSVReader csv, int row) {
        base.init(csv, row);
        bandlable = false;

        dp = csv.si_cell(6, row, -1);
        prod = csv.si_cell(7, row, -1);
        mat1 = csv.si_cell(8, row, -1);
        mat2 = csv.si_cell(9, row, -1);

        eqpicon_index = csv.si_cell(10, row, -1);
        eqpimg_index = csv.si_cell(11, row, -1);
    }
    // 装備時の装備アイコンID
    public int item_equip_icon() { return eqpicon_index; }
    // 装備時の装備画像ID
    public int item_equip_image_index() { return eqpimg_index; }

    public int item_DP() { return dp; }

    public override int item_productivity() {
        return prod;
    }
    public override bool is_productable() {
        return (0 < prod);
    }

    // 種別＞＞攻撃アイテムか？
    public override bool is_type_weapon() { return false; }
    
    // 種別＞＞盾か？
    public override bool is_type_shield() { return true; }

    // 種別＞＞スキルブックか？
    public override bool is_type_book() { return false; }

    // 種別＞回復アイテムか?
    public override bool is_type_herb() { return false; }
    
    // 種別＞＞強化アイテムか?
    public override bool is_type_tonic() { return false; }

    // 種別＞＞配置アイテムか?
    public override bool is_type_object() { return false; }

    // 種別＞＞雑貨か？
    public override bool is_type_misc() { return false; }
}

/// <summary>
/// Same columns 6 to 9 as weapons but no equip icon or image columns.
/// </summary>
public class CIBBookData : CIBItemData {
    private int ap;
    private int prod;

    public CIBBookData() {}

    public override void init(CCSVReader csv, int row) {
        base.init(csv, row);
        bandlable = false;
        
        ap = csv.si_cell(6, row, -1);
        prod = csv.si_cell(7, row, -1);

        mat1 = csv.si_cell(8, row, -1);
        mat2 = csv.si_cell(9, row, -1);
    }

    public int item_AP() { return ap; }

    public override int item_productivity() {
        return prod;
    }
    public override bool is_productable() {
        return (0 < prod);
    }

    // 種別＞＞攻撃アイテムか？
    public override bool is_type_weapon() { return false; }
    
    // 種別＞＞盾か？
    public override bool is_type_shield() { return false; }

    // 種別＞＞スキルブックか？
    public override bool is_type_book() { return true; }

    // 種別＞回復アイテムか?
    public override bool is_type_herb() { return false; }
    
    // 種別＞＞強化アイテムか?
    public override bool is_type_tonic() { return false; }

    // 種別＞＞配置アイテムか?
    public override bool is_type_object() { return false; }

    // 種別＞＞雑貨か？
    public override bool is_type_misc() { return false; }
}

/// <summary>
/// Materials sit one column earlier (7 and 8) because there is no productivity column.
/// item_productivity stays at the base value 0 and the item is never producible.
/// </summary>
public class CIBHerbData : CIBItemData {
    private int healp;

    public CIBHerbData() {}

    public override void init(CCSVReader csv, int row) {
        base.init(csv, row);

        healp = csv.si_cell(6, row, -1);

        mat1 = csv.si_cell(7, row, -1);
        mat2 = csv.si_cell(8, row, -1);
    }
    public int item_HealP() { return healp; }

    // 種別＞＞攻撃アイテムか？
    public override bool is_type_weapon() { return false; }
    
    // 種別＞＞盾か？
    public override bool is_type_shield() { return false; }

    // 種別＞＞スキルブックか？
    public override bool is_type_book() { return false; }

    // 種別＞回復アイテムか?
    public override bool is_type_herb() { return true; }
    
    // 種別＞＞強化アイテムか?
    public override bool is_type_tonic() { return false; }

    // 種別＞＞配置アイテムか?
    public override bool is_type_object() { return false; }

    // 種別＞＞雑貨か？
    public override bool is_type_misc() { return false; }
}

/// <summary>
/// Unlike weapons, shields and books, bandlable is left at the base default of true.
/// </summary>
public class CIBTonicData : CIBItemData {
    private int addr;
    private int prod;

    public CIBTonicData() {}

    public override void init(CCSVReader csv, int row) {
        base.init(csv, row);
        
        addr = csv.si_cell(6, row, -1);
        prod = csv.si_cell(7, row, -1);

        mat1 = csv.si_cell(8, row, -1);
        mat2 = csv.si_cell(9, row, -1);
    }

    public int item_AddRate() { return addr; }

    public override int item_productivity() {
        return prod;
    }
    public override bool is_productable() {
        return (0 < prod);
    }
    
    // 種別＞＞攻撃アイテムか？
    public override bool is_type_weapon() { return false; }
    
    // 種別＞＞盾か？
    public override bool is_type_shield() { return false; }

    // 種別＞＞スキルブックか？
    public override bool is_type_book() { return false; }

    // 種別＞回復アイテムか?
    public override bool is_type_herb() { return false; }
    
    // 種別＞＞強化アイテムか?
    public override bool is_type_tonic() { return true; }

    // 種別＞＞配置アイテムか?
    public override bool is_type_object() { return false; }

    // 種別＞＞雑貨か？
    public override bool is_type_misc() { return false; }
}

public class CIBObjectItemData : CIBItemData {
    private int objid;

    public CIBObjectItemData() { }

    /// <summary>
    /// Column 6 is the placed object's id, later cast to EIBObjectID. bandlable is set back to true
    /// explicitly.
    /// </summary>
    public override void init(CCSVReader csv, int row) {
        base.init(csv, row);
        objid = csv.si_cell(6, row, -1);

        bandlable = true;
    }

    public EIBObjectID object_id() {
        return (EIBObjectID)(objid);
    }


    public override int item_productivity() {
        return 0;
    }
    public override bool is_productable() {
        return false;
    }
    
    // 種別＞＞攻撃アイテムか？
    public override bool is_type_weapon() { return false; }
    
    // 種別＞＞盾か？
    public override bool is_type_shield() { return false; }

    // 種別＞＞スキルブックか？
    public override bool is_type_book() { return false; }

    // 種別＞回復アイテムか?
    public override bool is_type_herb() { return false; }
    
    // 種別＞＞強化アイテムか?
    public override bool is_type_tonic() { return false; }

    // 種別＞＞配置アイテムか?
    public override bool is_type_object() { return true; }

    // 種別＞＞雑貨か？
    public override bool is_type_misc() { return false; }
}

/// -----------------------------------------
/// アイテムデータを管理するクラス
/// -----------------------------------------
public class CIBItemDataManager
{
    /// <summary>
    /// Reset to 0 on each init and raised to each loaded item's id, so it stays 0 when no rows
    /// load.
    /// </summary>
    private int maxid;            // 登録した情報から取得したアイテムIDの最大値[v0.9]
    private Dictionary<int, CIBItemData> items
            = new Dictionary<int, CIBItemData>();

    /// コンストラクタ
    public CIBItemDataManager() { }

    /// 処理メソッド
    /// 文字列から、アイテム情報を生成する
    public void init(string content) {
        CCSVReader asset_csv = new CCSVReader();
        asset_csv.init();
        asset_csv.load_csv(content);
        
        init(asset_csv);
    }

    /// 処理メソッド
    /// CSVオブジェクトから、アイテム情報を生成する
    public void init(CCSVReader csv) {
        maxid = 0;
        items.Clear();
        for (int i = 0; i < csv.num_row(); i++) {
            // Rows with an empty first cell, or whose id reads as 0, are skipped rather than
            // loaded.
            if (csv.s_cell(0, i) == string.Empty) { continue; }
            if (0 == csv.si_cell(0, i, -1)) { continue; }

            CIBItemData itemdata = CIBItemData.get_instance(csv, i);
            // Dictionary.Add throws ArgumentException if two rows share an id.
            items.Add(itemdata.item_id(), itemdata);

            if (maxid < itemdata.item_id()) {
                maxid = itemdata.item_id();
            }
        }
    }

    /// アイテムデータを取得する
    public CIBItemData item(int id) {
        // Returning null for unknown ids is what lets item_order_price treat a -1 material as
        // free.
        if (!items.ContainsKey(id)) {
            return null;
        }

        return items[id];
    }

    /// 最大アイテムIDを取得する
    public int max_itemid() { return this.maxid; }

    /// 画像ファイル名
    public string item_imagefile() {
        return "dropitem";
    }
}
