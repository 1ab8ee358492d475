/*
 * Builds a padded grid of tile blocks in the scene and draws each tile from four quarter sprites
 * chosen by how its neighbours compare, with an object layer on top. init must run first to create
 * the block template and grid, register_mapchip then fills tile data keyed by id, and
 * register_objchip supplies the item and object data that set_objchip reads. set_mapchip(layer)
 * paints the inner area and objects, fills the padding with the outside tile and decoration
 * strips, and then redraws every cell, because a quarter's sprite depends on neighbours that may
 * be set later. Sprite sheets are loaded on first use and cached by file name.
 */
using System.Collections.Generic;
using UnityEngine;

public class CMapchipManager : MonoBehaviour {

    public GameObject prefab_mapchip;
    public GameObject prefab_objchip;
    public GameObject prefab_hobjchip;
    public GameObject prefab_bgchip;

    CIBItemDataManager idm;
    CIBObjectDataManager odm;
    
    GameObject mapchipblock;
    GameObject mapchip_ul;
    GameObject mapchip_ur;
    GameObject mapchip_bl;
    GameObject mapchip_br;
    GameObject objchip;
    GameObject hobjchip;

    /// <summary>
    /// One cloned block per cell, padding included, addressed through get_index.
    /// </summary>
    GameObject[] map;

    /// <summary>
    /// Tile id last set at each cell; refresh_mapchip reapplies these ids.
    /// </summary>
    int[] mapid;
    /// <summary>
    /// Neighbour id of each cell's tile; the quarters compare these values, so two tile ids with
    /// the same neighbour id draw as one joined area.
    /// </summary>
    int[] mapnid;

    int w;
    int h;
    int ph;
    int pv;

	Dictionary <int, CMapchipData> mapchipdatad = new Dictionary <int, CMapchipData>();
	Dictionary <string, Sprite[]> spritedic = new Dictionary <string, Sprite[]>();

	//画面いっぱいに張られているやつ
	CMapChipBG bgtile = new CMapChipBG();

    /// <summary>
    /// The whole sheet under Resources/Sprites is loaded once and kept, so later calls only index
    /// into the cached array.
    /// </summary>
    Sprite get_sprite(string filename, int index) {
        if (!spritedic.ContainsKey(filename)) {
            Sprite[] sprite = Resources.LoadAll<Sprite>("Sprites/" + filename);
            spritedic[filename] = sprite;
        }
        return spritedic[filename][index];
    }

    /// <summary>
    /// Reading name on an unset field throws, and the catch turns that into false; init uses this
    /// to build only once.
    /// </summary>
    bool is_initialized() {
        try {
            string s = mapchipblock.name;
            return true;
        }
        catch {            
            return false;
        }
    }
    /// <summary>
    /// Only the map and object prefabs are checked here.
    /// </summary>
    bool check_nullref() {
        try {
            string s = prefab_mapchip.name;
            s = prefab_objchip.name;
        }
        catch {
            return false;            
        }
        return true;
    }
    bool out_of_range(int x, int y) {
        if (x < 0 || w <= x) { return true; }
        if (y < 0 || h <= y) { return true; }
        return false;
    }
    /// <summary>
    /// The padded range runs from -ph to w+ph-1 across and from -pv to h+pv-1 down.
    /// </summary>
    bool out_of_range_padding(int x, int y) {
        if (x < -ph || w + ph <= x) { return true; }
        if (y < -pv || h + pv <= y) { return true; }
        return false;
    }

    /// <summary>
    /// Shifts padded coordinates to start at zero and reads row-major. With w=10, ph=2, pv=1 a row
    /// holds 14 cells, so (-2,-1) is 0 and (0,0) is 2 + 1*14 = 16.
    /// </summary>
    int get_index(int x, int y) {        
        x += ph;
        y += pv;
        return x + y * (w + ph * 2);        
    }
    int get_size() {
        return (w + ph * 2) * (h + pv * 2);
    }


	/// <summary>
	/// Each flag is true when that neighbour's neighbour id differs from this cell's; neighbours
	/// past the padding count as matching. Neighbours still hold old ids until they are set too.
	/// </summary>
	void set_mapchip_ul(int x, int y, int mapchipid) {

        int index   = get_index(x, y);
        Transform setobj = map[index].transform.FindChild("mapchip_ul");

        bool l;
		if (out_of_range_padding(x - 1, y + 0)) {
			l = false;
		}
		else {
			l  = !(mapnid[index] == mapnid[get_index(x - 1, y + 0)]);
		}
		
        bool ul;
		if (out_of_range_padding(x - 1, y - 1)) {
			ul = false;
		}
		else {
			ul = !(mapnid[index] == mapnid[get_index(x - 1, y - 1)]);
		}
		
        bool u;
		if (out_of_range_padding(x + 0, y - 1)) {
			u  = false;
		}
		else {
			u  = !(mapnid[index] == mapnid[get_index(x + 0, y - 1)]);
		}

        // The corner setters pass their flags in different orders: ul takes (l, ul, u), ur takes
        // (u, ur, r), bl takes (b, bl, l) and br takes (r, br, b).
        setobj.GetComponent<SpriteRenderer>().sprite = mapchipdatad[mapchipid].get_sprite_ul(l, ul, u);
	}

    void set_mapchip_ur(int x, int y, int mapchipid) {

        int index   = get_index(x, y);        
		Transform setobj = map[index].transform.FindChild("mapchip_ur");

		bool r;
		if (out_of_range_padding(x + 1, y + 0)) {
			r = false;
		}
		else {
			r = !(mapnid[index] == mapnid[get_index(x + 1, y + 0)]);
		}

		bool ur;
		if (out_of_range_padding(x + 1, y - 1)) {
			ur = false;
		}
		else {
			ur = !(mapnid[index] == mapnid[get_index(x + 1, y - 1)]);
		}

		bool u;
		if (out_of_range_padding(x + 0, y - 1)) {
			u  = false;
		}
		else {
			u  = !(mapnid[index] == mapnid[get_index(x + 0, y - 1)]);
		}

        setobj.GetComponent<SpriteRenderer>().sprite = mapchipdatad[mapchipid].get_sprite_ur(u, ur, r);
    }
    void set_mapchip_bl(int x, int y, int mapchipid) {

        int index   = get_index(x, y);        
		Transform setobj = map[index].transform.FindChild("mapchip_bl");

		bool l;
		if (out_of_range_padding(x - 1, y + 0)) {
			l = false;
		}
		else {
			l = !(mapnid[index] == mapnid[get_index(x - 1, y + 0)]);
		}

		bool bl;
		if (out_of_range_padding(x - 1, y + 1)) {
			bl = false;
		}
		else {
			bl = !(mapnid[index] == mapnid[get_index(x - 1, y + 1)]);
		}

		bool b;
		if (out_of_range_padding(x + 0, y + 1)) {
			b  = false;
		}
		else {
			b  = !(mapnid[index] == mapnid[get_index(x + 0, y + 1)]);
		}
        setobj.GetComponent<SpriteRenderer>().sprite = mapchipdatad[mapchipid].get_sprite_bl(b, bl, l);
    }
    void set_mapchip_br(int x, int y, int mapchipid) {

        int index   = get_index(x, y);        
		Transform setobj = map[index].transform.FindChild("mapchip_br");

		bool r;
		if (out_of_range_padding(x + 1, y + 0)) {
			r = false;
		}
		else {
			r = !(mapnid[index] == mapnid[get_index(x + 1, y + 0)]);
		}

		bool br;
		if (out_of_range_padding(x + 1, y + 1)) {
			br = false;
		}
		else {
			br = !(mapnid[index] == mapnid[get_index(x + 1, y + 1)]);
		}

		bool b;
		if (out_of_range_padding(x + 0, y + 1)) {
			b  = false;
		}
		else {
			b  = !(mapnid[index] == mapnid[get_index(x + 0, y + 1)]);
		}

        setobj.GetComponent<SpriteRenderer>().sprite = mapchipdatad[mapchipid].get_sprite_br(r, br, b);
    }

	public void init(string bg_spritename, int width, int height, int padding_hor, int padding_ver) {
        // If the map or object prefab is unassigned, or the grid already exists, init does
        // nothing.
        if (!check_nullref()) { return; }
        if (is_initialized()) { return; }

        // mapchipblock is a template that stays under this manager; each grid cell is a clone of
        // it, which is why cells find their parts by child name.
        mapchipblock    = new GameObject("mapchipblock");
        mapchipblock.transform.parent = transform;

        // The four quarters sit a quarter unit off the block centre, one in each corner.
        mapchip_ul = Instantiate(prefab_mapchip, new Vector3(-0.25f,  0.25f, 0), Quaternion.identity);
		mapchip_ur = Instantiate(prefab_mapchip, new Vector3( 0.25f,  0.25f, 0), Quaternion.identity);
		mapchip_bl = Instantiate(prefab_mapchip, new Vector3(-0.25f, -0.25f, 0), Quaternion.identity);
		mapchip_br = Instantiate(prefab_mapchip, new Vector3( 0.25f, -0.25f, 0), Quaternion.identity);

        mapchip_ul.transform.parent = mapchipblock.transform;
		mapchip_ur.transform.parent = mapchipblock.transform;
		mapchip_bl.transform.parent = mapchipblock.transform;
		mapchip_br.transform.parent = mapchipblock.transform;

        // These names are what the corner setters pass to FindChild, so they must match.
        mapchip_ul.name = "mapchip_ul";
		mapchip_ur.name = "mapchip_ur";
		mapchip_bl.name = "mapchip_bl";
		mapchip_br.name = "mapchip_br";

		objchip = Instantiate(prefab_objchip, new Vector3(0, 0, 0), Quaternion.identity);
        objchip.transform.parent = mapchipblock.transform;
        objchip.name = "objchip";

        // The upper object chip sits one unit above the block centre.
        hobjchip = Instantiate(prefab_hobjchip, new Vector3(0, 1, 0), Quaternion.identity);
        hobjchip.transform.parent = mapchipblock.transform;
        hobjchip.name = "hobjchip";

        bgtile.init(prefab_bgchip, bg_spritename, width, height, 3);

        mapchipdatad.Clear();

        w = width;
        h = height;
        ph = padding_hor;
        pv = padding_ver;
        // w, h, ph and pv must be stored before get_size is used for the sizes.
        map = new GameObject[get_size()];
        mapnid = new int[get_size()];
        mapid = new int[get_size()];
        
        for (int y = -padding_ver; y < h + padding_ver; ++y) {					
			for (int x = -padding_hor; x < w + padding_hor; ++x) {

                int index = get_index(x, y);
				// y is negated so that rows further down the grid appear lower on screen.
				map[index] = Instantiate(mapchipblock, new Vector3(x, -y, 0), Quaternion.identity);
                map[index].transform.parent = transform;

                map[index].name = "mapchip(" + x + "," + y + ")";
			}
		}

        for (int y = 0; y < h; ++y) {					
			for (int x = 0; x < w; ++x) {
				mapnid[get_index(x, y)] = 0;
			}
		}
		

	}



    //全体にマップチップを設定
    public void register_mapchip(CMapDataManager mapdatamanager) {

        SMapBlockData_SpriteData sp;
        CMapchipData     cmapchipdata;
        CMapBlockData    vmapdata;
        List<int> mapblockid = mapdatamanager.get_mapblockid_list();
		for (int i=0;  i<mapblockid.Count;  ++i) {
            cmapchipdata    = new CMapchipData();
            vmapdata    = mapdatamanager.mapdata(mapblockid[i]);
            


            // The tile keeps its block id and the neighbour id used for joining.
            cmapchipdata.init(vmapdata.block_id(), vmapdata.neighbour_id());

            cmapchipdata.set_icon(vmapdata.icon_image(), vmapdata.icon_color());

            // Each corner takes five sprites from the tile's sheet; the data's dl and dr corners
            // feed the bl and br setters.
            sp = vmapdata.sprite_ul();
            cmapchipdata.set_sprites_ul(get_sprite(vmapdata.sprite_name(), sp.ver), get_sprite(vmapdata.sprite_name(), sp.hor), get_sprite(vmapdata.sprite_name(), sp.obtube), get_sprite(vmapdata.sprite_name(), sp.acute), get_sprite(vmapdata.sprite_name(), sp.flat));

            sp = vmapdata.sprite_ur();
            cmapchipdata.set_sprites_ur(get_sprite(vmapdata.sprite_name(), sp.ver), get_sprite(vmapdata.sprite_name(), sp.hor), get_sprite(vmapdata.sprite_name(), sp.obtube), get_sprite(vmapdata.sprite_name(), sp.acute), get_sprite(vmapdata.sprite_name(), sp.flat));

            sp = vmapdata.sprite_dl();
            cmapchipdata.set_sprites_bl(get_sprite(vmapdata.sprite_name(), sp.ver), get_sprite(vmapdata.sprite_name(), sp.hor), get_sprite(vmapdata.sprite_name(), sp.obtube), get_sprite(vmapdata.sprite_name(), sp.acute), get_sprite(vmapdata.sprite_name(), sp.flat));

            sp = vmapdata.sprite_dr();
            cmapchipdata.set_sprites_br(get_sprite(vmapdata.sprite_name(), sp.ver), get_sprite(vmapdata.sprite_name(), sp.hor), get_sprite(vmapdata.sprite_name(), sp.obtube), get_sprite(vmapdata.sprite_name(), sp.acute), get_sprite(vmapdata.sprite_name(), sp.flat));
            // Dictionary.Add throws if two entries give the same id.
            mapchipdatad.Add(cmapchipdata.mapid(), cmapchipdata);
		}
    }
    public void register_objchip(CIBItemDataManager itemdatamanager, CIBObjectDataManager objectdatamanager) {
        idm = itemdatamanager;
        odm = objectdatamanager;
        // Loads both sheets into the cache ahead of use; the returned sprites are discarded.
        get_sprite(idm.item_imagefile(), 0);
        get_sprite(odm.object_imagefile(), 0);
    }

	//範囲外の描画
    public void set_outside_mapchip(int mapchip) {
        for (int y = -pv; y < h + pv; ++y) {
            for (int x = -ph; x < w + ph; ++x) {
                if (!out_of_range(x, y)) { continue; }
                set_mapchip(x, y, mapchip);
            }
        }

    }
    /// <summary>
    /// Each strip setter fills the padding on one side of a single row or column.
    /// </summary>
    public void set_outside_mapchip_left(int y, int mapchip) {
        for (int x = -ph; x < 0; ++x) {
            set_mapchip(x, y, mapchip);
        }
    }
    public void set_outside_mapchip_right(int y, int mapchip) {
        for (int x = w; x < w + ph; ++x) {
            set_mapchip(x, y, mapchip);
        }
    }
    public void set_outside_mapchip_top(int x, int mapchip) {
        for (int y = -pv; y < 0; ++y) {
            set_mapchip(x, y, mapchip);
        }
    }
    public void set_outside_mapchip_bottom(int x, int mapchip) {
        for (int y = h; y < h + pv; ++y) {
            set_mapchip(x, y, mapchip);
        }
    }


    //マップチップの設置
    public void set_mapchip(int x, int y, int mapchip) {

        // Unknown tile ids and cells past the padding are ignored.
        if (!mapchipdatad.ContainsKey(mapchip)) {
            return;
        }
        if (out_of_range_padding(x, y)) { return; }

        int index = get_index(x, y);
        // The ids are stored before the quarters are drawn, because the quarters compare mapnid at
        // this index with its neighbours.
        mapnid[index] = mapchipdatad[mapchip].neighborid();
        mapid[index]  = mapchip;

        // Neighbours are not redrawn here, so their edges can be stale until refresh_mapchip runs.
        set_mapchip_ul(x, y, mapchip);
        set_mapchip_ur(x, y, mapchip);
        set_mapchip_bl(x, y, mapchip);
        set_mapchip_br(x, y, mapchip);

	}

	//オブジェクト設置
    public void set_objchip(int x, int y, EIBObjectID objid) {
        // Objects are placed only inside the w by h area, never in the padding.
        if (out_of_range(x, y)) { return; }

        CIBItemData     idata;
        CIBObjectData   odata;
        int index = get_index(x, y);
        Transform setobj     = map[index].transform.FindChild("objchip");
        Transform hsetobj    = map[index].transform.FindChild("hobjchip");

        // None clears both the object and the upper chip.
        if (objid == EIBObjectID.None) {
            setobj.GetComponent<SpriteRenderer>().sprite  = null;
            hsetobj.GetComponent<SpriteRenderer>().sprite = null;
            return;
        }
        else if ((int)objid <= idm.max_itemid()) {
            idata   = idm.item((int)objid);
            setobj.GetComponent<SpriteRenderer>().sprite    = get_sprite(idata.item_imagefile(), idata.item_image());
            hsetobj.GetComponent<SpriteRenderer>().sprite   = null;
            return;
        }
        else {
            odata   = odm.objectdata(objid);
            setobj.GetComponent<SpriteRenderer>().sprite    = get_sprite(odm.object_imagefile(), odata.sprite_index());
            // A spriteh_index of -1 means the object has no upper sprite.
            if (odata.spriteh_index() == -1) {
                hsetobj.GetComponent<SpriteRenderer>().sprite   = null;
            }
            else {
                hsetobj.GetComponent<SpriteRenderer>().sprite   = get_sprite(odm.object_imagefile(), odata.spriteh_index());
            }
        }        
    }

    //すべてのマップチップとアイテムを更新                                   お部屋情報
    public void set_mapchip(CDungeonLayer layer) {

        //地下1階部分
        for (int y = 0; y < h; ++y) {
            for (int x = 0; x < w; ++x) {
                set_mapchip(x, y, layer.mapblockid(x, y));
                set_objchip(x, y, (layer.object_id(x, y)));
            }
        }
        
        //セットされていないマップチップを最後にセットする
        set_outside_mapchip(layer.mapblockid_outside());
		
        for (int i = 0; i < layer.num_decoration(); ++i) {
          
            CIBDungeonDecoration deco = layer.decoration(i);
            // x of -1 or -2 picks the left or right strip of row y, and y of -1 or -2 the top or
            // bottom strip of column x; x is checked first, and any other value is skipped.
            if (deco.x == -1) {
                set_outside_mapchip_left(deco.y, (int)deco.blockid);              
            }
            else if (deco.x == -2) {
                set_outside_mapchip_right(deco.y, (int)deco.blockid);
            }
            else if (deco.y == -1) {
                set_outside_mapchip_top(deco.x, (int)deco.blockid);
            }
            else if (deco.y == -2) {
                set_outside_mapchip_bottom(deco.x, (int)deco.blockid);
            }

        }

        
        // Redraws every cell now that all ids are in place, so each edge matches its final
        // neighbours.
        refresh_mapchip();

    }

    //ミニマップ用のアイコン
    public Color[] minimap_icon(int mapchipid) {
        // An unregistered id falls back to the icon of tile 0.
        if (!mapchipdatad.ContainsKey(mapchipid)) {
            return mapchipdatad[0].minimap_icon();
		}
		return mapchipdatad[mapchipid].minimap_icon();
	}

	//隣接をもとに見た目を決めるので、その再計算
    public void refresh_mapchip() {
        for (int y = -pv; y < h+pv; ++y) {
            for (int x = -ph; x < w+ph; ++x) {
                // Cells whose stored id was never registered are skipped by set_mapchip.
                set_mapchip(x, y, mapid[get_index(x, y)]);
            }
        }
    }
	
    //背景の大きさを変更
    public void set_background_scale(int scale) {
        bgtile.set_scale(scale);
    }
    public void set_background_pos(float x, float y, int blocknum_width, int blocknum_height) {
        bgtile.set_player_pos(x, y, blocknum_width, blocknum_height);
    }
    public int width() {
        return w;
    }
    public int height() {
        return h;
    }


    void Start () {
    }

    //常時更新
    void Update () {
        
    }

    public void OnUpdate() {
        // Update is empty, so the background advances only when a caller invokes OnUpdate.
        bgtile.OnUpdate();
    }
}
