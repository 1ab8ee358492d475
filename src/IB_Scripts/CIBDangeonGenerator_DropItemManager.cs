/*
 * Decides on which layers each item and each vendor appears. A SIBDangeonGenerator_DropItem holds
 * one CSV row: a layer range, an amount range and three weighted counts. The manager draws a count
 * from the weights, then picks that many distinct random layers in the range and appends one
 * result per layer. CIBDangeonGenerator_Vender is static and shared by every manager: its first
 * init draws a total vendor count and splits it over 3 layer bands and 3 dungeons. Later inits
 * return at once, so this split lasts for the life of the process.
 */
using System.Collections.Generic;

public class SIBDangeonGenerator_DropItem
{
    public EItemID item_id;
    public int layer_min;
    public int layer_max;
    public int amount_min;
    public int amount_max;
    public int param;
    public int count1;
    public int count2;
    public int count3;
    public int counrrate1;
    public int counrrate2;
    public int counrrate3;
}

public class SIBDangeonGenerator_DropItemManager_exitlayerresult
{
    public EItemID item_id;
    public int layer;
    public int amount;
    public int param;
}

static class CIBDangeonGenerator_Vender
{
    /// <summary>
    /// is_exist indexes each band's list with dungeon_id, so ids must be below this count.
    /// </summary>
    private static int num_dungeon = 3;
    private static int num_layer = 3;
    private static List<List<int>> venderexists = null;
    private static int sum = 0;

    private static int get_layerindex(int layer)
    {
        // Integer division gives the band. For example, with a split of 10, layer 25 falls in band
        // 2.
        return layer / IBCONST.LAYER_SPLIT;
    }

    public static void init()
    {
        if (venderexists != null) { return; }
        venderexists = new List<List<int>>();
        sum = IBRAND.rand(IBCONST.VENDER_MIN, IBCONST.VENDER_MAX, 1);

        // The total is split into one share per band by share_to_array and shuffled. Each band's
        // share is then split across the dungeons and shuffled again, so
        // venderexists[band][dungeon] holds that dungeon's share in that band.
        var shared = new List<int>(IBFUNC.share_to_array(sum,num_layer));
        IBFUNC.shuffle_list(shared);

        foreach (var item in shared)
        {
            var temp = new List<int>(IBFUNC.share_to_array(item, num_dungeon));
            IBFUNC.shuffle_list(temp);
            venderexists.Add(temp);
        }
    }
    public static int count_vender()
    {
        return sum;
    }
    public static bool is_exist(int dungeon_id,int layerindex)
    {
        // Only zero versus nonzero matters: a share of 2 still gives a single vendor in
        // add_vender.
        return !(venderexists[layerindex][dungeon_id] == 0);
    }
    public static void add_vender(List<SIBDangeonGenerator_DropItemManager_exitlayerresult> dest, int dungeon_id)
    {
        for (int i = 0; i < num_layer; i++)
        {
            if (!is_exist(dungeon_id, i)) { continue; }
            var add = new SIBDangeonGenerator_DropItemManager_exitlayerresult();
            // The layer is band start plus an offset drawn from 0..LAYER_SPLIT-1. Vendor entries
            // always carry amount 0 and param 0.
            add.layer = i * IBCONST.LAYER_SPLIT + IBRAND.rand(0, IBCONST.LAYER_SPLIT - 1, 1);
            add.item_id = EItemID.Vender;
            add.param = 0;
            add.amount = 0;
            dest.Add(add);
        }
    }
}

class CIBDangeonGenerator_DropItemManager
{
    private List<SIBDangeonGenerator_DropItem> dropitems = new List<SIBDangeonGenerator_DropItem>();
    
    public CIBDangeonGenerator_DropItemManager(){}

    private int get_count(SIBDangeonGenerator_DropItem dropitemdata)
    {
        if (dropitemdata == null) { return 0; }
        // Returns 0 when no row is registered for the item. Otherwise it makes a weighted pick
        // among count1 to count3, using counrrate1 to counrrate3 as the weights.
        return IBRAND.rand(
            new int[] { dropitemdata.counrrate1, dropitemdata.counrrate2, dropitemdata.counrrate3 },
            new int[] { dropitemdata.count1, dropitemdata.count2, dropitemdata.count3 }
            );
    }

    private bool is_existlayer(ref List<SIBDangeonGenerator_DropItemManager_exitlayerresult> target, int layer,EItemID itemid)
    {
        foreach(var item in target)
        {
            if (layer == item.layer && itemid == item.item_id) { return true; }
        }
        return false;
    }

    /// <summary>
    /// Draws a layer in layer_min..layer_max and skips it when dest already holds the same item on
    /// that layer, so an item appears at most once per layer. It stops after trytimes draws, so it
    /// can add fewer than count. For example, a 3-layer range with count 5 adds at most 3 entries.
    /// Each accepted entry gets its own random amount.
    /// </summary>
    private void set_layer(ref List<SIBDangeonGenerator_DropItemManager_exitlayerresult> dest, SIBDangeonGenerator_DropItem dropitemdata, int count,int trytimes = 256)
    {
        SIBDangeonGenerator_DropItemManager_exitlayerresult add;
        int layer;
        int counter = 0;
        for (int i = 0; i < trytimes && counter < count; i++)
        {
            layer = IBRAND.rand(dropitemdata.layer_min, dropitemdata.layer_max, 1);
            if (is_existlayer(ref dest, layer, dropitemdata.item_id)) { continue; }
            add = new SIBDangeonGenerator_DropItemManager_exitlayerresult();
            add.layer = layer;
            add.item_id = dropitemdata.item_id;
            add.param = dropitemdata.param;
            add.amount = IBRAND.rand(dropitemdata.amount_min, dropitemdata.amount_max, 1);
            dest.Add(add);
            counter++;
            if (count <= counter) { break; }
        }
    }

    /// <summary>
    /// Clears only this manager's items. The vendor split is shared and is drawn once across all
    /// managers.
    /// </summary>
    public void init(int dungeon_id)
    {
        dropitems.Clear();
        CIBDangeonGenerator_Vender.init();
    }

    public void register(SIBDangeonGenerator_DropItem dropitemdata)
    {
        dropitems.Add(dropitemdata);
    }

    private SIBDangeonGenerator_DropItem get_dropitemdata(EItemID item_id)
    {
        foreach(var item in dropitems)
        {
            if (item.item_id == item_id) { return item; }
        }
        return null;
    }

    public void get_existlayer(ref List<SIBDangeonGenerator_DropItemManager_exitlayerresult> dest,EItemID item_id)
    {
        SIBDangeonGenerator_DropItem dropitemdata = get_dropitemdata(item_id);
        int count = get_count(dropitemdata);
        // When no row is registered, dropitemdata is null, but count is 0, so set_layer's loop
        // never runs and never reads it.
        set_layer(ref dest, dropitemdata, count);
    }

    /// <summary>
    /// If one item_id is registered twice, get_dropitemdata returns the first row both times, so
    /// that row is placed twice. Vendor entries are appended after all items.
    /// </summary>
    public void get_existlayer(ref List<SIBDangeonGenerator_DropItemManager_exitlayerresult> dest, int dungeon_id)
    {
        foreach (var item in dropitems)
        {
            get_existlayer(ref dest, item.item_id);
        }
        CIBDangeonGenerator_Vender.add_vender(dest, dungeon_id);
    }
}
