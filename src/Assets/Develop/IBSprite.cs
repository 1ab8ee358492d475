/*
 * Holds static lookup tables for sprites, colours, sound ids and dungeon music. Each character's
 * sprites are one flat array split into blocks by direction. get_animationsprite_index finds the
 * block start plus an action offset, and get_charimg adds the frame number. Portraits and
 * landscapes are read through the PR_ and LS_ indices. IBSE and IBBGM hold ids that the strategy
 * manager's init_sounds sets at run time. get_dungeonbgm picks one of three tracks for a dungeon
 * by floor band.
 */
using System.Collections.Generic;
using UnityEngine;

///////////////////////////////////////////////////////////////////
// SPRITE MANAGE 

public static class IBSPRITE {
	// キャラクター画像　のロード
	public static Dictionary<string,Sprite[]>	charimg = new Dictionary<string,Sprite[]>();

	// 武器等(盾は視点の方向で分けない)　のロード
	public static List<Sprite[]>				swordimg = new List<Sprite[]>();
	/// <summary>
	/// The per-direction split used for swords does not apply to shields.
	/// </summary>
	public static List<Sprite[]>				swordaimg = new List<Sprite[]>();
	public static List<Sprite[]>				shieldimg = new List<Sprite[]>();

	// アイテム画像のロード
	public static Sprite[]	icon_item			= null;
	/// <summary>
	/// The portrait arrays start as null and must be loaded before any portrait accessor runs,
	/// since the accessors index them directly.
	/// </summary>
	public static Sprite[]	icon_reliability	= null;
	public static Sprite[]	portrait			= null;

	// 背景画像のロード
	public static Sprite[]	landscape = new Sprite[15];

	/// <summary>
	/// Offsets within a direction block: attack +4, damage +4+3 = 7; the player also has a use-item
	/// slot at +8, while other characters return -1 for it. Example: player, dir 2, attack gives
	/// 2*COUNT_ONEDIR_IMAGE_PLAYER+4.
	/// </summary>
	public static int			get_animationsprite_index( int dir, int act, bool is_player ){
		////////////////////////////////////
		// DIR は上から 下、左、右、上
		////////////////////////////////////
		// ANIM順 通常、攻撃、びっくり、死亡、死亡後 
		// 下通常
		// 下攻撃
		// 下びっくり
		// 下死亡
		// 下死亡後
		// 左通常
		// 左攻撃
		// 左びっくり
		// 左死亡
		// 左死亡後
		// 右通常
		// 右攻撃
		// 右びっくり
		// 右死亡
		// 右死亡後
		// 上通常
		// 上攻撃
		// 上びっくり
		// 上死亡
		// 上死亡後
		////////////////////////////////////

		if( is_player ){
			if( CHARACTERANIM.ATTACK == act ){ return dir*CHARACTERANIM.COUNT_ONEDIR_IMAGE_PLAYER+4; }
			if( CHARACTERANIM.DAMAGE == act ){ return dir*CHARACTERANIM.COUNT_ONEDIR_IMAGE_PLAYER+4+3; }
			if( CHARACTERANIM.USEITEM == act ){ return dir*CHARACTERANIM.COUNT_ONEDIR_IMAGE_PLAYER+4+3+1; }	// 予備.
			return dir*CHARACTERANIM.COUNT_ONEDIR_IMAGE_PLAYER;
		}

		if( CHARACTERANIM.ATTACK == act ){ return dir*CHARACTERANIM.COUNT_ONEDIR_IMAGE+4; }
		if( CHARACTERANIM.DAMAGE == act ){ return dir*CHARACTERANIM.COUNT_ONEDIR_IMAGE+4+3; }
		if( CHARACTERANIM.USEITEM == act ){ return -1; }					// ない.
		return dir*CHARACTERANIM.COUNT_ONEDIR_IMAGE;
	}

	/// <summary>
	/// Returns null for a character name that was never loaded; otherwise it returns block start
	/// plus the frame index.
	/// </summary>
	public static Sprite get_charimg( string charname, int dir, int act, bool is_player, int index ){
		if( !charimg.ContainsKey( charname ) ){ return null; }
		Sprite[] imgs = charimg[charname];
		int idx = get_animationsprite_index( dir, act, is_player ) + index;
		return imgs[idx];
	}

	/// <summary>
	/// Returns null for any client not listed here; the king has his own accessor.
	/// </summary>
	public static Sprite client_portrait( IBCLIENT client_id ){
		switch( client_id ){
		case IBCLIENT.MINISTER:
			return portrait[IBSPRITE.PR_MINISTER];
		case IBCLIENT.GENERAL:
			return portrait[IBSPRITE.PR_GENERAL];
		case IBCLIENT.MERCHANT:
			return portrait[IBSPRITE.PR_MERCHANT];
		case IBCLIENT.BISHOP:
			return portrait[IBSPRITE.PR_BISHOP];
		case IBCLIENT.ACADEMICIAN:
			return portrait[IBSPRITE.PR_ACADEMICIAN];
		default:
			return null;
		}
	}

	public static Sprite portrait_king(){ return portrait[IBSPRITE.PR_KING]; }
	/// <summary>
	/// Any partner not listed falls back to the smith portrait.
	/// </summary>
	public static Sprite partner_portrait( IBPARTNER partner ){
		switch( partner ){
		case IBPARTNER.smith:
			return portrait[IBSPRITE.PR_SMITH];
		case IBPARTNER.para:
			return portrait[IBSPRITE.PR_PARA];
		case IBPARTNER.rookie:
			return portrait[IBSPRITE.PR_ROOKIE];
		case IBPARTNER.swiftrunner:
			return portrait[IBSPRITE.PR_SWIFTRUNNER];
		case IBPARTNER.ex_sergeant:
			return portrait[IBSPRITE.PR_EXSERGEANT];
		default:
			return portrait[IBSPRITE.PR_SMITH];
		}
	}
	public static Sprite portrait_smith(){ return portrait[IBSPRITE.PR_SMITH]; }
	public static Sprite portrait_para(){ return portrait[IBSPRITE.PR_PARA]; }
	public static Sprite portrait_barman(){ return portrait[IBSPRITE.PR_BARMAN]; }
	public static Sprite portrait_rookie(){ return portrait[IBSPRITE.PR_ROOKIE]; }
	public static Sprite portrait_swiftrunner(){ return portrait[IBSPRITE.PR_SWIFTRUNNER]; }
	public static Sprite portrait_exsergeant(){ return portrait[IBSPRITE.PR_EXSERGEANT]; }


	/// <summary>
	/// The LS_ values 0 to 14 index landscape, which has exactly 15 slots.
	/// </summary>
	public static int LS_HOMETOWN_DAY		= 0;
	public static int LS_HOMETOWN_EVENING	= 1;
	public static int LS_TOWN_DAY			= 2;
	public static int LS_TOWN_EVENING		= 3;
	public static int LS_TRIP				= 4;
	public static int LS_HOME				= 5;
	public static int LS_KING				= 6;
	public static int LS_MINISTER			= 7;
	public static int LS_GENERAL			= 8;
	public static int LS_MERCHANT			= 9;
	public static int LS_BISHOP				= 10;
	public static int LS_ACADEMICIAN		= 11;
	public static int LS_WEAPONSHOP			= 12;
	public static int LS_PARA				= 13;
	public static int LS_TAVERN				= 14;
	/// <summary>
	/// The PR_ values 0 to 11 index portrait.
	/// </summary>
	public static int PR_KING				= 0;
	public static int PR_MINISTER			= 1;
	public static int PR_GENERAL			= 2;
	public static int PR_MERCHANT			= 3;
	public static int PR_BISHOP				= 4;
	public static int PR_ACADEMICIAN		= 5;
	public static int PR_SMITH				= 6;
	public static int PR_PARA				= 7;
	public static int PR_BARMAN				= 8;
	public static int PR_ROOKIE				= 9;
	public static int PR_SWIFTRUNNER		= 10;
	public static int PR_EXSERGEANT			= 11;
}

public static class IBCOLOR {
	public static Color MISSIONLIST_PLANE			= new Color(1.0f, 1.0f, 1.0f, 1.0f );
	/// <summary>
	/// An unmet mission is drawn in white at 0.75 alpha; met missions are tinted yellow, or green
	/// when all are met.
	/// </summary>
	public static Color MISSIONLIST_NOT_ENOUGH		= new Color(1.0f, 1.0f, 1.0f, 0.75f );
	public static Color MISSIONLIST_ENOUGH			= new Color(1.0f, 1.0f, 0.5f, 1.0f );
	public static Color MISSIONLIST_ENOUGH_ALL		= new Color(0.6f, 1.0f, 0.6f, 1.0f );
	public static Color DELIVERLIST_PLANE			= new Color(1.0f, 1.0f, 1.0f, 1.0f );
}

public static class IBSE {
	public static int MENU;
	public static int OK;
	public static int CANCEL;
	public static int CURSOR;
	public static int GATE;

	public static int EQUIP;
	public static int ATTACK1;
	public static int ATTACK2;
	public static int BROKEN;
	public static int ERROR;
	public static int BOUGHT;

	public static int DOOR;
	public static int SETUP;
	public static int PICKUP;
	public static int VENDER;

	/// <summary>
	/// A sword value of -1 or 1 plays ATTACK1; any other value plays ATTACK2.
	/// </summary>
	public static int attack( int equiped_sword ){ return (-1 == equiped_sword || 1 == equiped_sword )? ATTACK1 : ATTACK2; }
}

public static class IBBGM {
	public static int MINE1;
	public static int MINE2;
	public static int MINE3;
	public static int FOREST1;
	public static int FOREST2;
	public static int FOREST3;
	public static int TOWER1;
	public static int TOWER2;
	public static int TOWER3;
	public static int ALPINE1;
	public static int ALPINE2;
	public static int ALPINE3;
	public static int TOWNDAY;
	public static int TOWNEVENING;
	public static int SMITH;
	public static int PARA;
	public static int TAVERN;
	public static int KING;
	public static int MINISTER;
	public static int GENERAL;
	public static int MERCHANT;
	public static int ACADEMICIAN;
	public static int BISHOP;

	/// <summary>
	/// Floors below LAYER_SPLIT use track 1, below twice that track 2, and above that track 3. If
	/// LAYER_SPLIT were 10, floor 15 would give MINE2. Alpine uses LAYER_SPLIT_MOUNTAIN instead,
	/// and an unknown dungeon gets MINE1.
	/// </summary>
	public static int get_dungeonbgm( int dungeon_id, int floor ){
		if( dungeon_id == IBDungeon.MINE ){
			if( floor < IBCONST.LAYER_SPLIT ){ return MINE1; }
			else if( floor < IBCONST.LAYER_SPLIT * 2 ){ return MINE2; }
			return MINE3;
		}
		if( dungeon_id == IBDungeon.FOREST ){
			if( floor < IBCONST.LAYER_SPLIT ){ return FOREST1; }
			else if( floor < IBCONST.LAYER_SPLIT * 2 ){ return FOREST2; }
			return FOREST3;
		}
		if( dungeon_id == IBDungeon.CLOCKTOWER ){
			if( floor < IBCONST.LAYER_SPLIT ){ return TOWER1; }
			else if( floor < IBCONST.LAYER_SPLIT * 2 ){ return TOWER2; }
			return TOWER3;
		}
		if( dungeon_id == IBDungeon.ALPINE ){
			if( floor < IBCONST.LAYER_SPLIT_MOUNTAIN ){ return ALPINE1; }
			else if( floor < IBCONST.LAYER_SPLIT_MOUNTAIN * 2 ){ return ALPINE2; }
			return ALPINE3;
		}
		return MINE1;
	}
}
