/*
 * Keeps one dungeon generator and one CDungeon per dungeon index, and builds dungeons on request.
 * init stores the three data managers, rebuilds the generators from two CSV texts, then creates
 * IBDungeon.COUNT empty dungeons. create_dungeon and create_dungeon_free ask the generator at an
 * index for a fresh plan of item layers and hand it to the dungeon at the same index, so both
 * lists must share index order. get_memento and set_memento save and restore the dungeon list; a
 * restore rebuilds the generators from CSV and takes the managers from IBData rather than from the
 * memento.
 */
using System.Collections.Generic;

public class CDungeonManager
{
    private CMapDataManager mdm;
    private CIBObjectDataManager odm;
    private CIBItemDataManager idm;
    /// <summary>
    /// The position in this list is the id that CSV column 0 and create_dungeon use, fixed by the
    /// order of the Add calls in init_gene: 0 Mine, 1 Forest, 2 Tower, 3 Alpine.
    /// </summary>
    private List<IIBDangeonGenerator> genes = new List<IIBDangeonGenerator>();
    private List<CDungeon> dgns = new List<CDungeon>();
    
    public CDungeonManager() {}

    /// <summary>
    /// The header holds two ints, matching the two push_data calls in get_memento: the marker 10000
    /// and the dungeon count.
    /// </summary>
    private int memento_size() { return sizeof(int) * 2; }

    private void init_gene(string csvtext_dungeonstructure, string csvtext_dungeon)
    {
        genes.Clear();
        genes.Add(new CIBDangeonGenerator_Mine());
        genes.Add(new CIBDangeonGenerator_Forest());
        genes.Add(new CIBDangeonGenerator_Tower());
        genes.Add(new CIBDangeonGenerator_Alpine());
        foreach (var item in genes)
        {
            // init is called before any CSV row is registered; for the Mine and Forest generators
            // it clears the templates and drop items, so a second call to init_gene does not add
            // them twice.
            item.init();
        }
        {
            var csvr = new csv.CCSVReader();
            csvr.init();
            csvr.load_csv(csvtext_dungeonstructure);
            // Row 0 is a header and is skipped, as is any row whose first cell is empty. Column 0
            // picks a generator by list index, so a value outside 0..3 throws. Columns 1 to 6 go
            // to register_dungeonstruct as rate, num_hor, num_ver, breakrate, breakrange and
            // charnum, in that order.
            for (int i = 1; i < csvr.num_row(); i++)
            {
                if (csvr.cell(0, i) == string.Empty) { continue; }
                int target_id = csvr.si_cell(0, i);
                genes[target_id].register_dungeonstruct(
                    csvr.si_cell(1, i),
                    csvr.si_cell(2, i),
                    csvr.si_cell(3, i),
                    csvr.si_cell(4, i),
                    csvr.si_cell(5, i),
                    csvr.si_cell(6, i));
            }
            csvr.init();
            csvr.load_csv(csvtext_dungeon);
            // Each row adds one drop item to the chosen generator. Columns 7 to 12 are three count
            // and weight pairs, from which the drop manager later draws how many layers get the
            // item.
            for (int i = 1; i < csvr.num_row(); i++)
            {
                if (csvr.cell(0, i) == string.Empty) { continue; }
                int target_id = csvr.si_cell(0, i);
                var data = new SIBDangeonGenerator_DropItem();
                data.item_id = (EItemID)csvr.si_cell(1, i);
                data.layer_min = csvr.si_cell(2, i);
                data.layer_max = csvr.si_cell(3, i);
                data.amount_min = csvr.si_cell(4, i);
                data.amount_max = csvr.si_cell(5, i);
                data.param = csvr.si_cell(6, i);
                data.count1 = csvr.si_cell(7, i);
                data.counrrate1 = csvr.si_cell(8, i);
                data.count2 = csvr.si_cell(9, i);
                data.counrrate2 = csvr.si_cell(10, i);
                data.count3 = csvr.si_cell(11, i);
                data.counrrate3 = csvr.si_cell(12, i);
                genes[target_id].pushback_dropitems(data);
            }
        }
    }

    public void init(
        
        string csvtext_dungeonstructure,
        string csvtext_dungeon,
        CMapDataManager mapdatamanager,
        CIBObjectDataManager objectdatamanager,
        CIBItemDataManager itemdatamanager)
    {
        mdm = mapdatamanager;
        odm = objectdatamanager;
        idm = itemdatamanager;
        init_gene(csvtext_dungeonstructure, csvtext_dungeon);
        // The dungeons start empty and are filled only by create_dungeon or create_dungeon_free at
        // the same index.
        for(int i=0;i<IBDungeon.COUNT;i++)
        {
            dgns.Add(new CDungeon());
        }
    }

    /// <summary>
    /// Each call draws a new drop plan, so calling it twice can place items on different layers.
    /// The only difference from create_dungeon_free is the final false or true passed to
    /// CDungeon.init.
    /// </summary>
    public void create_dungeon(int index)
    {
        var exitlayerresult = new List<SIBDangeonGenerator_DropItemManager_exitlayerresult>();
        genes[index].get_exitlayer(ref exitlayerresult);
        dgns[index].init(index, genes[index], exitlayerresult, mdm, odm, idm, false);
    }
    public void create_dungeon_free(int index)
    {
        var exitlayerresult = new List<SIBDangeonGenerator_DropItemManager_exitlayerresult>();
        genes[index].get_exitlayer(ref exitlayerresult);
        dgns[index].init(index, genes[index], exitlayerresult, mdm, odm, idm, true);
    }
    public CDungeon dungeon(int index)
    {
        return dgns[index];
    }
    
    public CDungeonLayer get_inner_layer(CDungeonLayer layer, bool exgate = false)
    {
        return dgns[layer.dungeon_id()].get_inner_layer(layer, exgate);
    }
    public CDungeonLayer get_outer_layer(CDungeonLayer layer, bool exgate = false)
    {
        return dgns[layer.dungeon_id()].get_outer_layer(layer, exgate);
    }

    /// <summary>
    /// Layout: the marker 10000, the dungeon count, then one child memento per dungeon in list
    /// order. set_memento reads them back in this order.
    /// </summary>
    public CMemento get_memento()
    {
        var m = new CMemento();
        int p = 0;
        m.init(memento_size());
        m.push_data(10000, ref p);
        m.push_data(dgns.Count, ref p);
        foreach(var item in dgns)
        {
            m.push_child(item.get_memento());
        }
        return m;
    }
    /// <summary>
    /// Returns -1 and changes nothing when the int at offset 0 is not 10000. Otherwise it rebuilds
    /// the generators, replaces dgns with count dungeons restored from the children in order, and
    /// returns 0. The first pop_data reads the marker into size.
    /// </summary>
    public int set_memento(string csvtext_dungeonstructure, string csvtext_dungeon, CMemento m)
    {
        if (!valid_memento(m)) { return -1; }
        int p = 0, pp = 0;
        init_gene(csvtext_dungeonstructure, csvtext_dungeon);
        mdm = IBData.map;
        odm = IBData.obj;
        idm = IBData.item;
        int size;
        m.pop_data(out size, ref p);
        int count;
        m.pop_data(out count, ref p);
        dgns.Clear();
        for (int i = 0; i < count; i++)
        {
            var dgn = new CDungeon();
            dgn.set_memento(m.pop_child(ref pp));
            dgns.Add(dgn);
        }
        return 0;
    }
    public bool valid_memento(CMemento m)
    {
        return (10000 == m.get_int(0));
    }
}
