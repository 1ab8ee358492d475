/*
 * Drives the sprite animation of map characters and the player's sword and shield overlays on
 * Unity game objects. An animation ID is the sum of an action number, a direction offset in steps
 * of 10 and a level offset in steps of 100. CCharacterAnimManager registers every direction and
 * action of a sprite sheet under these IDs on each character's CSpriteAnimation. It keeps the
 * characters in a dictionary keyed by character ID, with -1 as the player, and forwards move,
 * attack, visibility and delete requests to them. CCharacterAnim holds level, direction and state
 * in SCharacterAnim and replays the sprite animation when the resulting ID changes.
 * CCAPlayerWeapon places the equipment each update from per-frame CSV offsets read through
 * CCAPlayerWeaponAdjust, after the manager's OnUpdate has advanced every character.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using csv;

// 共通定数
public static class CHARACTERANIM
{
	public const int KEYFRAME_INTERVAL = 15; // キーフレーム間隔
	public const int KEYFRAME_INTERVAL_ATTACK = 8;
	public const int KEYFRAME_INTERVAL_USEITEM = 16;
	public const int KEYFRAME_INTERVAL_BEDOWN = 1;

	public const int COUNT_ONEDIR_IMAGE = 8;
	public const int COUNT_ONEDIR_IMAGE_PLAYER = 14;
	public const int COUNT_DIR = 8; // 方向パターン数
	public const int COUNT_PLAYERLEVEL = 3;

	public const int COUNT_KEYFRAME_WALK = 4; // 歩行アニメーションのキーフレーム数
	public const int COUNT_KEYFRAME_ATTACK = 3; // 攻撃アニメーションのキーフレーム数
	public const int COUNT_KEYFRAME_DAMAGE = 1; 
	public const int COUNT_KEYFRAME_USEITEM = 7;
	public const int COUNT_KEYFRAME_BEDOWN1 = 16; 
	public const int COUNT_KEYFRAME_BEDOWN2 = 16; 

	public const int P1 = 0; // ステータスインデックス1のボーナスインデックス
	public const int P2 = 100; // ステータスインデックス2のボーナスインデックス
	public const int P3 = 200; // ステータスインデックス3のボーナスインデックス

	public const int D = 0; // 下
	public const int U = 10; // 上
	public const int R = 20; // 右
	public const int L = 30; // 左
	public const int DR = 40; // 右下
	public const int UR = 50; // 右上
	public const int DL = 60; // 左下
	public const int UL = 70; // 左上

	public const int WALK = 1; // 歩行
	public const int ATTACK = 2; // 攻撃アニメーション
	public const int DAMAGE = 3; // ダメージアニメーション
	public const int USEITEM = 4;
	public const int BEDOWN = 5;
	public const int SLEEP = 6; // 止まり

	/// <summary>
	/// Builds an ID from an action, a direction index from 0 to 7 and a level from 0 to 2; ATTACK
	/// (2), direction 3 and level 1 give 2 + 3*10 + 1*100 = 132. The direction here is an index,
	/// not one of the D to UL offsets, which already include the factor of 10.
	/// </summary>
	public static int get_animid(int act, int dir, int playerlevel = 0)
	{
		return act + dir * U + playerlevel * P2;
	}
}

// アニメーションIDを定義
// id = bonus + p1 + d + act
// bonus : 0 lv1
//         1 lv2
//         2 lv3
// p1 : 0 D
//      1 U
//      2 R
//      3 L
//      4 DR
//      5 UR
//      6 DL
//      7 UL
// act : 1 歩行
//       2 近接攻撃
//       3 ダメージ
public struct SCharacterAnim
{
	public int plevel; // プレイヤーレベル
	public int dir; // 方向 P1 Uや DRを指す値が入る
	public int state; // 状態 WALKやATTACKを指す値が入る

	/// <summary>
	/// Passing -1 leaves a field unchanged, so no field can be set to -1 through this method.
	/// </summary>
	public void set_anim(int new_plv = -1, 
							   int new_dir = -1, 
							   int new_state = -1)
	{
		if (new_plv != -1) {plevel = new_plv;}
		if (new_dir != -1) {dir = new_dir;}
		if (new_state != -1) {state = new_state;}
	}

	/// <summary>
	/// Adds the three fields as stored, so the sum matches an ID from get_animid only when plevel
	/// holds a level offset such as P2 and dir an offset such as R; plevel 0, dir R and state WALK
	/// give 21.
	/// </summary>
	public int characteranim()
	{
		return plevel + dir + state;
	}

	/// <summary>
	/// Maps a direction flag to its offset; a flag outside the eight cases keeps the current
	/// direction.
	/// </summary>
	int get_dir(EDirFlag dirflag)
	{
		switch (dirflag)
		{
		case EDirFlag.D : return CHARACTERANIM.D;
		case EDirFlag.U : return CHARACTERANIM.U;
		case EDirFlag.R : return CHARACTERANIM.R;
		case EDirFlag.L : return CHARACTERANIM.L;
		case EDirFlag.DR : return CHARACTERANIM.DR;
		case EDirFlag.UR : return CHARACTERANIM.UR;
		case EDirFlag.DL : return CHARACTERANIM.DL;
		case EDirFlag.UL : return CHARACTERANIM.UL;
		}
		return dir;
	}
	public void set_dir(EDirFlag dirflag)
	{
		dir = this.get_dir(dirflag);
	}

	/// <summary>
	/// Reverse of get_dir; a dir value that is none of the eight offsets reports D.
	/// </summary>
	public EDirFlag get_dirflag()
	{
		switch (dir)
		{
		case CHARACTERANIM.D : return EDirFlag.D;
		case CHARACTERANIM.U : return EDirFlag.U;
		case CHARACTERANIM.R : return EDirFlag.R;
		case CHARACTERANIM.L : return EDirFlag.L;
		case CHARACTERANIM.DR : return EDirFlag.DR;
		case CHARACTERANIM.UR : return EDirFlag.UR;
		case CHARACTERANIM.DL : return EDirFlag.DL;
		case CHARACTERANIM.UL : return EDirFlag.UL;
		}
		return EDirFlag.D;
	}
}

// キャラクタ画像アニメーション Lv3未対応
public class CCharacterAnim
{
	// アニメーション中のキーフレーム (0: 先頭, 攻撃が当たる最後のフレーム, アイテムを掲げるフレーム)
	public enum ESpriteIndex { IDLE1 = 0, ATTACK = CHARACTERANIM.COUNT_KEYFRAME_ATTACK - 1, ITEM = CHARACTERANIM.COUNT_KEYFRAME_USEITEM - 2 }

	CGameObjectMove gom_player; // 移動
	CSpriteAnimation sa_player; // アニメーション
	SCharacterAnim panim;
	GameObject parent; // 親ゲームオブジェクト
	/// <summary>
	/// Character ID; create_player uses -1 for the player.
	/// </summary>
	int cid;

	public CCharacterAnim()
	{
	}

	/// <summary>
	/// Without a game object only the ID is stored and parent stays null, which OnUpdate checks
	/// before touching the components. With one, the movement and sprite components are taken from
	/// it and the state starts as walking down at level animlv.
	/// </summary>
	public void init(int character_id, 
					 int animlv, 
					 GameObject gameobject = null)
	{
		cid = character_id;
		if (gameobject != null)
		{
			parent = gameobject;
			// 移動クラスの取得
			gom_player = gameobject.GetComponent<CGameObjectMove>();
			// アニメーション格納クラスの取得
			sa_player = gameobject.GetComponent<CSpriteAnimation>();
			sa_player.init(CHARACTERANIM.KEYFRAME_INTERVAL);
			set_anim(animlv, CHARACTERANIM.D, CHARACTERANIM.WALK);
		}
	}

	public void set_anim(int new_plv = -1, int new_dir = -1, int new_state = -1)
	{
		panim.set_anim(new_plv, new_dir, new_state);
	}

	public void pushback_sprite
	(
		int animid, 
		List<Sprite> animationsprite, 
		int keyframe_interval = -1)
	{
		sa_player.pushback_sprite(animid, animationsprite, keyframe_interval);
	}

	public float x()
	{
		return gom_player.x();
	}

	public float y()
	{
		return gom_player.y();
	}

	/// <summary>
	/// Adds 0.3 before truncating, so a position of 4.75 gives 5 and 4.6 gives 4; move() measures
	/// its direction from this tile.
	/// </summary>
	public int x_int()
	{
		return (int)(gom_player.x() + 0.3f);
	}

	public int y_int()
	{
		return (int)(gom_player.y() + 0.3f);
	}

	/// <summary>
	/// Truncates the destination without the 0.3 offset used by x_int.
	/// </summary>
	public int x_dest()
	{
		return (int)gom_player.x_dest();
	}

	public int y_dest()
	{
		return (int)gom_player.y_dest();
	}

	public int loop_count()
	{
		return sa_player.loop_count();
	}

	public int sprite_index()
	{
		return sa_player.sprite_index();
	}

	public bool on_the_move()
	{
		return gom_player.on_the_move();
	}

	public bool on_the_move_nextframe()
	{
		return gom_player.on_the_move_nextframe();
	}

	public void set_dir(EDirFlag dirflag)
	{
		panim.set_dir(dirflag);

		// play is called only when the new direction yields a different ID, so repeating the
		// current direction leaves the running animation untouched.
		if (sa_player.animid() != panim.characteranim())
		{
			sa_player.play(panim.characteranim());
		}
	}

	public EDirFlag dirflag()
	{
		return panim.get_dirflag();
	}

	public int dir()
	{
		return panim.dir;
	}

	public void set_state(int state)
	{
		panim.set_anim(-1, -1, state);

		// Attack and sleep always call play from index 0, even when the ID is unchanged, so each
		// call starts them over; any other state calls play only when the ID changes.
		if (state == CHARACTERANIM.ATTACK)
		{
			sa_player.play(panim.characteranim(), 0);
		}
		else if (state == CHARACTERANIM.SLEEP)
		{
			sa_player.play(panim.characteranim(), 0);
		}
		else if (sa_player.animid() != panim.characteranim())
		{
			sa_player.play(panim.characteranim());
		}
	}

	public void play(int start_index = -1)
	{
		sa_player.play(panim.characteranim(), start_index);
	}

	// x,yへ移動
	public void set_pos(int x, int y)
	{
		gom_player.set_pos(x,y);
	}

	/**
		@brief キャラクタの移動
		@param target_x : 移動先x座標
		@param target_y : 移動先y座標
		@param quickly : true nowait false wait
		@param sleep : 寝てる
	**/
	public void move(int target_x, int target_y, bool quickly, bool sleep)
	{
		// The direction comes from the target minus the rounded current tile and is set before the
		// sleep check, so a sleeping character still turns toward the target but stays in place.
		EDirFlag dirflag = IB.get_dirflag(target_x - x_int(), target_y - y_int());
		set_dir(dirflag);

		if (sleep)
		{
			set_state(CHARACTERANIM.SLEEP);
			return;
		}

		// With quickly the position jumps straight to the target; otherwise the move is handed to
		// moveto.
		if (quickly)
		{
			gom_player.set_pos(target_x, target_y);
		}
		else
		{
			gom_player.moveto(target_x, target_y, 0.5f);
		}
	}

	/**
		@brief キャラクタの表示切替
		@param visible true : 表示
		@param visible false : 表示しない
	**/
	public void set_visible(bool visible)
	{
		parent.SetActive(visible);
	}

	/**
		@brief キャラクタの表示状態取得
		@return true if 表示
		@return false else
	**/
	public bool is_visible()
	{
		// activeSelf reports the object's own flag, so it can be true while an inactive ancestor
		// still hides it.
		return parent.activeSelf;
	}

	// 攻撃開始 方向を指定しなかったらそのままの方向で攻撃する
	public void attack()
	{
		// Without this check a second call would reach set_state, which restarts the attack from
		// index 0 each time.
		if (state() == CHARACTERANIM.ATTACK)
		{
			// 攻撃中の場合は終了（ループ防止）
			return;
		}

		set_state(CHARACTERANIM.ATTACK);
	}

	// アイテム使用開始
	public void useitem()
	{
		set_state(CHARACTERANIM.USEITEM);
	}

	// 更新
	public void OnUpdate()
	{
		// parent is null when init got no game object or after return_gameobj, and then nothing is
		// updated.
		if (parent == null)
		{
			return;
		}

		// Movement advances before the sprite animation in each update.
		gom_player.OnUpdate();
		sa_player.OnUpdate();
	}

	public GameObject go_parent()
	{
		return parent;
	}

	public int state()
	{
		return panim.state;
	}

	public int character_id()
	{
		return cid;
	}

	/// <summary>
	/// Hands the game object to the caller and clears parent, so later OnUpdate calls on this
	/// instance do nothing; deletechar destroys the returned object.
	/// </summary>
	public GameObject return_gameobj()
	{
		GameObject temp = parent;
		parent = null;
		return temp;
	}
}

/// <summary>
/// An animation command with up to three untyped parameters.
/// </summary>
class SAnimCmd
{
	public EAnimationCommand command;
	public object param1;
	public object param2;
	public object param3;

	public SAnimCmd(EAnimationCommand cmd, object p1, object p2, object p3)
	{
		command = cmd;
		param1 = p1;
		param2 = p2;
		param3 = p3;
	}

	/// <summary>
	/// Convert.ToInt32 returns 0 for a null parameter and throws for a value it cannot convert;
	/// param2_int and param3_int behave the same.
	/// </summary>
	public int param1_int()
	{
		return Convert.ToInt32(param1);
	}

	public int param2_int()
	{
		return Convert.ToInt32(param2);
	}

	public int param3_int()
	{
		return Convert.ToInt32(param3);
	}
}

/// <summary>
/// Per-keyframe, per-direction offsets, sprite numbers and behind flags for one equipment piece,
/// taken from the rows of an adjustment CSV.
/// </summary>
class CCAPlayerWeaponAdjust
{
	/// <summary>
	/// Indexed first by keyframe, one CSV row each, and then by direction 0 to 7; adjy and adjs
	/// have the same shape.
	/// </summary>
	List<List<int>> adjx = new List<List<int>>();
	List<List<int>> adjy = new List<List<int>>();
	List<List<int>> adjs = new List<List<int>>();
	/// <summary>
	/// One flag per direction, taken from the first matching row only.
	/// </summary>
	List<bool> bhd = new List<bool>();

	public CCAPlayerWeaponAdjust()
	{}

	public void init
	(
		csv.CCSVReader adjust_csv,
		string adjust_name)
	{
		bool bfirst = false;
		int row;
		int dir;
		int anim_index = 0;
		adjx.Clear();
		adjy.Clear();
		adjs.Clear();
		bhd.Clear();
		// Every row whose first cell equals adjust_name becomes the next keyframe in file order;
		// other rows are skipped, and with no match all lists stay empty.
		for (row = 0;row < adjust_csv.num_row();row++)
		{
			if (adjust_csv.s_cell(0,row) != adjust_name)
			{
				continue;
			}
			adjx.Add(new List<int>());
			adjy.Add(new List<int>());
			adjs.Add(new List<int>());
			// Each direction uses four columns starting at dir*4+1: x offset, y offset, behind
			// flag and sprite number, so direction 2 reads columns 9 to 12.
			for (dir = 0;dir < count_dir();dir++)
			{
				if (bfirst == false)
				{
					// Any value other than 0, including -1, counts as behind.
					bhd.Add(adjust_csv.si_cell(dir * 4 + 3,row,-1) == 0 ? false : true);
				}
				adjx[anim_index].Add(adjust_csv.si_cell(dir * 4 + 1,row,-1));
				adjy[anim_index].Add(adjust_csv.si_cell(dir * 4 + 2,row,-1));
				adjs[anim_index].Add(adjust_csv.si_cell(dir * 4 + 4,row,-1));
			}
			bfirst = true;
			anim_index ++;
		}
	}

	/// <summary>
	/// index must be below count_anim() and dir below count_dir(); the same holds for adjust_y and
	/// adjust_sprite.
	/// </summary>
	public int adjust_x(int dir, int index)
	{
		return adjx[index][dir];
	}

	public int adjust_y(int dir, int index)
	{
		return adjy[index][dir];
	}

	public int adjust_sprite(int dir, int index)
	{
		return adjs[index][dir];
	}

	public int count_dir()
	{
		return CHARACTERANIM.COUNT_DIR;
	}

	public int count_anim()
	{
		// Number of keyframe rows read for this name.
		return adjx.Count;
	}

	public bool is_behind(int dir)
	{
		return bhd[dir];
	}
}

// プレイヤー武器装備表現
class CCAPlayerWeapon
{
	GameObject go_parent; // プレイヤーの親
	GameObject go_sword; // 剣のゲームオブジェクト
	/// <summary>
	/// Each piece has a front and a behind object, and refresh_sprite keeps at most one of each
	/// pair active.
	/// </summary>
	GameObject go_swordb; // プレイヤー裏の剣のゲームオブジェクト
	GameObject go_shield;
	GameObject go_shieldb;
	SpriteRenderer sr_sword;
	SpriteRenderer sr_swordb;
	SpriteRenderer sr_shield;
	SpriteRenderer sr_shieldb;
	CCharacterAnim player; // プレイヤーのアニメーション取得用
	Sprite[] sp_sword;
	Sprite[] sp_sword_attack;
	Sprite[] sp_shield;
	/// <summary>
	/// Values seen at the previous OnUpdate, compared to refresh sprites only when direction, state
	/// or keyframe changes.
	/// </summary>
	int prevdir;
	int prevstate;
	int prevind;
	/// <summary>
	/// Offset tables for walking, attack and damage: sw, swa and swd for the sword, sh, sha and shd
	/// for the shield.
	/// </summary>
	CCAPlayerWeaponAdjust sw = new CCAPlayerWeaponAdjust ();
	CCAPlayerWeaponAdjust swa = new CCAPlayerWeaponAdjust ();
	CCAPlayerWeaponAdjust swd = new CCAPlayerWeaponAdjust ();
	CCAPlayerWeaponAdjust sh = new CCAPlayerWeaponAdjust ();
	CCAPlayerWeaponAdjust sha = new CCAPlayerWeaponAdjust ();
	CCAPlayerWeaponAdjust shd = new CCAPlayerWeaponAdjust ();

	public CCAPlayerWeapon()
	{}

	// プレイヤーゲームオブジェクトと子供に持たせてるゲームオブジェクトの取得
	public void init(GameObject go_player, CCharacterAnim playeranim, string adjust_csvtxt)
	{
		// playeranim must already be initialized, since its direction, state and sprite index are
		// read at the end. The four child objects are found by name, and all but the front sword
		// are deactivated.
		go_parent = go_player;
		go_sword = go_parent.transform.FindChild("PlayerSword").gameObject;
		go_swordb = go_parent.transform.FindChild("PlayerSwordBehind").gameObject;
		go_shield = go_parent.transform.FindChild("PlayerShield").gameObject;
		go_shieldb = go_parent.transform.FindChild("PlayerShieldBehind").gameObject;
		sr_sword = go_sword.GetComponent<SpriteRenderer>();
		sr_swordb = go_swordb.GetComponent<SpriteRenderer>();
		sr_shield = go_shield.GetComponent<SpriteRenderer>();
		sr_shieldb = go_shieldb.GetComponent<SpriteRenderer>();
		go_swordb.SetActive(false);
		go_shield.SetActive(false);
		go_shieldb.SetActive(false);
		// The CSV text is parsed once and each table picks its own rows by the name in the first
		// column.
		csv.CCSVReader csv = new csv.CCSVReader();
		csv.init();
		csv.load_csv(adjust_csvtxt);
		sw.init(csv,"sword");
		swa.init(csv,"sword(attack)");
		swd.init(csv,"sword(damaged)");
		sh.init(csv,"shield");
		sha.init(csv,"shield(attack)");
		shd.init(csv,"shield(damaged)");

		player = playeranim;
		prevdir = IB.get_spritedir(player.dirflag());
		prevstate = player.state();
		prevind = player.sprite_index();
	}

	// 剣装備、引数は剣の画像
	public void set_sword
	(
		Sprite[] sprite_sword,
		Sprite[] sprite_sword_attack)
	{
		// Refreshes with state 0 and index 0, which is not ATTACK, so the plain sword sprite for
		// the current direction shows at once.
		prevdir = IB.get_spritedir(player.dirflag());
		sp_sword = sprite_sword;
		sp_sword_attack = sprite_sword_attack;
		refresh_sprite(prevdir, 0, 0);
		return;
	}

	public void unset_sword()
	{
		// Clearing the arrays makes later refresh_sprite calls keep both sword objects hidden.
		go_sword.SetActive(false);
		go_swordb.SetActive(false);
		sp_sword = null;
		sp_sword_attack = null;
	}

	// 盾装備、引数は盾の画像
	public void set_shield(Sprite[] sprite_shield)
	{
		prevdir = IB.get_spritedir(player.dirflag());
		sp_shield = sprite_shield;
		refresh_sprite(prevdir, 0, 0);
		return;
	}

	public void unset_shield()
	{
		go_shield.SetActive(false);
		go_shieldb.SetActive(false);
		sp_shield = null;
	}

	/// <summary>
	/// Front or behind is chosen from the walking tables sw and sh in every state. During an attack
	/// keyframe 0 shows the plain sword and later keyframes the attack sword; the shield has one
	/// sprite per direction only. dir indexes the eight-entry sprite arrays.
	/// </summary>
	void refresh_sprite(int dir, int state, int sprite_index)
	{
		if (sw.is_behind(dir) == true)
		{
			go_sword.SetActive(false);
			if (sp_sword == null)
			{
				go_swordb.SetActive(false);
			}
			else
			{
				if (state == CHARACTERANIM.ATTACK)
				{
					go_swordb.SetActive(true);
					if (sprite_index == 0)
					{
						sr_swordb.sprite = sp_sword[dir];
					}
					else
					{
						sr_swordb.sprite = sp_sword_attack[dir];
					}
				}
				else
				{
					go_swordb.SetActive(true);
					sr_swordb.sprite = sp_sword[dir];
				}
			}
		}
		else
		{
			go_swordb.SetActive(false);
			if (sp_sword == null)
			{
				go_sword.SetActive(false);
			}
			else
			{
				if (state == CHARACTERANIM.ATTACK)
				{
					go_sword.SetActive(true);
					if (sprite_index == 0)
					{
						sr_sword.sprite = sp_sword[dir];
					}
					else
					{
						sr_sword.sprite = sp_sword_attack[dir];
					}
				}
				else
				{
					go_sword.SetActive(true);
					sr_sword.sprite = sp_sword[dir];
				}
			}
		}

		if (sh.is_behind(dir) == true)
		{
			go_shield.SetActive(false);
			if (sp_shield == null)
			{
				go_shieldb.SetActive(false);
			}
			else
			{
				go_shieldb.SetActive(true);
				sr_shieldb.sprite = sp_shield[dir];
			}
		}
		else
		{
			go_shieldb.SetActive(false);
			if (sp_shield == null)
			{
				go_shield.SetActive(false);
			}
			else
			{
				go_shield.SetActive(true);
				sr_shield.sprite = sp_shield[dir];
			}
		}
	}

	/// <summary>
	/// Only walking, attack and damage update the equipment; in any other state nothing changes,
	/// prevstate included, so the pieces keep their last sprite and position until one of these
	/// three states returns.
	/// </summary>
	public void OnUpdate()
	{
		float x;
		float y;
		// 方向を取得
		int dir = IB.get_spritedir(player.dirflag());
		int ind;
		x = go_parent.transform.position.x;
		y = go_parent.transform.position.y;

		// 歩行時の装備表現		
		if (player.state() == CHARACTERANIM.WALK)
		{
			// The keyframe index also selects the table row, so each table needs a row for every
			// keyframe its animation reaches.
			ind = player.sprite_index();
			// A walking keyframe change alone needs no refresh, because walking shows the plain
			// sprite on every frame.
			if (dir != prevdir || prevstate != player.state())
			{
				this.refresh_sprite(dir, player.state(), ind);
			}
			// CSV offsets are in 1/128 world units, and y is subtracted so a positive CSV y moves
			// the piece down; an x offset of 64 moves it 0.5 right. Front and behind objects are
			// both placed, whichever is active.
			go_sword.transform.position = new Vector3(x + sw.adjust_x(dir, ind) / 128.0f,
			                                          y - sw.adjust_y(dir, ind) / 128.0f);
			go_swordb.transform.position = new Vector3(x + sw.adjust_x(dir, ind) / 128.0f,
			                                           y - sw.adjust_y(dir, ind) / 128.0f);
			go_shield.transform.position = new Vector3(x + sh.adjust_x(dir, ind) / 128.0f,
			                                           y - sh.adjust_y(dir, ind) / 128.0f);
			go_shieldb.transform.position = new Vector3(x + sh.adjust_x(dir, ind) / 128.0f,
			                                            y - sh.adjust_y(dir, ind) / 128.0f);
			prevdir = dir;
			prevstate = player.state();
			prevind = ind;
		}
		// 攻撃時の装備表現
		else if (player.state() == CHARACTERANIM.ATTACK)
		{
			ind = player.sprite_index();
			// On entering attack the sprites reset to keyframe 0; afterwards they follow the
			// keyframe index, and a direction change alone waits for the next index change.
			if (prevstate != player.state())
			{
				prevind = 0;
				this.refresh_sprite(dir, player.state(), 0);
			}
			else if (prevind != ind)
			{
				this.refresh_sprite(dir, player.state(), ind);
			}
			go_sword.transform.position = new Vector3(x + swa.adjust_x(dir, ind) / 128.0f,
			                                          y - swa.adjust_y(dir, ind) / 128.0f);
			go_swordb.transform.position = new Vector3(x + swa.adjust_x(dir, ind) / 128.0f,
			                                           y - swa.adjust_y(dir, ind) / 128.0f);
			go_shield.transform.position = new Vector3(x + sha.adjust_x(dir, ind) / 128.0f,
			                                           y - sha.adjust_y(dir, ind) / 128.0f);
			go_shieldb.transform.position = new Vector3(x + sha.adjust_x(dir, ind) / 128.0f,
			                                            y - sha.adjust_y(dir, ind) / 128.0f);
			prevdir = dir;
			prevstate = player.state();
			prevind = ind;
		}
		// 被ダメ時の装備表現
		else if (player.state() == CHARACTERANIM.DAMAGE)
		{
			ind = player.sprite_index();
			// Damage refreshes sprites only on entering the state.
			if (prevstate != player.state())
			{
				this.refresh_sprite(dir, player.state(), ind);
			}
			go_sword.transform.position = new Vector3(x + swd.adjust_x(dir, ind) / 128.0f,
			                                          y - swd.adjust_y(dir, ind) / 128.0f);
			go_swordb.transform.position = new Vector3(x + swd.adjust_x(dir, ind) / 128.0f,
			                                           y - swd.adjust_y(dir, ind) / 128.0f);
			go_shield.transform.position = new Vector3(x + shd.adjust_x(dir, ind) / 128.0f,
			                                           y - shd.adjust_y(dir, ind) / 128.0f);
			go_shieldb.transform.position = new Vector3(x + shd.adjust_x(dir, ind) / 128.0f,
			                                            y - shd.adjust_y(dir, ind) / 128.0f);
			prevdir = dir;
			prevstate = player.state();
			prevind = ind;
		}
	}
}

// キャラクタ画像アニメーションマネージャ（CCharacterAnimクラスの取得も行う）
public class CCharacterAnimManager
{
	GameObject playeritem; // アイコン表示用の親ゲームオブジェクト
	SpriteRenderer playeritem_sr;
	Sprite[] itemicons; // アイテムアイコン
	/// <summary>
	/// The player is stored under -1 and other characters under their own IDs.
	/// </summary>
	Dictionary<int,CCharacterAnim> chars = new Dictionary<int,CCharacterAnim>(); // 各キャラクタアニメーション配列
	CCAPlayerWeapon weapon = new CCAPlayerWeapon(); // プレイヤーの武器装備表現

	public CCharacterAnimManager()
	{
	}

	Sprite[] get_sprites
	(
		string imgname
	)
	{
		// Sheets are cached in IBSPRITE.charimg by name, so each is loaded from Resources/Sprites
		// once and then shared.
		if (IBSPRITE.charimg.ContainsKey(imgname))
		{
			return IBSPRITE.charimg[imgname];
		}
	
		Sprite[] ss = Resources.LoadAll<Sprite>("Sprites/" + imgname);
		IBSPRITE.charimg.Add(imgname,ss);
		return ss;
	}

	// キャラクタ装備用のsword,画像のsword,attack画像のshieldを取得
	void load_weaponimage(string swordfile, string shieldfile)
	{
		Sprite[] sword = Resources.LoadAll<Sprite>("Sprites/" + swordfile); //sword
		Sprite[] shield = Resources.LoadAll<Sprite>("Sprites/" + shieldfile); //shield
		Sprite[] sws;
		int i,j;
		// A sword sheet holds 16 sprites per sword, eight plain directions then eight attack
		// directions; an incomplete last set is dropped by the integer division. For sword 1,
		// direction 3 the plain sprite is 1*16+3 = 19 and the attack sprite 27.
		int wcnt = sword.Length / CHARACTERANIM.COUNT_DIR / 2; //剣の種類を取得
		for (i = 0;i < wcnt;i++) //剣の数
		{
			sws = new Sprite[CHARACTERANIM.COUNT_DIR];
			for (j = 0;j < CHARACTERANIM.COUNT_DIR;j ++) //方向
			{
				sws[j] = sword[i * CHARACTERANIM.COUNT_DIR * 2 + j];
			}
			// Sets are appended, so an equip index is the position in these lists.
			IBSPRITE.swordimg.Add(sws);

			sws = new Sprite[CHARACTERANIM.COUNT_DIR];
			for (j = 0;j < CHARACTERANIM.COUNT_DIR;j ++) //方向
			{
				sws[j] = sword[i * CHARACTERANIM.COUNT_DIR * 2 + CHARACTERANIM.COUNT_DIR + j];
			}
			IBSPRITE.swordaimg.Add(sws);
		}

		// Shields use eight sprites each, one per direction.
		wcnt = shield.Length / CHARACTERANIM.COUNT_DIR; //盾の種類を取得
		for (i = 0;i < wcnt;i++)
		{
		sws = new Sprite[CHARACTERANIM.COUNT_DIR];
			for (j = 0;j < CHARACTERANIM.COUNT_DIR;j ++) //方向
			{
				sws[j] = shield[i * CHARACTERANIM.COUNT_DIR + j];
			}
			IBSPRITE.shieldimg.Add(sws);
		}
	}

	// アニメーションのキーフレーム、アニメーションの追加
	void init_spriteanimation(CCharacterAnim charanim
							, string imgname
							, float animspeed
							, int plv = 0)
	{
		// Registers six animations for each of the eight directions under get_animid IDs at this
		// level; sheet positions come from IBSPRITE.get_animationsprite_index, told whether this
		// is the player by an ID of -1.
		Sprite[] sprites = get_sprites(imgname);
		List<Sprite> animsprite = new List<Sprite>();
		int index;
		for (var dir = 0;dir < CHARACTERANIM.COUNT_DIR;dir++)
		{
			// 移動
			animsprite.Clear();
			index = IBSPRITE.get_animationsprite_index(dir,CHARACTERANIM.WALK,charanim.character_id() == -1);
			for (var i = 0;i < CHARACTERANIM.COUNT_KEYFRAME_WALK;i++)
			{
				animsprite.Add(sprites[index + i]);
			}
			// Walking and sleeping divide the interval by animspeed and truncate: speed 2.0 gives
			// 7, speed 0.5 gives 30. The other animations use fixed intervals.
			charanim.pushback_sprite(CHARACTERANIM.get_animid(CHARACTERANIM.WALK,dir,plv)
									,animsprite
									,(int)(CHARACTERANIM.KEYFRAME_INTERVAL / animspeed));

			// 攻撃
			animsprite.Clear();
			index = IBSPRITE.get_animationsprite_index(dir,CHARACTERANIM.ATTACK,charanim.character_id() == -1);
			for (var i = 0;i < CHARACTERANIM.COUNT_KEYFRAME_ATTACK;i++)
			{
				animsprite.Add(sprites[index + i]);
			}
			charanim.pushback_sprite(CHARACTERANIM.get_animid(CHARACTERANIM.ATTACK,dir,plv)
									,animsprite
									,CHARACTERANIM.KEYFRAME_INTERVAL_ATTACK);

			// ダメージ
			animsprite.Clear();
			index = IBSPRITE.get_animationsprite_index(dir,CHARACTERANIM.DAMAGE,charanim.character_id() == -1);
			for (var i = 0;i < CHARACTERANIM.COUNT_KEYFRAME_DAMAGE;i++)
			{
				animsprite.Add(sprites[index + i]);
			}
			charanim.pushback_sprite(CHARACTERANIM.get_animid(CHARACTERANIM.DAMAGE,dir,plv)
									,animsprite
									,CHARACTERANIM.KEYFRAME_INTERVAL);

			// アイテム使用
			animsprite.Clear();
			index = IBSPRITE.get_animationsprite_index(dir,CHARACTERANIM.USEITEM,charanim.character_id() == -1);
			// After the loop i is 6, so the seventh keyframe repeats the sixth image at index+5.
			// Without images (-1) seven nulls are pushed, so the ID still exists with the same
			// frame count.
			if (index != -1)
			{
				int i;
				for (i = 0;i < CHARACTERANIM.COUNT_KEYFRAME_USEITEM - 1;i++)
				{
					animsprite.Add(sprites[index + i]);
				}
				animsprite.Add(sprites[index + i - 1]);
			}
			else
			{
				// 画像なし
				for (var i = 0;i < CHARACTERANIM.COUNT_KEYFRAME_USEITEM;i++)
				{
					animsprite.Add(null);
				}
			}
			charanim.pushback_sprite(CHARACTERANIM.get_animid(CHARACTERANIM.USEITEM,dir,plv)
									,animsprite
									,CHARACTERANIM.KEYFRAME_INTERVAL_USEITEM);
			animsprite.Clear();

			// 寝蹴り
			animsprite.Clear();
			// The down animation reuses the damage image: 16 solid frames and then 16 blank/image
			// pairs, 48 frames at interval 1, which makes the character blink.
			index = IBSPRITE.get_animationsprite_index(dir,CHARACTERANIM.DAMAGE,charanim.character_id() == -1);
			for (var i = 0;i < CHARACTERANIM.COUNT_KEYFRAME_BEDOWN1;i++)
			{
				animsprite.Add(sprites[index]);
			}
			for (var i = 0;i < CHARACTERANIM.COUNT_KEYFRAME_BEDOWN2;i++)
			{
				animsprite.Add(null);
				animsprite.Add(sprites[index]);
			}
			charanim.pushback_sprite(CHARACTERANIM.get_animid(CHARACTERANIM.BEDOWN,dir,plv)
									,animsprite
									,CHARACTERANIM.KEYFRAME_INTERVAL_BEDOWN);

			// 止まり
			animsprite.Clear();
			// Sleep shows the first walking frame alone.
			index = IBSPRITE.get_animationsprite_index(dir,CHARACTERANIM.WALK,charanim.character_id() == -1);
			animsprite.Add(sprites[index]);
			charanim.pushback_sprite(CHARACTERANIM.get_animid(CHARACTERANIM.SLEEP,dir,plv)
									,animsprite
									,(int)(CHARACTERANIM.KEYFRAME_INTERVAL / animspeed));
		}
	}

	public void init()
	{
	}

	// プレイヤーキャラクタ作成
	public CCharacterAnim create_player(GameObject gameobject
										, int animlv
										, Sprite[] item_icons
										, string adjust_csvfile
										, string imgpath1
										, string imgpath2
										, string imgpath3)
	{
		// charanim must be initialized before the sprite sets are registered and before
		// weapon.init reads its state. The three sheets go in at levels 0, 1 and 2, so their IDs
		// differ by 100. Dictionary.Add throws if -1 is already present, so this runs once per
		// manager.
		TextAsset csv = Resources.Load("CSV/" + adjust_csvfile) as TextAsset;
		CCharacterAnim charanim = new CCharacterAnim();
		charanim.init(-1, animlv, gameobject); //キャラクタアニメーションクラス取得
		init_spriteanimation(charanim, imgpath1, 1.0f, 0); // アニメーションのキーフレーム、アニメーションの追加
		init_spriteanimation(charanim, imgpath2, 1.0f, 1); // アニメーションのキーフレーム、アニメーションの追加
		init_spriteanimation(charanim, imgpath3, 1.0f, 2); // アニメーションのキーフレーム、アニメーションの追加
		charanim.play(); // アニメーションの開始
		// プレイヤー表示用に取得しておく
		chars.Add(-1,charanim);

		// プレイヤーの装備表現のセットアップ
		weapon.init(gameobject, charanim, csv.text);
		playeritem = gameobject.transform.FindChild("PlayerItem").gameObject;
		playeritem_sr = playeritem.GetComponent<SpriteRenderer>();
		playeritem.SetActive(false);
		itemicons = item_icons;
		//装備されている武器のセットアップ
		load_weaponimage("sword","shield");
		unequip_sword();
		unequip_shield();

		return charanim;
	}

	// CCharacterAnimの取得（セットアップ中）
	public CCharacterAnim create(GameObject gameobject, CIBAICharacter character, int animlv)
	{
		CCharacterAnim charanim = new CCharacterAnim();
		charanim.init(character.character_id(), animlv, gameobject); //キャラクタアニメーションクラス取得
		// The character is placed at its tile, registered at level 0 with its own animation speed
		// and kept hidden until set_visible.
		charanim.set_pos(character.x(), character.y());
		init_spriteanimation(charanim, "character/" + character.characterdata().img(), 
							 character.characterdata().animation_speed(), 0); // アニメーションのキーフレーム、アニメーションの追加
		charanim.play(); // アニメーションの開始
		charanim.set_visible(false);
		// A duplicate ID is only logged; the new instance is still returned but not stored, so
		// calls by ID keep reaching the earlier one.
		try
		{
			chars.Add(character.character_id(),charanim); // CCharacterAnimの格納
		}
		catch
		{
			Debug.Log("charid(" + character.character_id() + ") is exist");
		}

		return charanim;
	}

	/**
		@brief キャラクタの画面表示切替
		@param character_id : 対象キャラクタID
		@param visible : true : 表示 false : 非表示
	**/
	public void set_visible(int character_id, bool visible)
	{
		if (chars.ContainsKey(character_id) == false)
		{
			return;
		}
		CCharacterAnim charanim = chars[character_id];
		charanim.set_visible(visible);
	}

	public void set_visible(List<int> charid_list, bool visible)
	{
		// IDs without a stored character are skipped.
		foreach (int id in charid_list)
		{
			if (chars.ContainsKey(id) == false)
			{
				continue;
			}
			chars[id].set_visible(visible);
		}
	}

	/**
		@brief キャラクタの移動
		@param character_id : 対象キャラクタID
		@param x : 移動先マス目X座標
		@param y : 移動先マス目Y座標
		@param quickly : true nowait false wait
		@param sleep : 寝てる
	**/
	public void move(int character_id, int x, int y, bool quickly, bool sleep)
	{
		if (chars.ContainsKey(character_id) == false)
		{
			return;
		}
		CCharacterAnim charanim = chars[character_id];
		charanim.move(x, y, quickly, sleep);
	}
		
	// 特定キャラクタ攻撃アニメーション開始（character_idがキー）
	public void attack(int character_id, EDirFlag dirflag)
	{
		if (chars.ContainsKey(character_id) == false)
		{
			return;
		}
		CCharacterAnim charanim = chars[character_id];
		charanim.set_dir(dirflag);
		charanim.attack();
	}

	// プレイヤーアイテム使用アニメーション開始
	public void useitem(EDirFlag dirflag)
	{
		// The indexer throws unless create_player has stored the player under -1.
		CCharacterAnim charanim = chars[-1];
		charanim.set_dir(dirflag);
		charanim.useitem();
	}

	// プレイヤーの使用アイテムアイコン表示
	public void showitem(int index)
	{
		playeritem.SetActive(true);
		// index selects from the icons passed to create_player.
		playeritem_sr.sprite = itemicons[index];
	}

	public void hideitem()
	{
		playeritem.SetActive(false);
	}

	// 剣装備
	public void equip_sword(int equip_image)
	{
		// equip_image indexes the lists filled by load_weaponimage.
		weapon.set_sword(IBSPRITE.swordimg[equip_image],
					     IBSPRITE.swordaimg[equip_image]);
	}

	// 盾装備
	public void equip_shield(int equip_image)
	{
		weapon.set_shield(IBSPRITE.shieldimg[equip_image]);
	}

	public void unequip_sword()
	{
		weapon.unset_sword();
	}

	public void unequip_shield()
	{
		weapon.unset_shield();
	}

	// キャラクタ削除（character_idがキー）
	public void deletechar(int character_id)
	{

		if (chars.ContainsKey(character_id) == false)
		{
			return;
		}
		CCharacterAnim charanim = chars[character_id];
		// return_gameobj clears the instance's parent before the object is destroyed, so the
		// instance stops updating even if a reference to it survives.
		GameObject.Destroy(charanim.return_gameobj());
		chars.Remove(character_id);
	}

	public void deletechar_all(bool without_player = true)
	{
		// Keys are copied first because deletechar removes entries, and changing a Dictionary
		// while enumerating it throws.
		List<int> temp = new List<int>(chars.Keys);
		foreach (int key in temp)
		{
			// The player (-1) is kept unless without_player is false.
			if (key == -1)
			{
				if (without_player)
				{
					continue;
				}
			}
			deletechar(key);
		}
		return;
	}

	/**
		@brief キャラクタ（親オブジェクト）の取得
		@param character_id : 対象キャラクタID
		@return CCharacterAnim : CCharacterAnimのインスタンス
	**/
	public CCharacterAnim character(int character_id)
	{
		if (chars.ContainsKey(character_id) == false)
		{
			return null;
		}
		return chars[character_id];
	}

	/// <summary>
	/// True while any stored character, the player included, is still moving.
	/// </summary>
	public bool on_the_move()
	{
		foreach (KeyValuePair<int,CCharacterAnim> pair in chars)
		{
			if (pair.Value.on_the_move())
			{
				return true;
			}
		}
		return false;
	}

	/**
		@brief 定期処理
	**/
	public void OnUpdate()
	{
		foreach (KeyValuePair<int,CCharacterAnim> pair in chars)
		{
			pair.Value.OnUpdate();
		}
		// The equipment updates after every character, so it reads the player's state and position
		// from this frame.
		weapon.OnUpdate();
	}
}
