/*
 * Holds per-map chip data: an identifier pair, a 5 by 5 minimap icon and four corner sprite
 * tables. Each corner table maps a bit mask of which neighbouring cells are equal to a sprite. The
 * get_sprite_* methods build that mask through get_neighbor_eq_flag from the three neighbours
 * touching their corner, and use the key 0 sprite for masks with no entry. init clears the tables,
 * and the matching set_sprites_* call must come before any get_sprite_* lookup, since an empty
 * table throws.
 */
using System.Collections.Generic;
using UnityEngine;

public class CMapchipData {

    /// <summary>
    /// One bit per neighbour direction; the layout is listed above set_sprites_ul.
    /// </summary>
    const int EQ_UL   = 0b_____00000001;
    const int EQ_U    = 0b_____00000010;
    const int EQ_UR   = 0b_____00000100;
    const int EQ_L    = 0b_____00001000;
    const int EQ_R    = 0b_____00010000;
    const int EQ_BL   = 0b_____00100000;
    const int EQ_B    = 0b_____01000000;
    const int EQ_BR   = 0b_____10000000;

    //内側
    const int EQF_UL  = 0b_____00001011;
    /// <summary>
    /// Like EQF_UL, each EQF mask joins the three neighbours at one corner, here U, UR and R (2 + 4
    /// + 16 = 22).
    /// </summary>
    const int EQF_UR  = 0b_____00010110;
    const int EQF_BL  = 0b_____01101000;
    const int EQF_BR  = 0b_____11010000;

	int			    mid;
    int             nid;
    Dictionary<int, Sprite>	sprites_ul	= new Dictionary<int, Sprite>();
    Dictionary<int, Sprite>	sprites_ur	= new Dictionary<int, Sprite>();
    Dictionary<int, Sprite>	sprites_bl	= new Dictionary<int, Sprite>();
    Dictionary<int, Sprite>	sprites_br	= new Dictionary<int, Sprite>();


    //アイコンの色
    Color[] icon = new Color[25];

    public CMapchipData() {

    }
    /// <summary>
    /// Clearing lets set_sprites_* be called again without Add throwing on duplicate keys.
    /// </summary>
    public void init(int mapid, int neighborid) {
        sprites_ul.Clear();
        sprites_ur.Clear();
        sprites_bl.Clear();
        sprites_br.Clear();
        mid = mapid;
        nid = neighborid;

    }

    public void set_icon(int minimapicon, string color) {
        //計算を一部省略した

        Color cl;
        Color clf;
        clf = new Color(0, 0, 0, 0);
        // Reads color as hexadecimal RGB and gives alpha 0.5; "FF8000" yields 255, 128 and 0, so
        // red 1.0, green about 0.502 and blue 0.
        int c = System.Convert.ToInt32(color, 16);
        cl = new Color((c >> 16) / 255.0f, ((c >> 8) % 256) / 255.0f, (c % 256) / 255.0f, 0.5f);
        // Reads the low 25 bits of minimapicon, lowest first, into icon; a set bit gives cl and a
        // clear bit transparent black, so 5 (binary 101) colours icon[0] and icon[2].
        for (int i = 0; i < 5 * 5; i++) {
            if (minimapicon % 2 == 1) {
                icon[i] = cl;
            }
            else {
                icon[i] = clf;
            }
            minimapicon = minimapicon >> 1;
        }
	}

    public int mapid() { return mid; }
    public int neighborid() { return nid; }

    //  985432101 bit
    // 000000001 1(ul)
    // 000000010 2(u)
    // 000000100 4(ur)
    // 000001000 8(l)
    // 000010000 16(r)
    // 000100000 32(bl)
    // 001000000 64(b)
    // 010000000 128(br)

    public void set_sprites_ul(Sprite sprite_ver, Sprite sprite_hor, Sprite sprite_obtube, Sprite sprite_acute, Sprite sprite_flat) {
		
		// Key 8 means only the left neighbour is equal, 2 only the upper one, 1 only the diagonal,
		// 10 left and up, 11 all three and 0 none; the other three tables follow the same pattern
		// with their own corner's bits.
		sprites_ul.Add(0b000001000, sprite_ver);
		sprites_ul.Add(0b000000010, sprite_hor);
		sprites_ul.Add(0b000001001, sprite_ver);
		sprites_ul.Add(0b000000011, sprite_hor);
		sprites_ul.Add(0b000000001, sprite_obtube);
		sprites_ul.Add(0b000001010, sprite_acute);
		sprites_ul.Add(EQF_UL, sprite_acute);
		sprites_ul.Add(0b000000000, sprite_flat);

	}

	public void set_sprites_ur(Sprite sprite_ver, Sprite sprite_hor, Sprite sprite_obtube, Sprite sprite_acute, Sprite sprite_flat) {
		
		sprites_ur.Add(0b000010000, sprite_ver);
		sprites_ur.Add(0b000000010, sprite_hor);
		sprites_ur.Add(0b000010100, sprite_ver);
		sprites_ur.Add(0b000000110, sprite_hor);
		sprites_ur.Add(0b000000100, sprite_obtube);
		sprites_ur.Add(0b000010010, sprite_acute);
		sprites_ur.Add(EQF_UR, sprite_acute);		
		sprites_ur.Add(0b000000000, sprite_flat);

	}

	public void set_sprites_bl(Sprite sprite_ver, Sprite sprite_hor, Sprite sprite_obtube, Sprite sprite_acute, Sprite sprite_flat) {
		
		sprites_bl.Add(0b000001000, sprite_ver);
		sprites_bl.Add(0b001000000, sprite_hor);
		sprites_bl.Add(0b000101000, sprite_ver);
		sprites_bl.Add(0b001100000, sprite_hor);
		sprites_bl.Add(0b000100000, sprite_obtube);
		sprites_bl.Add(0b001001000, sprite_acute);
		sprites_bl.Add(EQF_BL, sprite_acute);
		sprites_bl.Add(0b000000000, sprite_flat);

	}

    public void set_sprites_br(Sprite sprite_ver, Sprite sprite_hor, Sprite sprite_obtube, Sprite sprite_acute, Sprite sprite_flat) {
		
		sprites_br.Add(0b000010000, sprite_ver);
		sprites_br.Add(0b001000000, sprite_hor);
		sprites_br.Add(0b010010000, sprite_ver);
		sprites_br.Add(0b011000000, sprite_hor);
		sprites_br.Add(0b010000000, sprite_obtube);
		sprites_br.Add(0b001010000, sprite_acute);
		sprites_br.Add(EQF_BR, sprite_acute);
		sprites_br.Add(0b000000000, sprite_flat);
	}

    public Color[] minimap_icon() {
        return icon;
    }

    ////////////////////////ここから下は
    //////////////////////非常に気持ち悪い

    public Sprite get_sprite_ul(bool l, bool ul, bool u) {
        int n = get_neighbor_eq_flag(l, ul, u, false, false, false, false, false);
        // Any mask without an entry gets the key 0 sprite.
        if (!sprites_ul.ContainsKey(n)) { return sprites_ul[0]; }
        return sprites_ul[n];
    }
	public Sprite get_sprite_ur(bool u, bool ur, bool r) {
        int n = get_neighbor_eq_flag(false, false,u,ur,r, false, false, false);
        if (!sprites_ur.ContainsKey(n)) { return sprites_ur[0]; }
        return sprites_ur[n];

    }
    public Sprite get_sprite_bl(bool b, bool bl, bool l) {         
        int n = get_neighbor_eq_flag(l, false, false, false, false, false, b, bl);
        if (!sprites_bl.ContainsKey(n)) { return sprites_bl[0]; }
        return  sprites_bl[n];         
    }

    public Sprite get_sprite_br(bool r, bool br, bool b) {
        int n = get_neighbor_eq_flag(false, false, false, false, r, br, b, false);
        if (!sprites_br.ContainsKey(n)) { return sprites_br[0]; }
        return sprites_br[n];
    }

    /// <summary>
    /// ORs one bit per true argument; the argument order differs from the bit order, so l, u and ul
    /// together give 8 + 2 + 1 = 11, equal to EQF_UL.
    /// </summary>
    public static int get_neighbor_eq_flag(bool l, bool ul, bool u, bool ur, bool r, bool br, bool b, bool bl) {
        int neighborbit = 0;
        neighborbit |= ul ? EQ_UL  : 0b0;
        neighborbit |= u  ? EQ_U   : 0b0;
        neighborbit |= ur ? EQ_UR  : 0b0;
        neighborbit |= l  ? EQ_L   : 0b0;
        neighborbit |= r  ? EQ_R   : 0b0;
        neighborbit |= bl ? EQ_BL  : 0b0;
        neighborbit |= b  ? EQ_B   : 0b0;
        neighborbit |= br ? EQ_BR  : 0b0;

        return neighborbit;
    }
}
