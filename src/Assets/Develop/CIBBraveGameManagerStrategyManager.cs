/*
 * Runs the game's per-frame loop by keeping a list of screen strategies and sending input and
 * updates to the one chosen by index. Setup has an order: init_ibbrave loads the CSV data;
 * init_gameobject binds scene objects to ibbrave's data managers; init_sounds stores sound ids in
 * the IBSE and IBBGM statics; init_finished builds the strategies and starts the first one. After
 * that, Update passes key-repeat-filtered and raw flags to the current strategy, advances key
 * repeat, the UI and the map, then runs the strategy's own updates. set_strategy always finishes
 * the current strategy before it starts the next.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

// キーリピート関係
internal class CIBBraveGameManagerKeyRepeat {
	/// <summary>
	/// One repeat tracker per input flag; only these nine flags can ever pass the repeat filter.
	/// Dictionary.Add would throw if a flag were added twice.
	/// </summary>
	private Dictionary<EInputKeyFlag,CKeyRepeat> krs	= new Dictionary<EInputKeyFlag, CKeyRepeat>();
	public CIBBraveGameManagerKeyRepeat(){
		krs.Add( EInputKeyFlag.OK, new CKeyRepeat() );
		krs.Add( EInputKeyFlag.CANCEL, new CKeyRepeat() );
		krs.Add( EInputKeyFlag.NOMOVE, new CKeyRepeat() );
		krs.Add( EInputKeyFlag.MISC, new CKeyRepeat() );
		krs.Add( EInputKeyFlag.OBLIQUE, new CKeyRepeat() );
		krs.Add( EInputKeyFlag.UP, new CKeyRepeat() );
		krs.Add( EInputKeyFlag.DOWN, new CKeyRepeat() );
		krs.Add( EInputKeyFlag.LEFT, new CKeyRepeat() );
		krs.Add( EInputKeyFlag.RIGHT, new CKeyRepeat() );
	}
	/// <summary>
	/// Builds the subset of keyflag whose tracker reports is_valid; flags not in krs are dropped.
	/// Example: keyflag UP|OK with only UP valid returns UP; if none are valid, NONE.
	/// </summary>
	public EInputKeyFlag get_validkeyflags( EInputKeyFlag keyflag ){
		EInputKeyFlag validflags = EInputKeyFlag.NONE;
		foreach ( KeyValuePair<EInputKeyFlag, CKeyRepeat> r in krs){
			if( (EInputKeyFlag.NONE == ( keyflag & r.Key )) ){ continue; }
			if( !r.Value.is_valid() ){ continue; }
			validflags |= r.Key;
		}
		return validflags;
	}
	/// <summary>
	/// Advances every tracker once per frame, pressed or not; Update queries the flags before
	/// calling this, so the check sees the previous frame's counters.
	/// </summary>
	public void OnUpdate(){
		foreach ( KeyValuePair<EInputKeyFlag, CKeyRepeat> r in krs){
			r.Value.frame();
		}
	}
}

////////////////////////////////////////////////////////////////////
// ゲーム用　ストラテジー制御
internal class CIBBraveGameManagerStrategyManager {
	// ゲームオブジェクトへの参照
	public GameObject go_camera;					// 親
	/// <summary>
	/// The go_ references are filled by init_gameobject and are null before it runs.
	/// </summary>
	public GameObject go_eventsystem;				// 親
	public GameObject go_minimap;					// 親
	public GameObject go_mapchip;					// 親

	public CMiniMap		minimap;
	public CMapchipManager	mcmng;
	public CIBAnimationManager animmng;				// 親
	public CIBUserInterface_Title uititle;			// 親
	public CIBUserInterface_Town uitown;			// 親


	// ストラテジー管理用
	private int index;
	/// <summary>
	/// Position in this list is the strategy's index, the number set_strategy takes.
	/// </summary>
	List<CIBBraveGameManagerStrategy> strategy = new List<CIBBraveGameManagerStrategy>();

	/// <summary>
	/// Turns held keys into repeated presses before they reach a strategy.
	/// </summary>
	private CIBBraveGameManagerKeyRepeat	keyrepeat = new CIBBraveGameManagerKeyRepeat();

	// ブレイブ関係
	public	CIBBrave					ibbrave = new CIBBrave();	// 親
	public	CIBSoundManager				bgm = new CIBSoundManager();
	public	CIBSoundManager				se = new CIBSoundManager();

	// クレジット表示用
	CLicenseKey lk = new CLicenseKey();

	////////////////////////////////////////////////////////////
	public CIBBraveGameManagerStrategyManager(){
	}

	/// <summary>
	/// Only the mapchip CSV is parsed here; the other texts go to ibbrave as raw strings. This must
	/// run before init_gameobject, which reads ibbrave's data managers.
	/// </summary>
	public void	init_ibbrave( string csvtxt_mapchip, string csvtxt_character, string csvtxt_language, string csvtxt_items, string csvtxt_objects, string csvtxt_missions, string csvtxt_dungeonstructure, string csvtxt_dungeon, string csvtxt_partnerability ){
		csv.CCSVReader csvreader = new csv.CCSVReader();
		csvreader.load_csv( csvtxt_mapchip );
		ibbrave.init( csvreader, csvtxt_language, csvtxt_character, csvtxt_items, csvtxt_objects, csvtxt_missions, csvtxt_dungeonstructure, csvtxt_dungeon, csvtxt_partnerability );
	}
	/// <summary>
	/// lk is initialised first because uititle.init receives it.
	/// </summary>
	public void	init_gameobject( GameObject gcamera, GameObject geventsystem, GameObject ganim, GameObject gminimap, GameObject gmapchip ){
		// クレジット画面
		lk.init();

		go_camera = gcamera;

		go_eventsystem = geventsystem;

		go_mapchip = gmapchip;
		mcmng = go_mapchip.GetComponent<CMapchipManager>();
		// Sets up the map chip grid with the tower background sprite path and the map size from
		// IBCONST.
		mcmng.init( "Sprites/bgtower/ctowerbg", IBCONST.MAP_WIDTH, IBCONST.MAP_HEIGHT, 5, 5 );
		// Map and object chips come from ibbrave, so its data must already be loaded.
		mcmng.register_mapchip( ibbrave.mapdatamanager() );
		mcmng.register_objchip( ibbrave.itemdatamanager(), ibbrave.objectdatamanager() );

		go_minimap = gminimap;
		minimap = go_minimap.GetComponent<CMiniMap>();
		// The minimap gets the map chip manager that was just set up, so it must come after
		// mcmng.init.
		minimap.init( mcmng );

		// Dungeon, Title and Town are looked up as children of this Canvas object.
		GameObject gc = GameObject.Find( "Canvas" );
		
		animmng = ganim.GetComponent<CIBAnimationManager>();
		animmng.init( GameObject.Find( "Player" ),
						GameObject.Find( "Character" ), 
						gc.transform.FindChild( "Dungeon" ).gameObject,
						go_minimap,
						ibbrave.char_player(),
						ibbrave,
						bgm,
						se,
						mcmng );

		// The title and town UIs are the ones that Update ticks every frame.
		uititle = gc.transform.FindChild( "Title" ).gameObject.GetComponent<CIBUserInterface_Title>();
		uititle.init( lk );
		uitown = gc.transform.FindChild( "Town" ).gameObject.GetComponent<CIBUserInterface_Town>();
		uitown.init();
	}

	/// <summary>
	/// Each pushback_sound call registers a child object under Sounds/SE or Sounds/BGM and returns
	/// an id, which goes into a static field so any code can play that sound.
	/// </summary>
	public void		init_sounds(){
		GameObject gs = GameObject.Find( "Sounds" );

		// SE
		GameObject g = gs.transform.FindChild( "SE" ).gameObject;
		IBSE.MENU		= se.pushback_sound( g.transform.FindChild( "Menu" ).gameObject );
		IBSE.CANCEL		= se.pushback_sound( g.transform.FindChild( "Menu" ).gameObject );
		IBSE.CURSOR		= se.pushback_sound( g.transform.FindChild( "Cursor" ).gameObject );
		IBSE.OK			= se.pushback_sound( g.transform.FindChild( "OK" ).gameObject );
		IBSE.GATE		= se.pushback_sound( g.transform.FindChild( "Gate" ).gameObject );
		IBSE.EQUIP		= se.pushback_sound( g.transform.FindChild( "Equip" ).gameObject );
		IBSE.ATTACK1	= se.pushback_sound( g.transform.FindChild( "Attack1" ).gameObject );
		IBSE.ATTACK2	= se.pushback_sound( g.transform.FindChild( "Attack2" ).gameObject );
		IBSE.BROKEN		= se.pushback_sound( g.transform.FindChild( "Broken" ).gameObject );
		IBSE.DOOR		= se.pushback_sound( g.transform.FindChild( "Door" ).gameObject );
		IBSE.SETUP		= se.pushback_sound( g.transform.FindChild( "Setup" ).gameObject );
		IBSE.PICKUP		= se.pushback_sound( g.transform.FindChild( "Pickup" ).gameObject );
		IBSE.VENDER		= se.pushback_sound( g.transform.FindChild( "Vendor" ).gameObject );
		// BOUGHT registers nothing new; it plays the same sound as OK.
		IBSE.BOUGHT		= IBSE.OK;
		IBSE.ERROR		= se.pushback_sound( g.transform.FindChild( "Error" ).gameObject );

		// BGM
		g = gs.transform.FindChild( "BGM" ).gameObject;
		IBBGM.MINE1			= bgm.pushback_sound( g.transform.FindChild( "Mine1" ).gameObject );
		IBBGM.MINE2			= bgm.pushback_sound( g.transform.FindChild( "Mine2" ).gameObject );
		IBBGM.MINE3			= bgm.pushback_sound( g.transform.FindChild( "Mine3" ).gameObject );
		IBBGM.FOREST1		= bgm.pushback_sound( g.transform.FindChild( "Forest1" ).gameObject );
		IBBGM.FOREST2		= bgm.pushback_sound( g.transform.FindChild( "Forest2" ).gameObject );
		IBBGM.FOREST3		= bgm.pushback_sound( g.transform.FindChild( "Forest3" ).gameObject );
		IBBGM.TOWER1		= bgm.pushback_sound( g.transform.FindChild( "Tower1" ).gameObject );
		IBBGM.TOWER2		= bgm.pushback_sound( g.transform.FindChild( "Tower2" ).gameObject );
		IBBGM.TOWER3		= bgm.pushback_sound( g.transform.FindChild( "Tower3" ).gameObject );
		IBBGM.ALPINE1		= bgm.pushback_sound( g.transform.FindChild( "Alpine1" ).gameObject );
		IBBGM.ALPINE2		= bgm.pushback_sound( g.transform.FindChild( "Alpine2" ).gameObject );
		IBBGM.ALPINE3		= bgm.pushback_sound( g.transform.FindChild( "Alpine3" ).gameObject );
		IBBGM.TOWNDAY		= bgm.pushback_sound( g.transform.FindChild( "TownDay" ).gameObject );
		IBBGM.TOWNEVENING	= bgm.pushback_sound( g.transform.FindChild( "TownEvening" ).gameObject );
		IBBGM.SMITH			= bgm.pushback_sound( g.transform.FindChild( "Smith" ).gameObject );
		IBBGM.PARA			= bgm.pushback_sound( g.transform.FindChild( "Para" ).gameObject );
		IBBGM.TAVERN		= bgm.pushback_sound( g.transform.FindChild( "Tavern" ).gameObject );
		IBBGM.KING			= bgm.pushback_sound( g.transform.FindChild( "King" ).gameObject );
		IBBGM.MINISTER		= bgm.pushback_sound( g.transform.FindChild( "Minister" ).gameObject );
		IBBGM.GENERAL		= bgm.pushback_sound( g.transform.FindChild( "General" ).gameObject );
		IBBGM.MERCHANT		= bgm.pushback_sound( g.transform.FindChild( "Merchant" ).gameObject );
		IBBGM.ACADEMICIAN	= bgm.pushback_sound( g.transform.FindChild( "Academician" ).gameObject );
		IBBGM.BISHOP		= bgm.pushback_sound( g.transform.FindChild( "Bishop" ).gameObject );
	}

	/// <summary>
	/// Each strategy gets strategy.Count before it is added, which equals its list position.
	/// Reordering these blocks changes which index refers to which screen. Index 0, the title
	/// strategy, starts with null parameters.
	/// </summary>
	public void		init_finished(){
		CIBBraveGameManagerStrategy s;

		s = new CIBBraveGameManagerStrategy_Title();
		s.init( strategy.Count, this );
			strategy.Add( s );
		
		s = new CIBBraveGameManagerStrategy_PlayerMove();
		s.init( strategy.Count, this );
			strategy.Add( s );
		
		s = new CIBBraveGameManagerStrategy_Menu();
		s.init( strategy.Count, this );
			strategy.Add( s );
		
		s = new CIBBraveGameManagerStrategy_Menu_Item();
		s.init( strategy.Count, this );
			strategy.Add( s );
		
		s = new CIBBraveGameManagerStrategy_Menu_Item_Command();
		s.init( strategy.Count, this );
			strategy.Add( s );
		
		s = new CIBBraveGameManagerStrategy_Lorvedex();
		s.init( strategy.Count, this );
			strategy.Add( s );
		
		s = new CIBBraveGameManagerStrategy_Town();
		s.init( strategy.Count, this );
			strategy.Add( s );
		
		s = new CIBBraveGameManagerStrategy_HomeStrage();
		s.init( strategy.Count, this );
			strategy.Add( s );
		
		s = new CIBBraveGameManagerStrategy_King();
		s.init( strategy.Count, this );
			strategy.Add( s );
		
		s = new CIBBraveGameManagerStrategy_Client();
		s.init( strategy.Count, this );
			strategy.Add( s );
		
		s = new CIBBraveGameManagerStrategy_Smith();
		s.init( strategy.Count, this );
			strategy.Add( s );
		
		s = new CIBBraveGameManagerStrategy_Para();
		s.init( strategy.Count, this );
			strategy.Add( s );
		
		s = new CIBBraveGameManagerStrategy_Tavern();
		s.init( strategy.Count, this );
			strategy.Add( s );

		index = 0;
		strategy[index].OnStrategyStart( null, null );
	}

	/// <summary>
	/// The old strategy is finished before index changes, so OnStrategyFinish runs on the outgoing
	/// one and OnStrategyStart on the incoming one with both parameters.
	/// </summary>
	public void	set_strategy( int strategy_index, object param1, object param2 ){
		strategy[index].OnStrategyFinish();
		index = strategy_index;
		strategy[index].OnStrategyStart( param1, param2 );
	}


	/// <summary>
	/// Returns bits that are set now but were clear last frame, for bits 0 to 30. Example:
	/// buttonsflag 0b0110 and prevbuttonsflag 0b0010 give 0b0100.
	/// </summary>
	private int	get_buttonsflag_down( int buttonsflag, int prevbuttonsflag ){
		int p = 1;
		int buf = 0;
		for( int i = 0; i < 31; i ++ ){
			if( ( buttonsflag & p ) > 0 && ( prevbuttonsflag & p ) == 0 ){
				buf |= p;
			}
			p = p * 2;
		}
		return buf;
	}	
	public void	Update( int buttonsflag ){
		// Until init_finished has filled the list it is empty and index is 0, so the frame is
		// skipped.
		if( strategy.Count <= index ){ return; }

		// The strategy gets both the repeat-filtered flags and the raw button flags.
		strategy[index].OnKeyDown( (int)keyrepeat.get_validkeyflags( (EInputKeyFlag)buttonsflag ), buttonsflag );
		keyrepeat.OnUpdate();

		// ゲーム自身のUI Update
		uititle.OnUpdate();
		uitown.OnUpdate();

		// マップ
		mcmng.OnUpdate();

		// ストラテジー Update
		strategy[index].Update();
		// UpdateAfter runs after Update within the same frame.
		strategy[index].UpdateAfter();
	}
}
