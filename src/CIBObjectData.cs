/*
 * Turns object CSV rows into placeable object definitions. The name comes from CCSVDictionary
 * under "object_name_" plus the id, and the other columns give type, two sprite indexes, price,
 * passability and two generic parameters. CIBObjectDataManager keys them by EIBObjectID and
 * returns null for unknown ids.
 */
using System.Collections.Generic;
using csv;
using csvdictionary;

// オブジェクトの情報
public class CIBObjectData
{
    private EIBObjectType type;     // 設置オブジェクトの種別
    private string name;            // 設置オブジェクト名
    private EIBObjectID id;         // ブロック番号
    private int sindex;             // 画像読み込み用
    private int shindex;            // 強制高さ調整済みの画像を参照する場合
    private int price;              // 設置価格
    /// <summary>
    /// A missing cell reads as -1.
    /// </summary>
    private int passable;           // [0] 物体なので、常に通れない 
                                    // [1] 常に通れる
                                    // [思考慮中]2 右だけ通れる 
                                    // [思考慮中]4 左だけ通れる

    // param
    private int p1;
    private int p2;

    /// コンストラクタ
    public CIBObjectData() { }

    /// 指定行とCSVオブジェクトから、オブジェクト情報を生成する
    public void init(CCSVReader csv, int row) 
    {
        // 設置品ID, (名前), 種別, 画像①, 画像②, 設置価格, 通行方法, param1, param2
        id          = (EIBObjectID)csv.si_cell(0, row, -1);
        name        = CCSVDictionary.value("object_name_" + (int)id);
        type        = (EIBObjectType)csv.si_cell(2, row, -1);
        sindex      = csv.si_cell(3, row, -1);
        shindex     = csv.si_cell(4, row, -1);
        price       = csv.si_cell(5, row, -1);

        passable    = csv.si_cell(6, row, -1);  // TRUE=1 FALSE=0

        p1 = csv.si_cell(7, row, -1);
        p2 = csv.si_cell(8, row, -1);
    }

    /// 機能ID
    public EIBObjectID obj_id() { return id; }
    
    /// 設置品名
    public string obj_name() { return name; }

    /// 画像①
    public int sprite_index() { return sindex; }
    
    /// 画像②
    public int spriteh_index()  { return shindex; }

    /// 売却価格
    public int obj_price() { return price; }

    ///据置オブジェクトの種別
    public EIBObjectType obj_type() { return type; }

    ////param1
    public int param1() { return p1; }

    ////param2
    public int param2() { return p2; }

    /// 通行方法
    /// そこを通過可能かどうか　可能=true　不可能=false
    public bool is_passable() { return passable == 1; }

    /// オブジェクトは通過可能か
    /// true =オブジェクトが通行可となっている
    public bool is_passable_by() { return (passable != 0); }
}



/// -----------------------------------------
/// オブジェクトデータを管理するクラス
/// -----------------------------------------
public class CIBObjectDataManager
{
    private Dictionary<EIBObjectID, CIBObjectData> objs
            = new Dictionary<EIBObjectID, CIBObjectData>();

    /// コンストラクタ
    public CIBObjectDataManager() { }

    /// 処理メソッド
    /// 文字列から、オブジェクト情報を生成する
    public void init(string content)
    {
        CCSVReader asset_csv = new CCSVReader();
        asset_csv.init();
        asset_csv.load_csv(content);

        init(asset_csv);
    }

    /// 処理メソッド
    /// CSVオブジェクトから、オブジェクト情報を生成する
    public void init(CCSVReader csv)
    {
        objs.Clear();

        for (int i = 0; i < csv.num_row(); i++) {
            // Rows with an empty first cell, or whose id reads as 0, are skipped. A duplicate id
            // makes Dictionary.Add throw.
            if (csv.s_cell(0, i) == string.Empty) { continue; }

            if (csv.si_cell(0, i, -1) == 0) { continue; }

            CIBObjectData odata = new CIBObjectData();
            odata.init(csv, i);
            objs.Add(odata.obj_id(), odata);
        }
    }

    /// オブジェクトデータを取得する
    public CIBObjectData objectdata(EIBObjectID id) {
        // Returns null for ids with no loaded row, so callers must check before use.
        if (!objs.ContainsKey(id)) {
            return null;
        }

        return objs[id];
    }

    /// 画像ファイル名
    public string object_imagefile() {
        return "object";
    }
}
