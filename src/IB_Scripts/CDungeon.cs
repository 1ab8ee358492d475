/*
 * Holds a dungeon as an ordered list of layers, built by init from generator output or rebuilt
 * from a saved memento, and lets callers step inward or outward between layers. Navigation treats
 * a layer's floor as its index in the list, or jumps to a gateway destination index. A memento
 * stores a marker, the dungeon index and the layer count, plus one child memento per layer in list
 * order.
 */
using System.Linq;
using System.Collections.Generic;

public class CDungeon
{
    private int dgnindex;
    private List<CDungeonLayer> layers = new List<CDungeonLayer>();

    public CDungeon(){}
    /// <summary>
    /// Room for three ints: the marker, the dungeon index and the layer count, as pushed in
    /// get_memento.
    /// </summary>
    private int memento_size() { return sizeof(int) * 3; }

    public void init(int dungeon_index, IIBDangeonGenerator gene, List<SIBDangeonGenerator_DropItemManager_exitlayerresult> els, CMapDataManager mapdatamanager, CIBObjectDataManager objectdatamanager, CIBItemDataManager itemdatamanager, bool is_free = false)
    {
        layers.Clear();
        var generators = CRLDGeneratorDll.generate_dungeons(dungeon_index, System.Environment.TickCount, true);
        dgnindex = dungeon_index;

        // Each pass uses generators[i], so the generated array must have at least layer_max()
        // entries.
        for (int i = 0; i < gene.layer_max(); i++)
        {
            var layer = new CDungeonLayer();
            layer.init(dgnindex, mapdatamanager, objectdatamanager, itemdatamanager, gene.generate(generators[i], i, els), i);
            layers.Add(layer);
        }
        // Only the last layer is marked innermost, which ends inward stepping; with zero layers
        // this index is -1 and throws.
        layers[layers.Count - 1].set_innermost();
    }

    public CDungeonLayer layer(int index)
    {
        return layers[index];
    }

    public CDungeonLayer get_inner_layer(CDungeonLayer layer, bool exgate = false)
    {
        if (layer.is_innermost()) { return null; }
        if (exgate && layer.is_exist_inner_exgateway())
        {
            return layers[layer.inner_exgateway_dest()];
        }
        return layers[layer.floor() + 1];
    }

    public CDungeonLayer get_outer_layer(CDungeonLayer layer, bool exgate = false)
    {
        if (layer.is_outermost()) { return null; }
        if (exgate && layer.is_exist_outer_exgateway())
        {
            return layers[layer.outer_exgateway_dest()];
        }
        return layers[layer.floor() - 1];
    }

    public CDungeonLayer layer_outermost()
    {
        return layers[0];
    }

    public int dungeon_index() { return dgnindex; }
    public int layer_max() { return layers.Count; }

    public CMemento get_memento()
    {
        var m = new CMemento();
        int p = 0;
        m.init(memento_size());
        // valid_memento checks for this marker at offset 0.
        m.push_data(10000, ref p);
        m.push_data(dgnindex, ref p);
        m.push_data(layers.Count, ref p);

        foreach (var item in layers)
        {
            m.push_child(item.get_memento());
        }
        return m;
    }
    public int set_memento(CMemento m)
    {
        // On a marker mismatch, returns -1 and leaves the state unchanged; returns 0 on success.
        if (!valid_memento(m)) { return -1; }
        int p = 0, pp = 0;
        int size;
        // The marker is read into size only to move p past it.
        m.pop_data(out size, ref p);
        m.pop_data(out dgnindex, ref p);
        int count;
        m.pop_data(out count, ref p);
        layers.Clear();
        for (int i = 0; i < count; i++)
        {
            var layer = new CDungeonLayer();
            // Children come back in the order get_memento pushed them, tracked by pp apart from p.
            layer.set_memento(m.pop_child(ref pp));
            layers.Add(layer);
        }
        return 0;
    }
    public bool valid_memento(CMemento m)
    {
        return (10000 == m.get_int(0));
    }
}
