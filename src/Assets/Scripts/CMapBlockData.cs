/*
 * Holds one map block's definition, filled in three steps: init sets identity, type, passability
 * and layer range; set_sprite stores a sprite name, a neighbour id and four corner sprites;
 * set_icon stores an icon image and colour. Getters return the stored values, while is_mineral,
 * is_included_layer and the two passability checks derive answers from them. A getter called
 * before its setter returns the field's default.
 */
using UnityEngine;

public class CMapBlockData
{
    string name = default(string);
    int dgnid = default(int);
    int id = default(int);
    int lmin = default(int);
    int lmax = default(int);
    EBlockType type = default(EBlockType);
    int passable = default(int);

    SMapBlockData_SpriteData ul;
    SMapBlockData_SpriteData ur;
    SMapBlockData_SpriteData dl;
    SMapBlockData_SpriteData dr;
    string spritename;
    int nid = default(int);

    int iconimg = default(int);
    string iconclr;

    public void init(int blockid, string blockname, int dungeon_id, int blocktype, int is_passable, int layer_min, int layer_max)
    {
        id = blockid;
        name = blockname;
        dgnid = dungeon_id;
        // The int is cast with no range check, so a number that matches no EBlockType member is
        // still stored.
        type = (EBlockType)blocktype;
        passable = is_passable;
        lmin = layer_min;
        lmax = layer_max;
    }

    /// <summary>
    /// The ref parameters are only read here and never written back.
    /// </summary>
    public void set_sprite(string sprite_name, int neighbor_id, ref SMapBlockData_SpriteData ul_sprite, ref SMapBlockData_SpriteData ur_sprite, ref SMapBlockData_SpriteData dl_sprite, ref SMapBlockData_SpriteData dr_sprite)
    {
        spritename = sprite_name;
        nid = neighbor_id;
        ul = ul_sprite;
        ur = ur_sprite;
        dl = dl_sprite;
        dr = dr_sprite;
    }

    public void set_icon(int icon_image, string icon_color)
    {
        iconimg = icon_image;
        iconclr = icon_color;
    }

    public string block_name() { return name; }
    public int dungeon_id() { return dgnid; }
    public int block_id() { return id; }
    public EBlockType block_type() { return type; }
    public bool is_mineral()
    {
        return type == EBlockType.Coal || type == EBlockType.Iron || type == EBlockType.Gold || type == EBlockType.Mithril || type == EBlockType.Uranus;
    }

    public int layer_min() { return lmin; }
    public int layer_max() { return lmax; }
    /// <summary>
    /// Both bounds are inclusive: with lmin 2 and lmax 5, layers 2 to 5 give true, while 1 and 6
    /// give false.
    /// </summary>
    public bool is_included_layer(int layer) { return (lmin <= layer && layer <= lmax); }

    /// <summary>
    /// Only the value 1 passes here, but is_passable_by accepts any nonzero value, so a passable of
    /// 2 is false here and true there.
    /// </summary>
    public bool is_passable()
    {
        return passable == 1;
    }
    public bool is_passable_by()
    {
        return passable != 0;
    }

    public SMapBlockData_SpriteData sprite_ul() { return ul; }
    public SMapBlockData_SpriteData sprite_ur() { return ur; }
    public SMapBlockData_SpriteData sprite_dl() { return dl; }
    public SMapBlockData_SpriteData sprite_dr() { return dr; }
    public string sprite_name() { return spritename; }
    public int neighbour_id() { return nid; }

    public int icon_image() { return iconimg; }
    public string icon_color() { return iconclr; }
}
