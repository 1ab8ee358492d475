/*
 * Keeps the live state of one dungeon floor on a w-by-h grid: a block id, a character id and a
 * flag byte for each cell, stored row by row through get_index. Objects, dropped items and their
 * parameters share one id slot per cell inside the dungeon structure, and this class reads and
 * writes that slot. init builds the grid from the structure's templates, places decorations and
 * drop items, then rebuilds the stop-point flags once; the mutators that place items or objects
 * can repeat that rebuild. Passability queries combine land, object and character checks chosen by
 * the PSBL bits, and get_movabledir uses them to block diagonal corner cutting. get_memento and
 * set_memento save and restore everything in one fixed order.
 */
using System.Collections.Generic;


public class CDungeonLayer {
	/// <summary>
	/// FLG_VISITED and FLG_STOPPNT are separate bits in one byte per cell, so each can be set or
	/// cleared without touching the other.
	/// </summary>
	const byte FLG_VISITED = 1;	//訪問済み
	const byte FLG_STOPPNT = 2;	//立ち止まり地点
	/// <summary>
	/// An empty charid cell holds -2. character_id also returns it for off-map cells, so
	/// is_exist_character is false outside the grid.
	/// </summary>
	const int NO_CHARACTER = -2;	//キャラクターなし

	CMapDataManager					mdm;
	CIBObjectDataManager			odm;
	CIBItemDataManager				idm;
	CIBDungeonStructure				dgstruct;

	/// <summary>
	/// mapid, charid and flg all have w*h entries and are indexed by get_index.
	/// </summary>
	int[]	mapid;		//ブロックのid
	int[]	charid;		//キャラクターのid
	byte[]	flg;		//フラグ

	int	w, h;	// width, height
	/// <summary>
	/// Both are -1 when the floor has no inner gate; is_innermost tests ix for that value, and
	/// set_innermost sets both to -1.
	/// </summary>
	int	ix, iy;	// 内側への出口の座標
	int	ox, oy;	// 外側への出口の座標
	int	fl;		// フロア数
	/// <summary>
	/// Resolved once in init from the Wall block type for this dungeon and floor, and handed out by
	/// mapblockid_outside.
	/// </summary>
	int	wallid;	//DGリーチ外の壁のID
	int mcount;	// モンスターの数
	int dgnid;	// ダンジョンID

	/// <summary>
	/// Row-major index with no bounds check, so callers guard with out_of_range. With w = 20, the
	/// cell (3, 2) maps to 3 + 2*20 = 43.
	/// </summary>
	int get_index(int x, int y) {
		return x + (y * this.w);
	}

	/// <summary>
	/// The size must match what get_memento pushes: eleven 4-byte ints, two int arrays of w*h
	/// entries, the flag array at one byte per cell, plus 4 bytes for each of the three arrays. For
	/// w = h = 10 the result is 4*(11+100+100) + 100 + 12 = 956.
	/// </summary>
	int memento_size() {
		int INT_TBL_SIZE =
			4 * (1 +			//id
				 1 +			//w
				 1 +			//h
				 1 +			//ix
				 1 +			//iy
				 1 +			//ox
				 1 +			//oy
				 1 +			//fl
				 1 +			//wallid
				 1 +			//mcount
				 1 +			//dgnid
				 (w * h) +		//mapid
				 (w * h)		//charid
				);
		const int ARRAY_HEADER_SIZE = 4 * 3;
		return INT_TBL_SIZE + 
				(w * h) * 1 + 
				ARRAY_HEADER_SIZE;
	}

	/// <summary>
	/// Rebuilds every stop-point bit from scratch, so it must run again after any change to items,
	/// objects or gates. Non-path cells come first, then path ends at branching rooms, then the
	/// cells around both gates.
	/// </summary>
	void refresh_stoppoint() {
		//全点探査しなおして....
		for(int y = 0; y < this.h; y++) {
			for(int x = 0; x < this.w; x++) {
				int xy = get_index(x, y);
				// Only the stop bit is cleared here; the visited bit survives the rebuild.
				flg[xy] = (byte)(flg[xy] & ~FLG_STOPPNT);

				// Corridor cells are not marked by nearby items; they get the bit only from the
				// branch and gate passes below.
				if(mapblocktype(x, y) == EBlockType.Path)	continue;

				//ドロップアイテムならお立ち寄りポイント
				if( drop_itemid(x - 1, y + 1) != 0 ||
				    drop_itemid(x + 0, y + 1) != 0 ||
				    drop_itemid(x + 1, y + 1) != 0 ||
				    drop_itemid(x - 1, y	) != 0 ||
				    drop_itemid(x + 0, y	) != 0 ||
				    drop_itemid(x + 1, y	) != 0 ||
				    drop_itemid(x - 1, y - 1) != 0 ||
				    drop_itemid(x + 0, y - 1) != 0 ||
				    drop_itemid(x + 1, y - 1) != 0	) {
					// An item anywhere in the 3x3 block centred on the cell, the cell included,
					// marks it. Off-map neighbours read 0 through drop_itemid and so never count.
					flg[xy] |= FLG_STOPPNT;
					continue;
				}

				//オブジェクトがあればお立ち寄りポイント
				if(	(object_id(x - 1, y + 1) > 0) ||
					(object_id(x + 0, y + 1) > 0) ||
				    (object_id(x + 1, y + 1) > 0) ||
				    (object_id(x - 1, y	   ) > 0) ||
				    (object_id(x + 0, y	   ) > 0) ||
				    (object_id(x + 1, y	   ) > 0) ||
				    (object_id(x - 1, y - 1) > 0) ||
				    (object_id(x + 0, y - 1) > 0) ||
				    (object_id(x + 1, y	- 1) > 0)	)	{

					// The same 3x3 test for objects, using the raw id compared above zero. Off-map
					// neighbours read EIBObjectID.None.
					flg[xy] |= FLG_STOPPNT;
					continue;	
				}
			}
		}

		//分岐点もお立ち寄りポイント
		for(int i = 0; i < dgstruct.num_path() ; ++i) {
			// Each path has two ends. An end is marked when its room is not a node or has more
			// than two paths, so node rooms with one or two paths act as plain corridor.
			CIBDungeonPath path = dgstruct.path(i);
			
			var room_from = dgstruct.room(path.roomid_from);
			if(!room_from.is_node || 2 < room_from.num_path())	{
				int xy = this.get_index(path.x_roomfrom(), path.y_roomfrom());
				flg[xy] |= FLG_STOPPNT;
			}

			var room_to = dgstruct.room(path.roomid_to);
			if(!room_to.is_node || 2 < room_to.num_path())	{
				int xy = this.get_index(path.x_roomto(), path.y_roomto());
				flg[xy] |= FLG_STOPPNT;
			}
		}

		//内ゲートが分岐で有る場合はお立ち寄りポイントを付加
		if(ix != -1)	{
			// If any orthogonal neighbour of the inner gate is passable, the four orthogonal
			// neighbours are marked; otherwise the four diagonal ones are. Each write is skipped
			// when its cell is off the grid.
			if( is_passable(ix - 1, iy, DGNL.PSBL_ANY) ||
				is_passable(ix + 1, iy, DGNL.PSBL_ANY) ||
				is_passable(ix, iy - 1, DGNL.PSBL_ANY) ||
				is_passable(ix, iy + 1, DGNL.PSBL_ANY)	) {

				if(!out_of_range(ix - 1, iy	 ))	flg[get_index(ix - 1, iy	  )] |= FLG_STOPPNT;
				if(!out_of_range(ix + 1, iy	 ))	flg[get_index(ix + 1, iy	  )] |= FLG_STOPPNT;
				if(!out_of_range(ix	  , iy - 1)) flg[get_index(ix	  , iy - 1)] |= FLG_STOPPNT;
				if(!out_of_range(ix	  , iy + 1))	flg[get_index(ix	  , iy + 1)] |= FLG_STOPPNT;

			} else {

				if(!out_of_range(ix - 1, iy	- 1))	flg[get_index(ix - 1, iy - 1)] |= FLG_STOPPNT;
				if(!out_of_range(ix + 1, iy	- 1))	flg[get_index(ix + 1, iy - 1)] |= FLG_STOPPNT;
				if(!out_of_range(ix - 1, iy	+ 1))	flg[get_index(ix - 1, iy + 1)] |= FLG_STOPPNT;
				if(!out_of_range(ix + 1, iy	+ 1))	flg[get_index(ix + 1, iy + 1)] |= FLG_STOPPNT;
			}

			// The gate cell itself is also marked. The try discards any exception from that write.
			try {
				flg[get_index(ix, iy)] |= FLG_STOPPNT;
			}	catch	{}
		}

		//外ゲートが分岐で有る場合はお立ち寄りポイントを付加
		if(is_passable(ox - 1, oy, DGNL.PSBL_ANY) ||
		   is_passable(ox + 1, oy, DGNL.PSBL_ANY) ||
		   is_passable(ox, oy - 1, DGNL.PSBL_ANY) ||
		   is_passable(ox, oy + 1, DGNL.PSBL_ANY)	) {

			if(!out_of_range(ox - 1, oy	 ))	flg[get_index(ox - 1, oy	  )] |= FLG_STOPPNT;
			if(!out_of_range(ox + 1, oy	 ))	flg[get_index(ox + 1, oy	  )] |= FLG_STOPPNT;
			if(!out_of_range(ox	  , oy - 1)) flg[get_index(ox	  , oy - 1)] |= FLG_STOPPNT;
			if(!out_of_range(ox	  , oy + 1))	flg[get_index(ox	  , oy + 1)] |= FLG_STOPPNT;

		} else {

			if(!out_of_range(ox - 1, oy	- 1))	flg[get_index(ox - 1, oy - 1)] |= FLG_STOPPNT;
			if(!out_of_range(ox + 1, oy	- 1))	flg[get_index(ox + 1, oy - 1)] |= FLG_STOPPNT;
			if(!out_of_range(ox - 1, oy	+ 1))	flg[get_index(ox - 1, oy + 1)] |= FLG_STOPPNT;
			if(!out_of_range(ox + 1, oy	+ 1))	flg[get_index(ox + 1, oy + 1)] |= FLG_STOPPNT;
		}

		// This write has no guard. init always takes the outer gate position from the structure,
		// whereas the inner gate can be absent.
		flg[get_index(ox, oy)] |= FLG_STOPPNT;
	}

	//範囲外ならtrue
	public bool out_of_range(int x, int y) {
		// A cell is valid only when 0 <= x < w and 0 <= y < h. The (-1, -1) used for an absent
		// gate therefore always counts as out of range.
		if(x < 0 || w <= x)		return true;
		if(y < 0 || h <= y)		return true;
		return false;
	}

	/// <summary>
	/// The order matters. The size and arrays come first, then gates, base blocks, the wall id,
	/// decorations and drop items, and finally one stop-point rebuild. Every placement before that
	/// rebuild defers its own refresh.
	/// </summary>
	public void init(int dungeon_id,
					 CMapDataManager			mapdatamanager,
	                 CIBObjectDataManager		objectdatamanager,
	                 CIBItemDataManager			itemdatamanager,
	                 CIBDungeonStructure		dungeonstructure,
	                 int				floor	) {

		dgnid = dungeon_id;
		mdm					= mapdatamanager;
		odm					= objectdatamanager;
		idm					= itemdatamanager;
		dgstruct			= dungeonstructure;
		w					= dgstruct.width();
		h					= dgstruct.height();
		mcount = dgstruct.num_monster();
		// On floors 6, 7 and 8 of IBDungeon.ALPINE the monster count is forced to 4. set_memento
		// applies the same rule again after a restore.
		if(dgnid == IBDungeon.ALPINE) {
			if(floor == 6 || floor == 7 || floor == 8) {
				mcount = 4;
			}
		}

		mapid	= new int[w*h];
		charid	= new int[w*h];
		flg		= new byte[w*h];

		// With no inner gate the coordinates become (-1, -1), which marks the floor as innermost.
		if(dgstruct.inner_gate() == null)	{
			ix = -1; iy = -1;
		}
		else	{
			ix = dgstruct.inner_gate().x;
			iy = dgstruct.inner_gate().y;
		}

		ox = dgstruct.outer_gate().x;
		oy = dgstruct.outer_gate().y;

		fl = floor;

		//ブロックの雛形をコピー
		for(int y = 0; y < h; ++y) {
			for(int x = 0; x < w; ++x) {
				//通路用意
				set_map(x, y, mapblockid_byblocktype(dgstruct.map_blocktype(x, y)));
				//キャラクタのid初期化
				set_character_pos(x, y, NO_CHARACTER, true);
			}
		}

		wallid = mapblockid_byblocktype(EBlockType.Wall);

		//装飾ブロック配置
		for(int i = 0; i < dgstruct.num_decoration() ; i++) {
			CIBDungeonDecoration decoration = dgstruct.decoration(i);
			// Decorations with a negative coordinate are skipped; only the lower bound is checked
			// here.
			if(decoration.x < 0 || decoration.y < 0)	continue;
			set_map(decoration.x, decoration.y, (int)decoration.blockid);
		}

		//ドロップアイテム配置
		for(int i = 0; i < dgstruct.num_dropitem() ; i++) {
			CIBDungeonDropItem dropitem = dgstruct.dropitem(i);
			if(dropitem.is_object())	{
				int objectparam = 0;
				if(dropitem.object_id() == EIBObjectID.Tree || 
				   dropitem.object_id() == EIBObjectID.ScaredTree)
				{
					// Trees start with a parameter of 2, so cutdown succeeds twice before it drops
					// the wood (2, then 1, then 0).
					objectparam = 2;	//伐採に必要な回数
				}

				//ベンダー用
				if(dropitem.object_id() == EIBObjectID.Vender ) {
					// A Vender's parameter is the drop item of a random ENEMY character for this
					// dungeon and floor.
					var charadata = IBData.character.pop_characterdata_rand(dgnid, fl, 
																	(c) => c.type() == ECharacterType.ENEMY);
					objectparam = charadata.dropitem();
				}

				// false defers the stop-point rebuild to the single call after the loop.
				set_objectblock(dropitem.x,
				                dropitem.y,
				                (EIBObjectID)dropitem.objid,
				                objectparam,
				                false);
			}
			else	{
				CIBItemData itemdata = IBData.item.item(dropitem.objid);	// 落ちてるアイテム
				// Items that item_bandable reports true for are placed with a count of 1; all
				// others carry item_times() as their parameter.
				set_dropitem(dropitem.x,
				             dropitem.y,
				             dropitem.objid,
				             (!itemdata.item_bandable() ? itemdata.item_times() : 1),	// 1 or 回数,
				             false);
			}
		}

		refresh_stoppoint();	//ドロップアイテム置いたのでチェック
	}

	//内側の出入口情報を削除して、最奥化する
	public void set_innermost() {
		// Does nothing on an already innermost floor, since (-1, -1) is out of range. It walls
		// over the gate cell but does not rebuild stop points.
		if(out_of_range(ix, iy))	return;
		mapid[get_index(ix, iy)] = mapblockid_byblocktype(EBlockType.Wall);
		this.ix = -1;
		this.iy = -1;
	}

	/// <summary>
	/// The last decimal digit of a mineral block id selects its starting reserve: 0 to 3 map to
	/// RESV_0 to RESV_3, 4 maps to RESV_MAX, and 5 to 9 give 0. For example, id 123 gives RESV_3.
	/// refresh_mineral_chip uses the same groups of ten.
	/// </summary>
	int get_mineral_reserved(int mapblockid) {
		switch(mapblockid % 10)	{
			case 0:		return IBCONST.MINERAL_RESV_0;
			case 1:		return IBCONST.MINERAL_RESV_1;
			case 2:		return IBCONST.MINERAL_RESV_2;
			case 3:		return IBCONST.MINERAL_RESV_3;
			case 4:		return IBCONST.MINERAL_RESV_MAX;
			default:	break;
		}
		return 0;
	}

	/// <summary>
	/// Unknown block ids are ignored. The flags keep only the visited bit, and the cell's object is
	/// cleared with a stop-point rebuild. A mineral block then gets its starting reserve unless
	/// ignore_mineral_reserved is set.
	/// </summary>
	public void set_mapblock(int x, int y, int mapblockid, bool ignore_mineral_reserved = false) {
		CMapBlockData block = mdm.mapdata(mapblockid);
		if(block == null)	return;

		int xy = get_index(x, y);

		mapid[xy] = mapblockid;	//ブロックを変える
		flg[xy] = (byte)(flg[xy] & FLG_VISITED);
		set_objectblock(x, y, EIBObjectID.None, 0, true);		//オブジェクトは削除する

		if(block.is_mineral() && !ignore_mineral_reserved)	{
			int mineral_resv = get_mineral_reserved(mapblockid);
			set_objectparam(x, y, mineral_resv);
		}
	}

	/// <summary>
	/// Collects free cells on the square ring at Chebyshev distance dist around (x, y); dist 0 is
	/// the cell itself. Each cell is encoded as x*100 + y, so (5, 7) becomes 507. Decoding is exact
	/// only while y stays in 0..99.
	/// </summary>
	List<int> get_poslist_passable(int x, int y, int dist) {
		List<int> poslist = new List<int>();

		for(int yy = -dist; yy <= dist; yy++)	{
			for(int xx = -dist; xx <= dist; xx++)	{
								
				int	xadded = xx + x, yadded = yy + y;
				if(out_of_range(xadded, yadded))	continue;

				// Interior cells are skipped. For dist = 2, only cells where |xx| or |yy| equals 2
				// remain.
				if(-dist < yy && yy < dist && -dist < xx && xx < dist)	continue;	//外周のみ探す

				// A candidate needs passable land, no object data and no item.
				if(!is_passable(xadded, yadded, DGNL.PSBL_LAND))	continue;
				if(odm.objectdata(object_id(xadded, yadded)	) != null)	continue;
				if(idm.item(					drop_itemid(xadded, yadded)	) != null)	continue;

				poslist.Add(xadded*100+yadded);
			}
		}

		return poslist;
	}
	
	/// <summary>
	/// Searches rings 0 to 12 outward. The first ring with any candidate is shuffled and its first
	/// entry taken, so the nearest free distance wins with random ties. If nothing is found, the
	/// result is (-1, -1).
	/// </summary>
	void get_dropitem_pos(ref int x, ref int y) {
		int DIST_MAX = 12;

		for(int dist = 0; dist <= DIST_MAX; dist ++)	{
			List<int> poslist = get_poslist_passable(x, y, dist);
			if(poslist.Count == 0)	continue;

			IBFUNC.shuffle_list(poslist);
				
			// Decodes the x*100 + y packing from get_poslist_passable.
			x = poslist[0]/100;
			y = poslist[0]%100;
			return;
		}

		x = -1; y = -1;
	}

	//指定位置に空きがないか探して、見つかった位置にアイテムを置く
	public int set_dropitem_fromcharacter(int x, int y, int itemid) {
		get_dropitem_pos(ref x, ref y);
		if(x == -1)	return -1;
		set_dropitem(x, y, itemid, 1, true);
		return 0;
	}

	public void set_dropitem(int x, int y, int itemid, int objectparam = 0, bool refresh_stoppnt = true) {
		// The item id is written into the same per-cell slot that objects use. is_exist_item later
		// tells items from objects by comparing the id with the largest item id.
		dgstruct.set_objectblock (x, y, (EIBObjectID)itemid, objectparam);
		if(refresh_stoppnt)	refresh_stoppoint();	//ドロップアイテム置いたのでチェック
	}

	public void set_objectblock(int x, int y, EIBObjectID objectid, int objectparam = 0, bool refresh_stoppnt = true) {
		dgstruct.set_objectblock (x, y, objectid, objectparam);
		if(refresh_stoppnt)	refresh_stoppoint();	//ドロップアイテム置いたのでチェック
	}

	public void set_objectparam(int x, int y, int objectparam) {
		// Unlike set_objectblock, this does not rebuild stop points.
		dgstruct.set_objectparam (x, y, objectparam);
	}

	/// <summary>
	/// A raw block write, with no change to flags, objects or mineral reserve; init uses it while
	/// building the grid.
	/// </summary>
	void set_map(int x, int y, int mapblockid) {
		int xy = get_index(x, y);
		mapid[xy] = mapblockid;
	}

	//訪問済みフラグをセットする
	public void set_visited(int x, int y, bool visited) {
		if(out_of_range(x, y))	return;

		int xy = get_index(x, y);
		// Sets or clears only the visited bit; the stop bit is kept.
		flg[xy] = (byte)(visited ? (flg[xy] | FLG_VISITED) : (flg[xy] & ~FLG_VISITED));
	}

	/// <summary>
	/// Selects the graphic stage for a mineral from the amount left. The group base is id/10*10, so
	/// block 57 has base 50. An amount equal to RESV_0 gives base+0, amounts up to RESV_1 give +1,
	/// and so on up to +4.
	/// </summary>
	void refresh_mineral_chip(int x, int y) {
		CMapBlockData block		= mapblock(x, y);

		int now_mining			= dgstruct.map_objectparam(x, y);

		int clip_head			= (block.block_id() / 10)*10;
		
		if(now_mining == IBCONST.MINERAL_RESV_0) {
			set_mapblock(x, y, clip_head + 0, true);
		}
		else
		if(now_mining <= IBCONST.MINERAL_RESV_1) {
			set_mapblock(x, y, clip_head + 1, true);
		}
		else
		if(now_mining <= IBCONST.MINERAL_RESV_2) {
			set_mapblock(x, y, clip_head + 2, true);
		}
		else
		if(now_mining <= IBCONST.MINERAL_RESV_3) {
			set_mapblock(x, y, clip_head + 3, true);
		}
		else {
			set_mapblock(x, y, clip_head + 4, true);
		}

		// set_mapblock cleared the cell's object slot, including its parameter, so the remaining
		// amount is written back here.
		set_objectparam(x, y, now_mining);
	}

	/// <summary>
	/// True only for a mineral block whose remaining amount is not zero. Off-map cells return
	/// false.
	/// </summary>
	public bool is_mineral_left(int x, int y) {
		CMapBlockData block = mapblock(x, y);
		if(block == null)		return false;
		if(!block.is_mineral())	return false;

		int now_mining = dgstruct.map_objectparam(x, y);
		if(now_mining == 0)		return false;

		return true;
	}

	/// <summary>
	/// Returns -1 for a cell that is off-map or not a mineral, and 0 when it is depleted. Otherwise
	/// it removes one unit, updates the block stage and returns 1.
	/// </summary>
	public int mine(int x, int y) {
		CMapBlockData block = mapblock(x, y);
		if(block == null)		return -1;
		if(!block.is_mineral())	return -1;

		int now_mining = dgstruct.map_objectparam(x, y);
		if(now_mining == 0)		return 0;

		dgstruct.set_objectparam(x, y, now_mining-1);

		refresh_mineral_chip(x, y);

		return 1;
	}

	/// <summary>
	/// Returns -1 when there is no Tree object. A positive count is decremented and its old value
	/// returned. At 0, the item named by param1 is dropped on the tree cell, replacing the tree in
	/// the shared slot, and on the neighbour at offset (x_to, y_to), and 0 is returned.
	/// </summary>
	public int cutdown(int x, int y, int x_to, int y_to) {
		CIBObjectData objdata = objectblock(x, y);
		if(objdata == null)	return -1;
		if(objdata.obj_type() != EIBObjectType.Tree)	return -1;

		int num = object_param(x, y);

		if(0 < num)	{
			set_objectparam(x, y, num-1);

		} else {
			CIBItemData itemdata = idm.item(objdata.param1());

			set_dropitem(x, y, itemdata.item_id(), itemdata.item_times()); //木があったところ
			set_dropitem(x + x_to, y + y_to, itemdata.item_id(), itemdata.item_times()); //その隣
		}

		refresh_stoppoint();	//ドロップアイテム置いたのでチェック

		return num;
	}

	/// <summary>
	/// Returns -1 when there is no Door. A nonzero param2 acts as a key mask: with param2 = 4,
	/// keyflag 5 opens the door (4 &amp; 5 = 4) while keyflag 2 returns 1. Opening replaces the
	/// door with the object id in param1 and returns 0.
	/// </summary>
	public int opendoor(int x, int y, int keyflag) {
		CIBObjectData objdata = objectblock(x, y);
		if(objdata == null)	return -1;
		if(objdata.obj_type() != EIBObjectType.Door)	return -1;

		if((objdata.param2() != 0) && (objdata.param2() & keyflag) == 0) {
			return 1;
		}

		//扉ブロックから通路ブロックに変更
		set_objectblock(x, y, (EIBObjectID)objdata.param1(), 0, true);

		//ドロップアイテム置いたのでチェック
		refresh_stoppoint();

		return 0;
	}

	//指定領域のフラグをセットする
	void set_visited_room(int roomid, bool visited) {
		CIBDungeonRoom room = dgstruct.room(roomid);
		if(room == null)return;

		//部屋本体
		for(int y = 0; y < room.height; y++) {
			int left = room.left(y);
			 
			for(int x = left; x <= room.right(y); x++)	{
				set_visited(x, y + room.y, visited);
			}
		}

		//分岐点で接している箇所は閉めない
		if( 2 < room.num_path() || !room.is_node) {
			// Path connecting points are included only for branching or non-node rooms, matching
			// the rule refresh_stoppoint uses.
			for(int i = 0; i < room.num_path() ; ++i) {
				int x = room.path(i).x_connectingpoint(room.roomid);
				int y = room.path(i).y_connectingpoint(room.roomid);

				set_visited(x, y, visited);
			}
		}

		//ゲートの箇所は閉めない
		if(room.has_inner)	set_visited(room.x_innergate(), room.y_innergate(), visited);
		if(room.has_outer)set_visited(room.x_outergate(), room.y_outergate(), visited);
	}

	/// <summary>
	/// A path cell affects only itself. Floor and gate cells affect their whole room, and the given
	/// cell is set last in every case.
	/// </summary>
	public void set_visited_ex(int x, int y, bool visited = true) {
		if(out_of_range(x, y))	return;

		//通路の場合
		if(mapblocktype(x, y) == EBlockType.Path) {
			set_visited(x, y, visited);
			return;
		}

		//部屋の場合
		if(mapblocktype(x, y) == EBlockType.Floor) {
			set_visited_room(dgstruct.get_roomid_included_pos(x, y), visited);

		//内ゲートの場合
		} else if(mapblocktype(x, y) == EBlockType.Inner) {
			set_visited_room(dgstruct.inner_gate().roomid, visited);

		//外ゲートの場合
		} else if(mapblocktype(x, y) == EBlockType.Outer) {
			set_visited_room(dgstruct.outer_gate().roomid, visited);
		}

		//自身もセットする
		int xy = get_index(x, y);
		flg[xy] = (byte)(visited ? (flg[xy] | FLG_VISITED) : (flg[xy] & ~FLG_VISITED));
	}

	//部屋内にオブジェクトが存在するかを返す
	bool is_exist_object_inroom(EIBObjectID objectid, int roomid) {
		//部屋取得
		var room = dgstruct.room(roomid);
		if(room == null)	return false;
		
		// Rows run from top to bottom, and left and right take the row offset from top.
		for(int y = room.top(); y <= room.bottom(); y++) {
			for(int x = room.left(y - room.top()); x <= room.right(y - room.top()); x++) {
				if(object_id(x, y) == objectid)		return true;	//オブジェクトなのでOK
			}
		}

		return false;
	}

	//指定キャラクターをスポーンさせても良いかを返す(戦闘時の移動型スポーン位置用、呼び出し側で空きは確認済みであること)
	public bool is_spawnable(int roomid, ECharacterType ctype) {

		// カカシ不許可
		if(ctype == ECharacterType.ENEMY) {
			// Enemies may not spawn in a room that holds a Scarecrow, and gangs may not spawn in a
			// room that holds a Providence; every other case is allowed.
			if(is_exist_object_inroom(EIBObjectID.Scarecrow, roomid))	return false;
		}

		// 守護者が存在するなら、その部屋にはギャングをスポーンさせない
		if(ctype == ECharacterType.GANG) {
			if(is_exist_object_inroom(EIBObjectID.Providence, roomid))	return false;
		}

		return true;
	}

	public int mapblockid(int x, int y) {
		// Off-map cells report block id 0.
		if(out_of_range(x, y))	return 0;
		return mapid[get_index(x, y)];
	}

	/// <summary>
	/// Decided by block type for five mineral types. mine and is_mineral_left check
	/// block.is_mineral instead.
	/// </summary>
	public bool is_mineral(int x, int y)	{
		EBlockType bktype = mapblocktype(x, y);

		return ( bktype == EBlockType.Coal	||
				 bktype == EBlockType.Iron	||
				 bktype == EBlockType.Gold	||
				 bktype == EBlockType.Mithril	||
				 bktype == EBlockType.Uranus);
	}

	public int mapblockid_outside() {
		return wallid;
	}

	public int num_decoration() {
		return dgstruct.num_decoration();
	}

	public CIBDungeonDecoration decoration(int index) {
		return dgstruct.decoration(index);
	}

	public CMapBlockData mapblock(int x, int y) {
		if(this.out_of_range(x, y))	{
			return null;
		}
		
		return mdm.mapdata(mapid[this.get_index(x, y)]);
	}

	public int mapblockid_byblocktype(EBlockType block_type) {
		// Returns 0 when no block exists for this type, dungeon and floor.
		CMapBlockData block = mdm.mapblockdata_byblocktype(block_type, dgnid, fl);
		if(block == null)		return 0;

		return block.block_id();
	}

	public EBlockType mapblocktype(int x, int y) {
		// NONE is returned both off-map and for block ids with no data.
		if(this.out_of_range(x, y))	return EBlockType.NONE;
		CMapBlockData block = mdm.mapdata(mapid[get_index(x, y)]);
		
		if(block == null)	return EBlockType.NONE;

		return block.block_type();
	}

	public EIBObjectID object_id(int x, int y) {
		if(out_of_range(x, y))	return EIBObjectID.None;

		return dgstruct.map_objectid(x, y);
	}

	/// <summary>
	/// Returns 0 off-map or when the slot holds no item id; otherwise it returns the slot's id.
	/// </summary>
	public int drop_itemid(int x, int y) {
		if(out_of_range(x, y))			return 0;
		if(!is_exist_item(x, y))		return 0;

		return (int)dgstruct.map_objectid(x, y);
	}

	public int object_param(int x, int y) {
		if(out_of_range(x, y))			return 0;

		return dgstruct.map_objectparam(x, y);
	}

	/// <summary>
	/// Returns null for None or for an id that has no object data.
	/// </summary>
	public CIBObjectData objectblock(int x, int y) {
		EIBObjectID objid = object_id(x, y);
		if(objid == EIBObjectID.None)	return null;

		return odm.objectdata(objid);
	}

	public int dungeon_id() {
		return dgnid;
	}

	//オブジェクトが置いても良いなら true
	public bool is_placableobject(int x, int y) {
		// A cell accepts an object only if it passes every PSBL check and holds no object data and
		// no item.
		if(!is_passable(x, y, DGNL.PSBL_ANY))	return false;

		//通れるマス目(そもそも部屋外とかは null)
		var objdata = odm.objectdata(this.object_id(x, y));
		if(objdata != null)							return false;	//通過不可は置けない
		if(is_exist_item(x, y))						return false;	//アイテムの上は無理

		return true;
	}

	//移動可能か
	public bool is_passable(int x, int y, int psbl_flags = DGNL.PSBL_ANY) {
		// Each PSBL bit enables one check: LAND needs a passable block, OBJ needs any object
		// present to be passable, and CHAR needs the cell to have no character. Checks whose bit
		// is clear are skipped.
		if(out_of_range(x, y))	return false;

		if(	((psbl_flags & DGNL.PSBL_LAND) != 0x00) && 
			!mdm.mapdata(mapblockid(x, y)).is_passable()		)	return false;	//通過不可は置けない

		if(((psbl_flags & DGNL.PSBL_OBJ) != 0x00)) {
			var objdata = odm.objectdata(this.object_id(x, y));
			if(objdata != null && !objdata.is_passable())				return false;	//通過不可は置けない
		}
	
		//キャラクターがいるか(今は移動しているかのチェックとして扱っている。位置情報を見ているので、移動したらすぐ位置情報は変わ, る予定)
		if(	((psbl_flags & DGNL.PSBL_CHAR) != 0x00) && 
			(is_exist_character(x, y))	)	return false;

		return true;
	}

	//移動可能かを、対象のサイズも考慮して返す
	public bool is_passable_by(int x, int y, int psbl_flags = DGNL.PSBL_ANY) {

		//チェック対象が通過可能でなければfalse
		bool passable = is_passable(x, y, psbl_flags & ~(DGNL.PSBL_LAND | DGNL.PSBL_OBJ));
		if(!passable)	return false;

		// objectチェック
		if(((psbl_flags & DGNL.PSBL_OBJ) != 0x00)) {
			CIBObjectData objdata = odm.objectdata(this.object_id(x, y));
			if(objdata != null)	{
				if(!objdata.is_passable_by())	return false;
			}
		}
		
		if(((psbl_flags & DGNL.PSBL_LAND) != 0x00))	{
			CMapBlockData		mapblock = this.mapblock(x, y);
			if(mapblock != null) {
				if(!mapblock.is_passable_by())	return false;
			}
		}

		return true;
	}

	/// <summary>
	/// With arround set, returns true if any cell in the 3x3 block around (x, y) is visited;
	/// off-map cells count as unvisited.
	/// </summary>
	public bool is_visited(int x, int y, bool arround = false) {
		if(!arround) {
			if(out_of_range(x, y))		return false;
			return ((flg[get_index(x, y)] & FLG_VISITED) != 0);
		} else {
			bool visited = false;
			for(int j = -1; j <= 1; j++)	{
				for(int i = -1; i <= 1; i++)	{
					visited |= is_visited(x + i, y + j);
				}
			}
			return visited;
		}
	}

	public bool is_exist_item(int x, int y) {
		if(out_of_range(x, y))	{
			return false;
		}
		// The shared slot counts as an item when its id is no greater than max_itemid and is not
		// -1. With a maximum of 500, id 120 is an item but id 600 is not.
		int objid = (int)dgstruct.map_objectid (x, y);
		if(idm.max_itemid() < objid) {
			return false;
		}
		return (objid != -1);
	}

	//キャラクターとかアイテムが居る立ち止り地点かどうか
	public bool is_stoppoint(int x, int y) {
		// No bounds check; callers must pass an in-range cell.
		return ((flg[get_index(x, y)] & FLG_STOPPNT) != 0);
	}

	//幅
	public int width() {
		return this.w; 
	}

	//高さ
	public int height() {
		return this.h; 
	}

	//階数
	public int floor() {
		return this.fl; 
	}

	//内側への出入り口のX座標
	public int x_inner_gateway()	{
		return this.ix; 
	}

	//内側への出入り口のY座標
	public int y_inner_gateway()	{
		return this.iy; 
	}

	//外側への出入り口のX座標
	public int x_outer_gateway()	{
		return this.ox; 
	}

	//外側への出入り口のY座標
	public int y_outer_gateway()	{
		return this.oy; 
	}

	//最奥部ならtrue
	public bool is_outermost() {
		// Floor 0 counts as outermost.
		return this.fl == 0;
	}

	//最深部ならtrue
	public bool is_innermost() {
		// Innermost once the inner gate coordinates are -1.
		return ix == -1; 
	}

	//ダンジョンの中間地点への出入り口が存在するか
	public bool is_exist_inner_exgateway() {
		var dg = dgstruct.inner_exgate();
		if(dg == null)return false;

		return true;
	}

	//ダンジョンの外側への出入り口が存在するか
	public bool is_exist_outer_exgateway() {
		var dg = dgstruct.outer_exgate();
		if(dg == null)return false;

		return true;
	}

	//ダンジョンの中間地点への出入り口のX座標
	public int x_inner_exgateway() {
		// The exgateway coordinate getters return -1 and the destination getters return 0 when the
		// gateway is absent.
		if(!is_exist_inner_exgateway())return -1;
		var dg = dgstruct.inner_exgate();
		return dg.x;
	}

	//ダンジョンの中間地点への出入り口のY座標
	public int y_inner_exgateway() {
		if(!is_exist_inner_exgateway())return -1;
		var dg = dgstruct.inner_exgate();
		return dg.y;
	}

	//ダンジョンの外側への出入り口のX座標
	public int x_outer_exgateway() {
		if(!is_exist_outer_exgateway())return -1;
		var dg = dgstruct.outer_exgate();
		return dg.x;
	}

	//ダンジョンの外側への出入り口のY座標
	public int y_outer_exgateway() {
		if(!is_exist_outer_exgateway())return -1;
		var dg = dgstruct.outer_exgate();
		return dg.y;
	}

	//内側への出入り口かどうか
	public bool is_inner_gateway(int x, int y) {
		return (ix == x) && (iy == y);
	}

	//外側への出入り口かどうか
	public bool is_outer_gateway(int x, int y) {
		return (ox == x) && (oy == y);
	}

	//内側のワープポイントかどうか
	public bool is_inner_exgateway(int x, int y) {
		// An absent gateway compares against (-1, -1), which no in-grid cell can match.
		return x_inner_exgateway() == x && y_inner_exgateway() == y;
	}

	//外側のワープポイントかどうか
	public bool is_outer_exgateway(int x, int y) {
		return x_outer_exgateway() == x && y_outer_exgateway() == y;
	}
	
	//ダンジョンの中間地点への出入り口が示す階層
	public int inner_exgateway_dest() {
		if(!is_exist_inner_exgateway())	return 0;
		var dg = dgstruct.inner_exgate();
		return dg.dest_floor();
	}
	
	//ダンジョンの外側への出入り口が示す階層
	public int outer_exgateway_dest() {
		if(!is_exist_outer_exgateway())	return 0;
		var dg = dgstruct.outer_exgate();
		return dg.dest_floor();
	}

	public void get_roomsize(int x, int y, out int room_x, out int room_y, out int room_width, out int room_height)	{
		room_x =-1; room_y = -1; room_width = -1; room_height = -1;

		if(out_of_range(x, y))		return;
		if(mapblocktype(x, y) != EBlockType.NONE)	return;
	}

	//移動可能な方向
	public EDirFlag get_movabledir(int x, int y, int psbl_flags = DGNL.PSBL_ANY) {
		EDirFlag flag = EDirFlag.NONE;

		//斜め以外のパターン
		if(is_passable(x-1, y+0, psbl_flags))	flag |= EDirFlag.L;
		if(is_passable(x+0, y+1, psbl_flags))	flag |= EDirFlag.D;
		if(is_passable(x+1, y+0, psbl_flags))	flag |= EDirFlag.R;
		if(is_passable(x+0, y-1, psbl_flags))	flag |= EDirFlag.U;

		//斜め
		bool accept_obliquemove;

		//移動先の左上
		if(is_passable(x-1, y-1, psbl_flags))	{
			accept_obliquemove = true;

			//ブロックで移動可能
			if((psbl_flags & DGNL.PSBL_LAND) != 0x00)	{
				if( is_passable_by(x-1, y+0, DGNL.PSBL_LAND) &&
					is_passable_by(x+0, y-1, DGNL.PSBL_LAND)	) {
				} else {
					accept_obliquemove = false;	//一個でもだめならダメ
				}
			}
			//オブジェクトで移動可能
			if((psbl_flags & DGNL.PSBL_OBJ) != 0x00)	{
				if( is_passable_by(x-1, y+0, DGNL.PSBL_OBJ) &&
					is_passable_by(x+0, y-1, DGNL.PSBL_OBJ)	) {
				} else {
					accept_obliquemove = false;	//一個でもだめならダメ
				}
			}

			if(accept_obliquemove)flag |= EDirFlag.UL;
		}
		//移動先の左下
		if(is_passable(x-1, y+1, psbl_flags))	{
			accept_obliquemove = true;

			//ブロックで移動可能
			if((psbl_flags & DGNL.PSBL_LAND) != 0x00)	{
				if( is_passable_by(x-1, y+0, DGNL.PSBL_LAND) &&
					is_passable_by(x+0, y+1, DGNL.PSBL_LAND)	) {
				} else {
					accept_obliquemove = false;	//一個でもだめならダメ
				}
			}
			//オブジェクトで移動可能
			if((psbl_flags & DGNL.PSBL_OBJ) != 0x00)	{
				if( is_passable_by(x-1, y+0, DGNL.PSBL_OBJ) &&
					is_passable_by(x+0, y+1, DGNL.PSBL_OBJ)	) {
				} else {
					accept_obliquemove = false;	//一個でもだめならダメ
				}
			}

			if(accept_obliquemove)flag |= EDirFlag.DL;
		}
		//移動先の右下
		if(is_passable(x+1, y+1, psbl_flags))	{
			accept_obliquemove = true;

			//ブロックで移動可能
			if((psbl_flags & DGNL.PSBL_LAND) != 0x00)	{
				if( is_passable_by(x+1, y+0, DGNL.PSBL_LAND) &&
					is_passable_by(x+0, y+1, DGNL.PSBL_LAND)	) {
				} else {
					accept_obliquemove = false;	//一個でもだめならダメ
				}
			}
			//オブジェクトで移動可能
			if((psbl_flags & DGNL.PSBL_OBJ) != 0x00)	{
				if( is_passable_by(x+1, y+0, DGNL.PSBL_OBJ) &&
					is_passable_by(x+0, y+1, DGNL.PSBL_OBJ)	) {
				} else {
					accept_obliquemove = false;	//一個でもだめならダメ
				}
			}

			if(accept_obliquemove)flag |= EDirFlag.DR;
		}
		//移動先の右上
		if(is_passable(x+1, y-1, psbl_flags))	{
			accept_obliquemove = true;

			//ブロックで移動可能
			if((psbl_flags & DGNL.PSBL_LAND) != 0x00)	{
				if( is_passable_by(x+1, y+0, DGNL.PSBL_LAND) &&
					is_passable_by(x+0, y-1, DGNL.PSBL_LAND)	) {
				} else {
					accept_obliquemove = false;	//一個でもだめならダメ
				}
			}
			//オブジェクトで移動可能
			if((psbl_flags & DGNL.PSBL_OBJ) != 0x00)	{
				if( is_passable_by(x+1, y+0, DGNL.PSBL_OBJ) &&
					is_passable_by(x+0, y-1, DGNL.PSBL_OBJ)	) {
				} else {
					accept_obliquemove = false;	//一個でもだめならダメ
				}
			}

			if(accept_obliquemove)flag |= EDirFlag.UR;
		}

		return flag;
	}

	//x, y からその方向に移動可能か
	public bool is_movable(int x, int y, EDirFlag dirflag, int psbl_flags = DGNL.PSBL_ANY) {
		// Builds the full direction mask, then lets IB.is_movable test dirflag against it.
		return IB.is_movable(get_movabledir(x, y, psbl_flags), dirflag);
	}

	public CIBDungeonStructure dungeonstructure() {
		return this.dgstruct;
	}

	//重複チェック
	public bool is_equal(CDungeonLayer layer) {
		// Two layers count as equal when their floor numbers match; nothing else is compared.
		if(layer.floor() != fl)	return false;

		return true;
	}

	public int character_id(int x, int y) {
		if(out_of_range(x, y))	return NO_CHARACTER;
		return charid[get_index(x, y)];
	}

	/// <summary>
	/// Scans row by row and returns the first match, so it costs w*h in the worst case. Returns
	/// (-1, -1) when the id is not found or is NO_CHARACTER.
	/// </summary>
	public void get_character_pos(out int x, out int y, int character_id) {
		x = -1; y = -1;
		if(character_id == NO_CHARACTER)	return;

		for(int j = 0; j < h; j ++)	{
			for(int i = 0; i < w; i ++)	{
				if(charid[get_index(i, j)] != character_id)	continue;

				x = i; y = j;
				return;
			}
		}
	}

	public void set_character_pos(int x, int y, int character_id, bool delete_prevpos = true) {
		// Deleting the previous position keeps each character id in at most one cell. Writing
		// NO_CHARACTER only clears this cell and searches for nothing.
		if(character_id == NO_CHARACTER)delete_prevpos = false;	//消すときに必要

		if(delete_prevpos)	delete_character_pos(character_id);

		int xy = this.get_index(x, y);
		// The try discards an out-of-range index, so off-grid coordinates are silently ignored.
		try {
			charid[xy] = character_id;
		} catch {
		}
	}

	public void delete_character_pos(int character_id) {
		int x, y;
		get_character_pos(out x, out y, character_id);

		// Nothing happens if the character is not on the grid.
		if(x == -1)	return;	//すでに削除されている

		set_character_pos(x, y, NO_CHARACTER, true);
	}

	public void clear_character_pos() {
		for(int i = 0; i < charid.Length; i ++)	{
			charid[i] = NO_CHARACTER;
		}
	}

	public bool is_exist_character(int x, int y) {
		return (character_id(x, y) != NO_CHARACTER);
	}

	public int num_monster() {
		return mcount;
	}

	/// <summary>
	/// The marker 10000 is pushed first; valid_memento checks it as int 0. The push order must
	/// match both set_memento and memento_size, and the structure goes in as child 0.
	/// </summary>
	public CMemento get_memento() {
		CMemento m = new CMemento();

		int p = 0;
		m.init(memento_size());

		m.push_data( 10000		, ref p );	//id
		m.push_data( w			, ref p );	
		m.push_data( h			, ref p );	
		m.push_data( ix			, ref p );	
		m.push_data( iy			, ref p );	
		m.push_data( ox			, ref p );	
		m.push_data( oy			, ref p );	
		m.push_data( fl			, ref p );	
		m.push_data( wallid		, ref p );	//DGリーチ外の壁のID
		m.push_data( mcount		, ref p );	//モンスターの数
		m.push_data( dgnid		, ref p );	//ダンジョンID
		
		m.push_data( mapid		, ref p, true );	//mapid
		m.push_data( charid		, ref p, true );	//charid
		m.push_data( flg		, ref p, true );	//flg

		m.push_child( dgstruct.get_memento() );

		return m;
	}

	public int set_memento(CMemento m) {
		// Returns -1 without changing any state when the marker is missing, and 0 after a full
		// restore.
		if(!this.valid_memento(m))	return -1;

		int p = 0;

		// The data managers are not saved; they are rebound from the IBData globals on restore.
		this.mdm = IBData.map;
		this.odm = IBData.obj;
		this.idm = IBData.item;

		int id;
		m.pop_data( out id		, ref p );	//id
		m.pop_data( out w		, ref p );
		m.pop_data( out h		, ref p );
		m.pop_data( out ix		, ref p );	
		m.pop_data( out iy		, ref p );	
		m.pop_data( out ox		, ref p );	
		m.pop_data( out oy		, ref p );	
		m.pop_data( out fl		, ref p );	
		m.pop_data( out wallid	, ref p );	//DGリーチ外の壁のID
		m.pop_data( out mcount	, ref p );	//モンスターの数
		m.pop_data( out dgnid	, ref p );	//ダンジョンID
		m.pop_data( out mapid	, ref p, -1 );	//mapid
		m.pop_data( out charid	, ref p, -1 );	//charid
		m.pop_data( out flg	 	, ref p, -1 );	//flg

		// A fresh structure is built from child 0, replacing the previous reference.
		dgstruct = new CIBDungeonStructure();
		dgstruct.set_memento( m.get_child(0) );

		// 浅層６階から８階は強制的に４モンスター
		if(dgnid == IBDungeon.ALPINE) {
			if(fl == 6 || fl == 7 || fl == 8) {
				mcount = 4;
			}
		}

		return 0;
	}

	//m が復帰可能か
	public bool valid_memento(CMemento m) {
		return ( 10000 == m.get_int(0) );
	}
}
