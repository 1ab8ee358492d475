/// <summary>
/// Static grid-direction helpers. get_dirflag turns a step's signs into an EDirFlag, and get_dirxy
/// turns a flag back into a unit step. The nearest and farest searches use both, together with
/// is_movable and get_dist_sq, to pick one of the eight moves around a cell. The class also packs
/// two ints into one and maps a few item IDs to block types.
/// </summary>
public static class IB
{
	//----------------
	// フラグ操作
	//----------------
	public static EDirFlag get_dirflag( int x , int y )
	{
		// Only the signs count, and corners are tested before axes. For example, (5,-3) gives UR,
		// and (0,0) falls through to NONE.
		if ( x < 0 && y <0 ){
			return EDirFlag.UL;
		}
		if ( x < 0 && 0 < y ){
			return EDirFlag.DL;
		}
		if ( 0 < x && 0 < y ){
			return EDirFlag.DR;
		}
		if ( 0 < x && y < 0 ){
			return EDirFlag.UR;
		}
		if ( y < 0 ){
			return EDirFlag.U;
		}
		if ( x < 0 ){
			return EDirFlag.L;
		}
		if ( 0 < y ){
			return EDirFlag.D;
		}
		if ( 0 < x ){
			return EDirFlag.R;
		}
		return EDirFlag.NONE;
	}
	//----------------
	// フラグ操作
	//----------------
	public static EDirFlag get_dirflag_converse( EDirFlag dirflag )
	{
		switch( dirflag ){
			case EDirFlag.U : return EDirFlag.D;
			case EDirFlag.R : return EDirFlag.L;
			case EDirFlag.D : return EDirFlag.U;
			case EDirFlag.L : return EDirFlag.R;
			case EDirFlag.UL : return EDirFlag.DR;
			case EDirFlag.UR : return EDirFlag.DL;
			case EDirFlag.DL : return EDirFlag.UR;
			case EDirFlag.DR : return EDirFlag.UL;
		}
		return EDirFlag.NONE;
	}
	//----------------
	// フラグ操作
	//----------------
	public static EDirFlag get_dirflag_not( EDirFlag dirflag )
	{
		// This flips every bit and then keeps only the bits inside ANY, so the result holds each
		// direction not in the input. NONE gives ANY.
		return ( EDirFlag )(~( int )dirflag & ( int )EDirFlag.ANY);
	}
	//----------------
	// 一番近いフラグを返す
	//----------------
	public static EDirFlag get_dirflag_nearest( int target_x , int target_y , int character_x , int character_y , EDirFlag movable = EDirFlag.ANY )
	{
		// The best distance starts at the value for staying put, so a move must be at least that
		// close. If none is, NONE is returned.
		int dist = get_dist_sq( target_x , target_y , character_x , character_y );
		int px , py;
		EDirFlag dirflag = EDirFlag.NONE;
		for( py = -1 ; py <= 1 ; py++ ){
			for( px = -1 ; px <= 1 ; px++ ){
				EDirFlag direction = get_dirflag( px , py );
				// The centre cell (0,0) maps to NONE, and is_movable rejects NONE, so standing
				// still is never chosen here.
				if( !is_movable( movable , direction ) ){
					continue;
				}
				int dist2 = get_dist_sq( target_x , target_y , px+character_x , py+character_y );
				// An equal distance replaces the best, so on a tie the later cell in scan order
				// wins. For target (5,0) from (0,0), staying is 25, R is 16 and UR or DR is 17, so
				// the result is R.
				if( dist < dist2 ){
					continue;
				}
				dist = dist2;
				dirflag = direction;
			}
		}
		return dirflag;
	}

	//----------------
	// 一番離れているフラグを返す
	//----------------
	public static EDirFlag get_dirflag_farest( int target_x , int target_y , int character_x , int character_y , EDirFlag movable = EDirFlag.ANY )
	{
		int dist = get_dist_sq( target_x , target_y , character_x , character_y );
		int px , py;
		EDirFlag dirflag = EDirFlag.NONE;
		for( py = -1 ; py <= 1 ; py++ ){
			for( px = -1 ; px <= 1 ; px++ ){
				EDirFlag direction = get_dirflag( px , py );
				if( !is_movable( movable , direction ) ){
					continue;
				}
				int dist2 = get_dist_sq( target_x , target_y , px+character_x , py+character_y );
				// This mirrors the nearest search: a cell is skipped only if it is strictly
				// closer, so equal distances go to the later scanned cell.
				if( dist2 < dist ){
					continue;
				}
				dist = dist2;
				dirflag = direction;
			}
		}
		return dirflag;
	}
	// ----------------
	// 斜めか
	// ----------------
	public static bool is_dirflag_oblique( EDirFlag dirflag )
	{
		return dirflag == EDirFlag.DL || dirflag == EDirFlag.DR || dirflag == EDirFlag.UL || dirflag == EDirFlag.UR;
	}
	//----------------
	// どの方向を向いているか
	//----------------
	public static int get_spritedir( EDirFlag dirflag )
	{
		switch( dirflag )
		{
			case EDirFlag.D:	return 0;
			case EDirFlag.U:	return 1;
			case EDirFlag.R:	return 2;
			case EDirFlag.L:	return 3;
			case EDirFlag.DR:	return 4;
			case EDirFlag.UR:	return 5;
			case EDirFlag.DL:	return 6;
			case EDirFlag.UL:	return 7;
		}
		// Any flag not listed, NONE included, gets index 0, the same as D.
		return 0;
	}
	//----------------
	// 移動制限をもとに、そこに移動するかを返す
	//----------------
	public static bool is_movable( EDirFlag movable , EDirFlag dirflag )
	{
		if( dirflag == EDirFlag.NONE ){
			return false;
		}
		// A direction passes if it shares any bit with the movable mask.
		return !(( movable & dirflag ) == 0 );
	}
	//----------------
	// 距離の二乗
	//----------------
	public static int get_dist_sq( int x1 , int y1 , int x2, int y2 )
	{
		int x = x1-x2;
		int y = y1-y2;
		return x*x + y*y;
	}
	//----------------
	// 座標算出
	//----------------
	public static void get_dirxy( out int x , out int y , EDirFlag dirflag )
	{
		// Both outputs start at zero, so NONE or any unlisted flag gives the step (0,0).
		x = 0;
		y = 0;
		switch( dirflag )
		{
			case EDirFlag.D:
				x=0;
				y=1;
				break;
			case EDirFlag.U:
				x=0;
				y=-1;
				break;
			case EDirFlag.R:
				x=1;
				y=0;
				break;
			case EDirFlag.L:
				x=-1;
				y=0;
				break;
			case EDirFlag.DR:
				x=1;
				y=1;
				break;
			case EDirFlag.UR:
				x=1;
				y=-1;
				break;
			case EDirFlag.DL:
				x=-1;
				y=1;
				break;
			case EDirFlag.UL:
				x=-1;
				y=-1;
				break;
		}
	}
	// ----------------
	// フラグ数算出
	// ----------------
	public static int get_flagnum( EDirFlag flg )
	{
		int n = 0;
		if( ( flg & EDirFlag.D ) != 0 ){n ++;}
		if( ( flg & EDirFlag.DL ) != 0 ){n ++;}
		if( ( flg & EDirFlag.L ) != 0 ){n ++;}
		if( ( flg & EDirFlag.UL ) != 0 ){n ++;}
		if( ( flg & EDirFlag.U ) != 0 ){n ++;}
		if( ( flg & EDirFlag.UR ) != 0 ){n ++;}
		if( ( flg & EDirFlag.R ) != 0 ){n ++;}
		if( ( flg & EDirFlag.DR ) != 0 ){n ++;}
		return n;
	}
	public static int get_param( int loparam , int hiparam )
	{
		// For example, lo 3 and hi 2 give 131075. get_hiloparam then gives back 3 and 2. This
		// round trip holds when loparam is in 0..65535 and both values are non-negative.
		return loparam + hiparam * 65536;
	}
	public static void get_hiloparam( out int loparam , out int hiparam , int param )
	{
		loparam = param % 65536;
		hiparam = param / 65536;
	}
	public static EBlockType get_mineral_blocktype_byitemid( EItemID itemid )
	{
		switch( itemid )
		{
			case	EItemID.Coal:
				return EBlockType.Coal		;
			case	EItemID.Iron:
				return EBlockType.Iron		;
			case	EItemID.Gold	:
				return EBlockType.Gold		;
			case	EItemID.Mithril	:
				return EBlockType.Mithril	;
			case	EItemID.Uranus	:
				return EBlockType.Uranus	;
		}
		// Any item not listed gives NONE.
		return EBlockType.NONE;
	}
	/// <summary>
	/// Both fields are public, static and not readonly, so any code can change these shared values.
	/// </summary>
	public static int reliability_point_max = 6;
	public static int flamecount = 0;

}
