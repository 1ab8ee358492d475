/*
 * Builds a grid of background tile objects from a numbered sprite series, each tile running a
 * sprite animation, and moves the grid with the player. init must run first: it loads the sprites,
 * sizes the grid, creates the tiles and applies the scale. set_scale, set_player_pos and OnUpdate
 * then walk the same grid, finding each tile through get_index.
 */
using UnityEngine;
using System.Collections.Generic;

class CMapChipBG {

    int w;
    int h;

    int bw;
    int bh;

    /// <summary>
    /// Extra tiles on each side of the w by h grid.
    /// </summary>
    int px;
    int py;

    int scl;

    List<GameObject>        bgtile  = new List<GameObject>();
    List<CSpriteAnimation>  bganim  = new List<CSpriteAnimation>();

    List<Sprite>            sps 	= new List<Sprite>();

    public CMapChipBG() {
        w = 0;
        h = 0;
    }

    /// <summary>
    /// Loads sprite_name plus each number from no_from to no_to in format, keeping the first sprite
    /// at each path; each path must yield at least one sprite or sp[0] throws.
    /// </summary>
    void load_sprite(string sprite_name, int no_from, int no_to, string format = "00") {
		
		deleteobj();
		for (int i=no_from;  i <= no_to; ++i) {
			string path = sprite_name + i.ToString(format);
			Sprite[] sp = Resources.LoadAll<Sprite>(path);
			sps.Add(sp[0]);
		}
	}

    /// <summary>
    /// Maps grid coordinates, which start at -px and -py, to a list position. With w = 10 and px =
    /// py = 3 a row holds 16 tiles, so (-3,-3) gives 0 and (0,0) gives 3 + 16*3 = 51, matching the
    /// y-outer, x-inner order in which init adds tiles.
    /// </summary>
    int get_index(int x, int y) {
        return (x + px) + (w + px * 2) * (y + py);
    }

    //読み込んだスプライトの一覧を消去
    void deleteobj() {
        sps.Clear();
        w = 0;
        h = 0;
    }

    //デストラクタ
    ~CMapChipBG() {
        deleteobj();
    }

    public void init(GameObject prefab_bgtile, string sprite_name, int width, int height, int scale) {

		load_sprite(sprite_name, 0, 29);
        bw = width  / 2;
		bh = height / 2;
        w = width  / 2 / 4;
        h = height / 2 / 4;		
        px = 3;
		py = 3;

        GameObject gametile = GameObject.Find("GameManager");
        GameObject bgtmp    = gametile.transform.FindChild("BGChips").gameObject;

        for (int y = -py; y < h + py; ++y) {
            for (int x = -px; x < w + px; ++x) {
                gametile = Object.Instantiate(prefab_bgtile, new Vector3(0, 0, 0), Quaternion.identity);
                gametile.transform.parent = bgtmp.transform;
                bgtile.Add(gametile);
                CSpriteAnimation csa = gametile.GetComponent<CSpriteAnimation>();
                csa.init(3);
                csa.pushback_sprite(0, sps);
                csa.play(0);
                bganim.Add(csa);
            }
        }
        set_scale(scale);
    }

    //サイズ変更
    public void set_scale(int scale) {
        scl = scale;
        for (int y = -py; y < h + py; ++y) {
            for (int x = -px; x < w + px; ++x) {
                int index = get_index(x, y);
                bgtile[index].transform.localScale = new Vector3(scale, scale, 1);
                bgtile[index].transform.position   = new Vector3(scale * x, -scale * y, 0);
            }
        }
    }

    public void set_player_pos(float x, float y, int blocknum_width, int blocknum_height) {        
        // This scales x by 1 minus scl*bw/4/blocknum_width, with scl*bw/4 in integer math; scl =
        // 2, bw = 40, x = 50 and blocknum_width = 100 give 50 - 20*0.5 = 40.
        float x_new = x - scl * bw / 4 * (x / blocknum_width);
        float y_new = -y + scl * bh / 4 * (y / blocknum_height);        
        for (int yy = -py; yy < h + py; ++yy) {
            for (int xx = -px; xx < w + px; ++xx) {
                int index = get_index(xx, yy);         
                bgtile[index].transform.position   = new Vector3(scl * xx + x_new, -scl * yy + y_new, 0);
            }
        }
    }

    public void OnUpdate() {
        for (int y = -py; y < h + py; ++y) {
            for (int x = -px; x < w + px; ++x) {
                int index = get_index(x, y);
                bganim[index].OnUpdate();
            }
        }
    }

}
