/*
 * Plays the dungeon's turn results as animation, one step at a time, from a queue of commands that
 * game logic adds with pushback_command while nothing is playing. The owner calls OnUpdate once
 * per frame. In the NONE state it creates or removes characters, then starts the first pending
 * player action in a fixed priority order. Each start handler removes its command and sets
 * animstate. On later frames the matching progress handler waits for a sprite loop to finish, then
 * runs the next queued enemy attack (character_attack) or starts the queued enemy moves, and
 * finally returns to NONE. The cmds list, animstate, the attacking and damaged characters and the
 * fade timer are shared by all handlers, and init must run before the first OnUpdate.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Through IUITalkText_Notify the talk window can call CUITalkText_OnTalkFinished, which is the
/// only way out of the DEVIL_TALKING and DEVIL_DEFEAT states.
/// </summary>
public class CIBAnimationManager : MonoBehaviour , IUITalkText_Notify {

	/// <summary>
	/// When true, OnStartWalk places the player at once and calls OnFinishWalk in the same frame
	/// instead of entering MOVE.
	/// </summary>
	bool quickly = false;

	/// <summary>
	/// Set by OnFinishWalk from the UPDOWNLAYER_PLAYER command, true when its param1 is -1.
	/// OnExitLayer reads it to choose EXITED or PLAYER_ENTERLAYER.
	/// </summary>
	bool exitdgn=false;

	CIBUserInterface ui;

	CIBBrave ibbrave;

	CMapchipManager mcmng;

	CIBSoundManager bgm;

	CIBSoundManager se;

	CIBItemDataManager idm;

	/// <summary>
	/// Pending commands, looked up by type rather than by position. Handled MOVE_CHARACTER entries
	/// are marked NONE instead of removed, so they stay in the list until a clear_command call.
	/// </summary>
	List<SAnimCmd>	cmds	=new List<SAnimCmd>();

	CCharacterAnimManager	cam	=new CCharacterAnimManager();

	/// <summary>
	/// Replaced in init by the object from cam.create_player. The instance made here is not used
	/// after that.
	/// </summary>
	CCharacterAnim	player	=new CCharacterAnim();

	/// <summary>
	/// The enemy whose attack is playing in MISC_ATTACK. When null, OnMiscAttack waits for the
	/// player to finish a sprite loop before it picks the next attacker.
	/// </summary>
	CCharacterAnim	attackingchar=null;

	/// <summary>
	/// The enemy hit in the current PLAYER_ATTACK. Phase two of OnPlayerAttacking waits on its
	/// animation before it deletes the enemy or returns it to walking.
	/// </summary>
	CCharacterAnim	damagingchar=null;

	private CIBPlayerCharacter char_player	;

	/// <summary>
	/// A value below zero means no fade is running. The first fade frame stores
	/// Time.timeSinceLevelLoad here, and the fade lasts fade_ftime seconds. For example, with a
	/// start of 10.0 the rate is 0.4 at 10.4, and the fade ends after 11.0. OnEnterLayer,
	/// OnExitLayer and OnPlayerBroking share this timer, and each sets it back to -1 when its fade
	/// ends.
	/// </summary>
	float	fade_stime=-1.0f;

	float	fade_ftime=1.0f;

	/// <summary>
	/// Marks the second phase of OnPlayerAttacking: the player's swing is done and it now waits for
	/// the damaged enemy and then chains the enemy turn.
	/// </summary>
	bool	player_attacked=false;

	/// <summary>
	/// Of these three, only param2 is used. OnPlayerUseItem keeps the item id here because the
	/// command is removed before OnPlayerUsingItem needs the item image.
	/// </summary>
	System.Object	param1 =null;
	System.Object	param2 =null;
	System.Object	param3 =null;

	/// <summary>
	/// NONE means idle. In that state is_playing is false and pushback_command accepts commands.
	/// </summary>
	EAnimationState animstate=EAnimationState.NONE;

	CDungeonLayer	currentlayer=null;

	GameObject org_character=null;

	/// <summary>
	/// The minimap is hidden during layer fades. mmvis keeps its visibility from the start of a
	/// fade-out so OnEnterLayer can restore it.
	/// </summary>
	GameObject gominimap = null;
	bool	mmvis=true;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}


	/// <summary>
	/// Linear search that returns the first matching index, so the earliest of several duplicates
	/// wins; returns -1 when there is no match.
	/// </summary>
	public int get_commandindex( EAnimationCommand command)
	{
		for( int i=0 ; i < cmds.Count ; i++){
			if( cmds[i].command ==command){
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Finds the first BROKEN_ITEM whose param1 item is a weapon (when weapon is set) or a shield
	/// (when shield is set). With both flags false the result is always -1. The param1 of every
	/// BROKEN_ITEM must be a CIBItemData, or the cast throws.
	/// </summary>
	int get_command_brokenitem( bool weapon, bool shield)
	{
		int i;

		for( i=0 ; i < cmds.Count ; i++){
			if( cmds[i].command ==EAnimationCommand.BROKEN_ITEM){
				CIBItemData bitem	= (CIBItemData)(cmds[i].param1);
				if( bitem.is_type_weapon()==true && weapon==true){
					return i;
				}
				if( bitem.is_type_shield()==true && shield==true){
					return i;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Pairs an enemy's attack with its own DAMAGE_PLAYER by matching the attacker's character_id,
	/// so several attackers in one turn each report their own damage.
	/// </summary>
	int get_commandindex_playerdamage( int character_id)
	{
		for( int i=0 ; i < cmds.Count ; i++){
			if( cmds[i].command!=EAnimationCommand.DAMAGE_PLAYER){
				continue;
			}
			CIBAICharacter aic	= (CIBAICharacter)(cmds[i].param1);
			if( character_id!=aic.character_id()){
				continue;
			}
			return i;
		}

		return -1;
	}

	/// <summary>
	/// The y axis grows downward: a larger y_to gives D. Diagonals are chosen from the signs of
	/// both deltas; for example (2,3) to (3,1) has x rising and y falling, so the result is UR.
	/// Equal points fall through to D.
	/// </summary>
	EDirFlag get_dir( int x_from, int y_from, int x_to, int y_to)
	{
		if( x_from==x_to && y_from<y_to){
			return EDirFlag.D;
		}else if(x_from==x_to && y_from>y_to){
			return EDirFlag.U;
		}else if(x_from<x_to && y_from==y_to){
			return EDirFlag.R;
		}else if(x_from>x_to && y_from==y_to){
			return EDirFlag.L;
		}else if(x_from<x_to && y_from<y_to){
			return EDirFlag.DR;
		}else if(x_from<x_to && y_from>y_to){
			return EDirFlag.UR;
		}else if(x_from>x_to && y_from<y_to){
			return EDirFlag.DL;
		}else if(x_from>x_to && y_from>y_to){
			return EDirFlag.UL;
		}

		return EDirFlag.D;
	}

	/// <summary>
	/// Starts the first queued ATTACK_CHARACTER and returns the attacker's character id, or -1 if
	/// none is queued. Every progress handler uses this to chain the enemy turn after the player's
	/// action.
	/// </summary>
	int character_attack( int se_id=-1)
	{
		int	index=get_commandindex( EAnimationCommand.ATTACK_CHARACTER);
		if( index==-1){
			return -1;
		}


		CIBAICharacter	character=( CIBAICharacter)(cmds[index].param1);

		// The command is removed before the broken-shield search, so the index found next refers
		// to the list as it is after this removal.
		cmds.RemoveAt(index);

		cam.attack( character.character_id(), character.dirflag());

		index=get_command_brokenitem( false, true);
		// When a sound id is given, that sound plays and any pending shield break is left in the
		// queue. Otherwise a broken shield is reported, unequipped and removed, and its sound
		// replaces the normal attack sound.
		if(se_id!=-1){
			se.play( se_id, false, 1.0f);
		}else{
			if( index==-1){
				se.play( IBSE.ATTACK1, false, 1.0f);
			}else{
				CIBItemData bitem=(CIBItemData)(cmds[index].param1);

				ui.pushback_mainmessage( IBTEXT.item_broken( bitem.item_name(), false));

				cam.unequip_shield();
				cmds.RemoveAt( index);

				se.play( IBSE.BROKEN, false, 1.0f);
			}
		}

		return character.character_id();
	}

	/// <summary>
	/// param1 and param2 hold the player's destination tile. All queued enemy moves start in the
	/// same frame, so enemies walk at the same time as the player.
	/// </summary>
	void OnStartWalk( int command_index)
	{
		player.move( cmds[command_index].param1_int(), cmds[command_index].param2_int(),quickly,false);
		cmds.RemoveAt( command_index);
		if( quickly==false){
			animstate=EAnimationState.MOVE;
		}

		for( int i=0 ; i < cmds.Count ; i++){
			if( cmds[i].command!=EAnimationCommand.MOVE_CHARACTER){
				continue;
			}

			CIBAICharacter aic	= (CIBAICharacter)(cmds[i].param1);
			cam.move( aic.character_id(), aic.x(), aic.y(),quickly,aic.is_sleeping());

			// Marking the entry instead of removing it keeps the loop index valid and stops a
			// later pass from starting the move again.
			cmds[i].command	=EAnimationCommand.NONE;
		}

		if( quickly==true){
			OnFinishWalk();
		}
	}

	/// <summary>
	/// Runs the follow-ups of a walk in order: a pickup message, then a layer change or a devil
	/// encounter (both end the step), and otherwise the enemy attacks. A pickup param1 of -1 gives
	/// the message with an empty item name.
	/// </summary>
	void OnFinishWalk(){
		int index=get_commandindex( EAnimationCommand.GETITEM_PLAYER);
		if( index!=-1){
			if(cmds[index].param1_int()==-1){
				ui.pushback_mainmessage( IBTEXT.player_getitem(string.Empty));
			}else{
				CIBItemData citem=idm.item( cmds[index].param1_int());
				mcmng.set_mapchip( ibbrave.current_layer());
				ui.pushback_mainmessage( IBTEXT.player_getitem(citem.item_name()));
				se.play( IBSE.PICKUP, false, 1.0f);
			}
			cmds.RemoveAt( index);
		}

		// The layer change returns before the enemy attacks, so any ATTACK_CHARACTER left queued
		// is not played on this path.
		index=get_commandindex( EAnimationCommand.UPDOWNLAYER_PLAYER);
		if( index!=-1){
			animstate=EAnimationState.PLAYER_EXITLAYER;
			if( cmds[index].param1_int()==-1){
				exitdgn=true;
			}else{
				exitdgn=false;
			}
			cmds.RemoveAt( index);
			return;
		}

		index=get_commandindex( EAnimationCommand.ENCOUNT_DEVIL);
		if( index!=-1){
			animstate=EAnimationState.DEVIL_TALKING;
			ui.show_talktext();
			ui.talktextwindow().talk(csvdictionary.CCSVDictionary.value("devil_greeting"));

			cmds.RemoveAt( index);
			return;
		}

		// index now holds a character id, not a list index.
		index=character_attack();

		if( index==-1){
			attackingchar=null;
			animstate=EAnimationState.NONE;
		}else{
			attackingchar=cam.character( index);
			animstate=EAnimationState.MISC_ATTACK;
		}
	}

	/// <summary>
	/// A pending weapon break only swaps the swing sound for the break sound here. The BROKEN_ITEM
	/// entry stays queued so OnPlayerAttacking can report it and unequip the sword.
	/// </summary>
	void OnPlayerStartAttack( int command_index)
	{
		player.attack();
		cmds.RemoveAt( command_index);
		animstate=EAnimationState.PLAYER_ATTACK;
		if( get_command_brokenitem( true, false)!=-1){
			se.play( IBSE.BROKEN, false, 1.0f);
		}else{
			se.play( IBSE.attack(ibbrave.get_equiped_sword()), false, 1.0f);
		}
	}

	/// <summary>
	/// Phase one runs while player_attacked is false. On the ATTACK sprite it applies the queued
	/// damage once, because the command is removed, and once the player is back at IDLE1 after a
	/// loop it sets player_attacked. Phase two waits for the damaged enemy's sprite_index() to
	/// return to 0 with a nonzero loop_count. It then deletes a downed enemy or sets it walking,
	/// and chains the enemy attacks or moves.
	/// </summary>
	void OnPlayerAttacking()
	{
		int index;

		if( player_attacked==true)
		{
			if( damagingchar!=null){
				if( damagingchar.sprite_index()==0 && damagingchar.loop_count()!=0){
					if( damagingchar.state()==CHARACTERANIM.BEDOWN){
						cam.deletechar( damagingchar.character_id());
					}else{
						damagingchar.set_anim(-1,-1,CHARACTERANIM.WALK);
						damagingchar.play(-1);
					}
				}else{
					// Returns without clearing the flag so the same check runs again next frame
					// until the enemy's loop is done.
					return;
				}
			}
			player_attacked=false;
			damagingchar=null;

			index=character_attack();
			if( index==-1){
				player.set_state(CHARACTERANIM.WALK);
				animstate=EAnimationState.NONE;

				for( int i=0 ; i < cmds.Count ; i++){
					if( cmds[i].command!=EAnimationCommand.MOVE_CHARACTER){
						continue;
					}

					CIBAICharacter aic	= (CIBAICharacter)(cmds[i].param1);
					cam.move( aic.character_id(), aic.x(), aic.y(),false,aic.is_sleeping());
					cmds[i].command	=EAnimationCommand.NONE;
					animstate=EAnimationState.MISC_MOVE;
				}
			}else{
				attackingchar=cam.character( index);
				animstate=EAnimationState.MISC_ATTACK;
			}
			return;
		}

		int state	=player.sprite_index();
		if( state==(int)CCharacterAnim.ESpriteIndex.ATTACK){
			index	=get_commandindex( EAnimationCommand.DAMAGE_CHARACTER);
			if( index!=-1){
				// A param3 of -1 takes the path that reports the enemy's drop item through
				// player_kill_itembroken. param2 is the damage shown in the message.
				bool	droped=(cmds[index].param3_int()==-1);

				CIBAICharacter enemychar=(CIBAICharacter)( cmds[index].param1);
				damagingchar= cam.character( enemychar.character_id());

				if( enemychar.is_zombie()){
					// Character data id 99 opens the talk window and enters DEVIL_DEFEAT with
					// player_attacked already true. When the talk ends, CUITalkText_OnTalkFinished
					// sets PLAYER_ATTACK and phase two deletes the enemy.
					if(enemychar.characterdata().id()==99){
						animstate=EAnimationState.DEVIL_DEFEAT;

						ui.talktextwindow().set_visible(true, false);
						ui.talktextwindow().talk(csvdictionary.CCSVDictionary.value("devil_goodby"));

						player.set_state(CHARACTERANIM.WALK);
						player_attacked=true;
						ui.pushback_mainmessage( IBTEXT.player_kill(enemychar.characterdata().name(), cmds[index].param2_int()));
						mcmng.set_mapchip(ibbrave.current_layer());

						damagingchar.set_anim(-1,-1,CHARACTERANIM.BEDOWN);
					}else{
						damagingchar.set_anim(-1,-1,CHARACTERANIM.BEDOWN);
						ui.pushback_mainmessage( IBTEXT.player_kill(enemychar.characterdata().name(), cmds[index].param2_int()));
						mcmng.set_mapchip(ibbrave.current_layer());
					}
				}else{
					damagingchar.set_anim(-1,-1,CHARACTERANIM.DAMAGE);
					ui.pushback_mainmessage( IBTEXT.player_attack(enemychar.characterdata().name(), cmds[index].param2_int()));
				}

				if( droped==true){
					CIBItemData citem=IBData.item.item( enemychar.characterdata().dropitem());
					ui.pushback_mainmessage( IBTEXT.player_kill_itembroken( citem.item_name()));

				}
				damagingchar.play( 0);
				cmds.RemoveAt( index);
			}


			// Only weapons can match here, so the ternary always passes false for this message.
			index=get_command_brokenitem(true,false);
			if( index!=-1){
				CIBItemData wbitem=(CIBItemData)(cmds[index].param1);
				ui.pushback_mainmessage( IBTEXT.item_broken(wbitem.item_name(), 
					(wbitem.is_type_weapon() || wbitem.is_type_shield())?false:true ));

				cam.unequip_sword();
				cmds.RemoveAt( index);
			}
		}else if( state==(int)CCharacterAnim.ESpriteIndex.IDLE1 && player.loop_count()!=0){
			player.set_state(CHARACTERANIM.WALK);


			player_attacked=true;
		}
	}

	/// <summary>
	/// param2 is the item id. For herbs, param3 is the HP amount, which is both shown in the
	/// message and added to the HP display.
	/// </summary>
	void OnPlayerUseItem( int command_index)
	{
		param2=cmds[command_index].param2;
		player.useitem();
		CIBItemData	item	=idm.item(cmds[command_index].param2_int());

		if( item.is_type_herb()){
			ui.pushback_mainmessage( IBTEXT.player_useherb( item.item_name(), cmds[command_index].param3_int()));
			ui.add_hp( cmds[command_index].param3_int(), false);
		}

		cmds.RemoveAt( command_index);
		animstate=EAnimationState.PLAYER_USEITEM;

	}

	/// <summary>
	/// While the ITEM sprite shows, the item image is set every frame. At IDLE1 after a loop the
	/// image is hidden and the enemy turn is chained.
	/// </summary>
	void OnPlayerUsingItem(){
		if( player.sprite_index()==(int)CCharacterAnim.ESpriteIndex.IDLE1 && player.loop_count()!=0){
			int index=character_attack();

			if( index==-1){
				player.set_state(CHARACTERANIM.WALK);
				animstate=EAnimationState.NONE;

				for( int i=0 ; i < cmds.Count ; i++){
					if( cmds[i].command!=EAnimationCommand.MOVE_CHARACTER){
						continue;
					}

					CIBAICharacter aic	= (CIBAICharacter)(cmds[i].param1);
					cam.move( aic.character_id(), aic.x(), aic.y(),false,aic.is_sleeping());
					cmds[i].command	=EAnimationCommand.NONE;
					animstate=EAnimationState.MISC_MOVE;
				}

			}else{
				attackingchar=cam.character( index);
				animstate=EAnimationState.MISC_ATTACK;
			}

			cam.hideitem();
		}else if( player.sprite_index()==(int)CCharacterAnim.ESpriteIndex.ITEM){
			// The field must hold a boxed int, because an unboxing cast of any other type throws.
			CIBItemData citem=idm.item((int)param2);
			cam.showitem(citem.item_image());
		}
	}

	/// <summary>
	/// With attackingchar null, this waits for the player's damage animation to loop, then starts
	/// the next attacker and stays in MISC_ATTACK. If no attacker is left, it moves on to the enemy
	/// moves or to NONE.
	/// </summary>
	void OnMiscAttack()
	{
		int state;

		if( attackingchar==null){
			if( player.sprite_index()==(int)CCharacterAnim.ESpriteIndex.IDLE1 && player.loop_count()!=0){
				player.set_anim(-1,-1,CHARACTERANIM.WALK);
				player.play(-1);

				int index=character_attack();

				if( index==-1){
					animstate=EAnimationState.NONE;

					for( int i=0 ; i < cmds.Count ; i++){
						if( cmds[i].command!=EAnimationCommand.MOVE_CHARACTER){
							continue;
						}

						CIBAICharacter aic	= (CIBAICharacter)(cmds[i].param1);
						cam.move( aic.character_id(), aic.x(), aic.y(),false,aic.is_sleeping());
						cmds[i].command	=EAnimationCommand.NONE;
						animstate=EAnimationState.MISC_MOVE;
					}
				}else{
					attackingchar=cam.character( index);
				}


			}

			return;
		}

		state=attackingchar.sprite_index();

		if( state==(int)CCharacterAnim.ESpriteIndex.ATTACK){
			int index=get_commandindex_playerdamage( attackingchar.character_id());
			if( index!=-1){
				CIBAICharacter enemychar=(CIBAICharacter)(cmds[index].param1);
				// The player model's HP is checked, while add_hp below only updates the display by
				// the damage in param2. HP of zero or less plays the fall animation instead of the
				// hurt one.
				if(ibbrave.char_player().HP()<=0){
					player.set_anim(-1,-1,CHARACTERANIM.BEDOWN);
					player.play(-1);
					ui.pushback_mainmessage( IBTEXT.player_broken(enemychar.characterdata().name(), cmds[index].param2_int()));
					ui.add_hp(-cmds[index].param2_int(),false);
					cmds.RemoveAt( index);
				}else{
					player.set_anim(-1,-1,CHARACTERANIM.DAMAGE);
					player.play(-1);
					ui.pushback_mainmessage( IBTEXT.player_damage(enemychar.characterdata().name(), cmds[index].param2_int()));
					ui.add_hp(-cmds[index].param2_int(),false);
					cmds.RemoveAt( index);
				}
			}

			// Takes the first BROKEN_ITEM of any type, and always removes the shield sprite.
			index=get_commandindex(EAnimationCommand.BROKEN_ITEM);
			if( index!=-1){
				CIBItemData wbitem=(CIBItemData)(cmds[index].param1);
				ui.pushback_mainmessage( IBTEXT.item_broken(wbitem.item_name(), 
					(wbitem.is_type_weapon() || wbitem.is_type_shield())?false:true ));
				cam.unequip_shield();
				cmds.RemoveAt( index);
			}

		}else if( state==(int)CCharacterAnim.ESpriteIndex.IDLE1 && attackingchar.loop_count()!=0){
			if(ibbrave.char_player().HP()<=0){
				animstate=EAnimationState.PLAYER_BROKING;
			}

			attackingchar.set_state(CHARACTERANIM.WALK);
			attackingchar=null;
		}
	}

	/// <summary>
	/// Stays in MISC_MOVE until cam reports that no character is still moving.
	/// </summary>
	void OnMiscWalk(){
		if( cam.on_the_move()==false){
			animstate=EAnimationState.NONE;
		}
	}

	/// <summary>
	/// Finishes in one frame with no player animation: it shows the message, swaps the sprite, then
	/// chains the enemy turn. param2 is the item id, and the cast to CIBWeaponData or CIBShieldData
	/// follows the item type.
	/// </summary>
	void OnEquipItem( int command_index)
	{
		CIBItemData citem=idm.item( cmds[command_index].param2_int());

		ui.pushback_mainmessage( IBTEXT.player_equipitem(citem.item_name()));

		if( citem.is_type_weapon()){
			cam.equip_sword( (( CIBWeaponData)citem).item_equip_image_index());
		}else if( citem.is_type_shield()){
			cam.equip_shield( (( CIBShieldData)citem).item_equip_image_index());
		}

		cmds.RemoveAt( command_index);
		int index=character_attack();
		if( index==-1){
			player.set_state(CHARACTERANIM.WALK);
			animstate=EAnimationState.NONE;
			for( int i=0 ; i < cmds.Count ; i++){
				if( cmds[i].command!=EAnimationCommand.MOVE_CHARACTER){
					continue;
				}
				CIBAICharacter aic	= (CIBAICharacter)(cmds[i].param1);
				cam.move( aic.character_id(), aic.x(), aic.y(), false, aic.is_sleeping());
				cmds[i].command	=EAnimationCommand.NONE;
				animstate=EAnimationState.MISC_MOVE;
			}
		}else{
			attackingchar=cam.character( index);
			animstate=EAnimationState.MISC_ATTACK;
		}
	}

	/// <summary>
	/// Same flow as OnEquipItem, but it removes the sword or shield sprite.
	/// </summary>
	void OnUnequipItem( int command_index)
	{
		CIBItemData citem=idm.item( cmds[command_index].param2_int());

		ui.pushback_mainmessage( IBTEXT.player_unequipitem(citem.item_name()));

		if( citem.is_type_weapon()){
			cam.unequip_sword();
		}else if( citem.is_type_shield()){
			cam.unequip_shield();
		}

		cmds.RemoveAt( command_index);

		int index=character_attack();
		if( index==-1){
			player.set_state(CHARACTERANIM.WALK);
			animstate=EAnimationState.NONE;
			for( int i=0 ; i < cmds.Count ; i++){
				if( cmds[i].command!=EAnimationCommand.MOVE_CHARACTER){
					continue;
				}
				CIBAICharacter aic	= (CIBAICharacter)(cmds[i].param1);
				cam.move( aic.character_id(), aic.x(), aic.y(), false, aic.is_sleeping());
				cmds[i].command	=EAnimationCommand.NONE;
				animstate=EAnimationState.MISC_MOVE;
			}
		}else{
			attackingchar=cam.character( index);
			animstate=EAnimationState.MISC_ATTACK;
		}
	}

	/// <summary>
	/// Waits for the player's IDLE1 loop, reports the first queued BROKEN_ITEM without changing any
	/// sprite, then chains the enemy turn.
	/// </summary>
	void OnMining(){
		int state=player.sprite_index();
		if( state==(int)CCharacterAnim.ESpriteIndex.IDLE1 && player.loop_count()!=0){
			player.set_state(CHARACTERANIM.WALK);

			int index=get_commandindex(EAnimationCommand.BROKEN_ITEM);
			if( index!=-1){
				CIBItemData wbitem=(CIBItemData)(cmds[index].param1);
				ui.pushback_mainmessage( IBTEXT.item_broken(wbitem.item_name(), 
					(wbitem.is_type_weapon() || wbitem.is_type_shield())?false:true ));
				cmds.RemoveAt( index);
			}

			index=character_attack();
			if( index==-1){
				player.set_state(CHARACTERANIM.WALK);
				animstate=EAnimationState.NONE;

				for( int i=0 ; i < cmds.Count ; i++){
					if( cmds[i].command!=EAnimationCommand.MOVE_CHARACTER){
						continue;
					}

					CIBAICharacter aic	= (CIBAICharacter)(cmds[i].param1);
					cam.move( aic.character_id(), aic.x(), aic.y(),false,aic.is_sleeping());
					cmds[i].command	=EAnimationCommand.NONE;
					animstate=EAnimationState.MISC_MOVE;
				}
			}else{
				attackingchar=cam.character( index);
				animstate=EAnimationState.MISC_ATTACK;
			}
		}
	}

	/// <summary>
	/// First waits for the fall animation to loop and hides the player. Then it fades the rate up
	/// from 0 to 1 over fade_ftime while the music volume falls by the same rate. At the end it
	/// enters EXITED and deletes all characters.
	/// </summary>
	void OnPlayerBroking(){
		if( player.is_visible()){
			int state=player.sprite_index();
			if( state==(int)CCharacterAnim.ESpriteIndex.IDLE1 && player.loop_count()!=0){
				player.set_visible(false);
			}
		}else{
			if( fade_stime <0){
				fade_stime=Time.timeSinceLevelLoad;
				ui.set_faderate( 0.0f);
				mmvis	=gominimap.activeSelf;
				gominimap.SetActive(false);
			}else{
				if( fade_stime+fade_ftime < Time.timeSinceLevelLoad){
					ui.set_faderate( 1.0f);
					fade_stime=-1;
					animstate=EAnimationState.EXITED;
					cam.deletechar_all( true);
				}else{
					float rate=(Time.timeSinceLevelLoad-fade_stime)/fade_ftime;
					ui.set_faderate( rate);
					bgm.set_volume_playing_audiosource(1.0f-rate);
				}
			}
		}
	}

	/// <summary>
	/// A null param1 tool gives an empty name. param2 is passed to the mining message.
	/// </summary>
	void OnMineStart( int command_index)
	{
		CIBItemData tool=null;

		string toolname=string.Empty;

		tool=(CIBItemData)cmds[command_index].param1;

		if( tool!=null){
			toolname=tool.item_name();
		}

		mcmng.set_mapchip( ibbrave.current_layer());
		ui.pushback_mainmessage( IBTEXT.player_mine(toolname,cmds[command_index].param2_int()));

		cmds.RemoveAt( command_index);
		animstate=EAnimationState.PLAYER_MINE;

	}

	/// <summary>
	/// While the ATTACK sprite shows, the map is redrawn every frame. After the IDLE1 loop it
	/// reports a broken item and chains the enemy turn.
	/// </summary>
	void OnCuttingdown(){
		int state=player.sprite_index();
		if( state==(int)CCharacterAnim.ESpriteIndex.IDLE1 && player.loop_count()!=0){
			player.set_state(CHARACTERANIM.WALK);

			int index=get_commandindex(EAnimationCommand.BROKEN_ITEM);
			if( index!=-1){
				CIBItemData wbitem=(CIBItemData)(cmds[index].param1);
				ui.pushback_mainmessage( IBTEXT.item_broken(wbitem.item_name(), 
					(wbitem.is_type_weapon() || wbitem.is_type_shield())?false:true ));
				cmds.RemoveAt( index);
			}

			index=character_attack();
			if( index==-1){
				player.set_state(CHARACTERANIM.WALK);
				animstate=EAnimationState.NONE;

				for( int i=0 ; i < cmds.Count ; i++){
					if( cmds[i].command!=EAnimationCommand.MOVE_CHARACTER){
						continue;
					}

					CIBAICharacter aic	= (CIBAICharacter)(cmds[i].param1);
					cam.move( aic.character_id(), aic.x(), aic.y(),false,aic.is_sleeping());
					cmds[i].command	=EAnimationCommand.NONE;
					animstate=EAnimationState.MISC_MOVE;
				}
			}else{
				attackingchar=cam.character( index);
				animstate=EAnimationState.MISC_ATTACK;
			}
		}else if( state==(int)CCharacterAnim.ESpriteIndex.ATTACK){
			mcmng.set_mapchip( ibbrave.current_layer());
		}
	}

	void OnCutdownStart( int command_index)
	{
		CIBObjectData	objdata=null;

		string	objname=string.Empty;

		objdata=(CIBObjectData)cmds[command_index].param1;

		if( objdata!=null){
			objname=objdata.obj_name();
		}

		ui.pushback_mainmessage( IBTEXT.player_cutdown(objname, cmds[command_index].param2_int()));
		// Only a param2 of 0 redraws the map at once. OnCuttingdown redraws it during the swing in
		// every case.
		if(cmds[command_index].param2_int()==0){
			mcmng.set_mapchip( ibbrave.current_layer());
		}
		cmds.RemoveAt( command_index);
		animstate=EAnimationState.PLAYER_CUTDOWN;

		se.play( IBSE.attack(ibbrave.get_equiped_sword()), false, 1.0f);
	}

	/// <summary>
	/// A param2 of 1 becomes true in the door message, and the door's passable flag is passed with
	/// it.
	/// </summary>
	void OnOpenDoor( int command_index){
		CIBObjectData objdata=(CIBObjectData)cmds[command_index].param1;
		ui.pushback_mainmessage(IBTEXT.player_opendoor( objdata.obj_name(), 
			objdata.is_passable(),(cmds[command_index].param2_int()==1)?true:false ));

		cmds.RemoveAt( command_index);
		mcmng.set_mapchip( ibbrave.current_layer());

		int index=character_attack();
		if( index==-1){
			player.set_state(CHARACTERANIM.WALK);
			animstate=EAnimationState.NONE;
			for( int i=0 ; i < cmds.Count ; i++){
				if( cmds[i].command!=EAnimationCommand.MOVE_CHARACTER){
					continue;
				}
				CIBAICharacter aic	= (CIBAICharacter)(cmds[i].param1);
				cam.move( aic.character_id(), aic.x(), aic.y(), false, aic.is_sleeping());
				cmds[i].command	=EAnimationCommand.NONE;
				animstate=EAnimationState.MISC_MOVE;
			}
		}else{
			attackingchar=cam.character( index);
			animstate=EAnimationState.MISC_ATTACK;
		}
	}

	/// <summary>
	/// param3 must be a boxed bool. The action reuses PLAYER_ATTACK, so OnPlayerAttacking completes
	/// it. With no DAMAGE_CHARACTER queued, only the idle wait and the chaining apply.
	/// </summary>
	void OnBuyFromVender( int command_index){
		CIBItemData	item=(CIBItemData)cmds[command_index].param1;
		int	price=cmds[command_index].param2_int();
		bool	brokenflag=(bool)cmds[command_index].param3;
		ui.pushback_mainmessage(IBTEXT.player_buyfromvender( item.item_name(), price, brokenflag));

		player.attack();
		cmds.RemoveAt( command_index);
		animstate=EAnimationState.PLAYER_ATTACK;
		if( brokenflag){
			se.play( IBSE.VENDER, false, 1.0f);
		}else{
			se.play( IBSE.attack(ibbrave.get_equiped_sword()), false, 1.0f);
		}
	}

	/// <summary>
	/// A null param1 passes a null name to the message. param2 must be a boxed bool.
	/// </summary>
	void OnPlaceObject( int command_index){
		CIBObjectItemData itemdata=(CIBObjectItemData)cmds[command_index].param1;
		CIBObjectData objdata=(itemdata == null) ? null : IBData.obj.objectdata( itemdata.object_id());
		bool isbroken=(bool)cmds[command_index].param2;

		ui.pushback_mainmessage(IBTEXT.player_placeobject((objdata == null) ? null : objdata.obj_name(), isbroken));

		cmds.RemoveAt( command_index);

		int index=character_attack();
		if( index==-1){
			player.set_state(CHARACTERANIM.WALK);
			animstate=EAnimationState.NONE;
			for( int i=0 ; i < cmds.Count ; i++){
				if( cmds[i].command!=EAnimationCommand.MOVE_CHARACTER){
					continue;
				}
				CIBAICharacter aic	= (CIBAICharacter)(cmds[i].param1);
				cam.move( aic.character_id(), aic.x(), aic.y(), false, aic.is_sleeping());
				cmds[i].command	=EAnimationCommand.NONE;
				animstate=EAnimationState.MISC_MOVE;
			}
		}else{
			attackingchar=cam.character( index);
			animstate=EAnimationState.MISC_ATTACK;
		}
	}

	void OnBrakeObject( int command_index){
		CIBObjectData objdata=(CIBObjectData)cmds[command_index].param1;
		int	result=cmds[command_index].param2_int();

		ui.pushback_mainmessage(IBTEXT.player_brakeobject(objdata.obj_name(),result));

		player.attack();
		cmds.RemoveAt( command_index);
		// A result of 0 goes to OnBrakingObject, which redraws the map during the swing. Any other
		// result finishes like an attack.
		if( result==0){
			animstate=EAnimationState.PLAYER_BRAKEOBJECT;
		}else{
			animstate=EAnimationState.PLAYER_ATTACK;
		}
		se.play( IBSE.attack(ibbrave.get_equiped_sword()), false, 1.0f);
	}

	void OnBrakingObject(){
		int state=player.sprite_index();
		if( state==(int)CCharacterAnim.ESpriteIndex.IDLE1 && player.loop_count()!=0){
			player.set_state(CHARACTERANIM.WALK);
			int index=character_attack();
			if( index==-1){
				player.set_state(CHARACTERANIM.WALK);
				animstate=EAnimationState.NONE;
				for( int i=0 ; i < cmds.Count ; i++){
					if( cmds[i].command!=EAnimationCommand.MOVE_CHARACTER){
						continue;
					}
					CIBAICharacter aic	= (CIBAICharacter)(cmds[i].param1);
					cam.move( aic.character_id(), aic.x(), aic.y(), false, aic.is_sleeping());
					cmds[i].command	=EAnimationCommand.NONE;
					animstate=EAnimationState.MISC_MOVE;
				}
			}else{
				attackingchar=cam.character( index);
				animstate=EAnimationState.MISC_ATTACK;
			}
		}else if(state==(int)CCharacterAnim.ESpriteIndex.ATTACK){
			mcmng.set_mapchip( ibbrave.current_layer());
		}
	}

	/// <summary>
	/// Called with the ENTER_DUNGEON index, it also clears messages, starts the layer's music and
	/// hides the minimap. Called with -1 from the PLAYER_ENTERLAYER state, it only runs the fade.
	/// The first frame sets full cover and shows this layer's characters; later frames lower the
	/// rate to 0 over fade_ftime and then restore the minimap.
	/// </summary>
	void OnEnterLayer( int command_index=-1){
		if( command_index!=-1){
			animstate=EAnimationState.PLAYER_ENTERLAYER;
			ui.clear_mainmessage();
			cmds.RemoveAt( command_index);
			bgm.play(IBBGM.get_dungeonbgm( ibbrave.current_dungeon_index(), ibbrave.current_layer().floor()), true, 1.0f);
			gominimap.SetActive(false);
		}

		if( fade_stime <0){
			List<int>	character_idlist=new List<int>();
			fade_stime=Time.timeSinceLevelLoad;
			ui.set_faderate( 1.0f);
			ui.set_floortext( ibbrave.current_dungeon_index(), ibbrave.current_layer().floor());

			ibbrave.get_characterid_list_in_currentlayer( ref character_idlist);
			cam.set_visible( character_idlist,true);

			currentlayer=ibbrave.current_layer();

			// In the clock tower the background scale shrinks by floor band: floors below
			// LAYER_SPLIT get 3, floors below twice LAYER_SPLIT get 2, and the rest get 1.
			if( currentlayer.dungeon_id()== IBDungeon.CLOCKTOWER){
				if( currentlayer.floor()<IBCONST.LAYER_SPLIT){
					mcmng.set_background_scale(3);
				}else if( currentlayer.floor() < IBCONST.LAYER_SPLIT * 2){
					mcmng.set_background_scale(2);
				}else{
					mcmng.set_background_scale(1);
				}
			}
			refresh();
		}else{
			if( fade_stime+fade_ftime < Time.timeSinceLevelLoad){
				ui.set_faderate( 0.0f);
				ui.clear_floortext();
				fade_stime=-1;
				animstate = EAnimationState.NONE;
				gominimap.SetActive(mmvis);
			}else{
				float rate=(Time.timeSinceLevelLoad-fade_stime)/fade_ftime;

				ui.set_faderate( 1.0f-rate);
			}
		}
	}

	/// <summary>
	/// The reverse of OnEnterLayer. The rate rises to 1, and the music volume falls only when
	/// leaving the dungeon or when the playing track differs from the one chosen for the current
	/// layer, so a shared track keeps playing. At the end it either exits, or hides every
	/// character, starts the layer music and hands over to PLAYER_ENTERLAYER for the fade-in.
	/// </summary>
	void OnExitLayer(){
		if( fade_stime <0){
			fade_stime=Time.timeSinceLevelLoad;
			ui.set_faderate( 0.0f);
			mmvis	=gominimap.activeSelf;
			gominimap.SetActive(false);
		}else{
			if( fade_stime+fade_ftime < Time.timeSinceLevelLoad){
				ui.set_faderate( 1.0f);
				if( exitdgn==true){
					fade_stime=-1;
					animstate=EAnimationState.EXITED;
					cam.deletechar_all( true);
				}else{
					List<int>	character_idlist=new List<int>();
					fade_stime=-1;
					animstate = EAnimationState.PLAYER_ENTERLAYER;
					ibbrave.get_characterid_list( ref character_idlist);
					cam.set_visible( character_idlist,false);
					bgm.play(IBBGM.get_dungeonbgm( ibbrave.current_dungeon_index(), ibbrave.current_layer().floor()), true, 1.0f);

				}
			}else{
				float rate=(Time.timeSinceLevelLoad-fade_stime)/fade_ftime;

				ui.set_faderate( rate);
				if( exitdgn==true|| bgm.id_playing()!=IBBGM.get_dungeonbgm( ibbrave.current_dungeon_index(), ibbrave.current_layer().floor())){
					bgm.set_volume_playing_audiosource(1.0f-rate);
				}
			}
		}
	}

	void OnDevilTalking()
	{
	}

	public void CUITalkText_OnTalking( string c)
	{
	}

	public bool deviltalk_finished()
	{
		if( animstate==EAnimationState.DEVIL_TALKING || animstate==EAnimationState.DEVIL_DEFEAT){
			return false;
		}
		return true;
	}

	/// <summary>
	/// Acts only when is_continue is false. DEVIL_TALKING returns to NONE; DEVIL_DEFEAT lays the
	/// enemy down and resumes phase two of PLAYER_ATTACK.
	/// </summary>
	public void CUITalkText_OnTalkFinished( bool is_continue){
		if( animstate==EAnimationState.DEVIL_TALKING){
			if( is_continue==false){
				animstate=EAnimationState.NONE;
			}
		}else if( animstate==EAnimationState.DEVIL_DEFEAT){
			if( is_continue==false){
				damagingchar.set_anim(-1,-1,CHARACTERANIM.BEDOWN);
				animstate=EAnimationState.PLAYER_ATTACK;
			}
		}
	}

	/// <summary>
	/// Depends only on the talk window's visibility, not on animstate.
	/// </summary>
	public bool is_devil_talking()
	{
		if( ui.talktextwindow().visible_state()!=EVisibleState.Hide){
			return true;
		}
		return false;
	}

	void refresh_sleep_state()
	{
		for( int i=0 ; i < cmds.Count ; i++){
			if(cmds[i].command!=EAnimationCommand.SLEEP_CHARACTER){
				continue;
			}
		}
	}

	public bool is_exitdungeon()
	{
		if( animstate==EAnimationState.EXITED){
			return true;
		}
		return false;
	}

	/// <summary>
	/// cam.init must come before cam.create_player. This object is handed to ui.init, and gominimap
	/// must be set before any fade runs.
	/// </summary>
	public void init( GameObject go_player, GameObject go_character, 
		GameObject go_canvas, GameObject go_minimap, CIBPlayerCharacter character_player, CIBBrave ib_brave, CIBSoundManager sm_bgm, CIBSoundManager sm_se, CMapchipManager mapchipmanagher)
	{

		cam.init();

		org_character=go_character;

		ui=go_canvas.GetComponent<CIBUserInterface>();

		ui.init( this);

		bgm=sm_bgm;

		se=sm_se;

		ibbrave =ib_brave;

		idm=ibbrave.itemdatamanager();

		mcmng=mapchipmanagher;

		player= cam.create_player(
			go_player, player_img_level(), IBSPRITE.icon_item, 
			"weaponadjust", "player1", "player2", "player3");

		char_player=character_player;

		gominimap=go_minimap;
	}

	/// <summary>
	/// Resets the state to NONE and makes the sword and shield sprites match the player's
	/// equipment, where an id of -1 means nothing is equipped.
	/// </summary>
	public void enter_dungeon()
	{
		animstate=EAnimationState.NONE;

		char_player=ibbrave.char_player();
		int weaponid=char_player.equipped_sword();
		if( weaponid==-1){
			cam.unequip_sword();
		}else{
			CIBItemData item=IBData.item.item( weaponid);
			cam.equip_sword(((CIBWeaponData)item).item_equip_image_index());
		}
		int shieldid=char_player.equipped_shield();
		if( shieldid==-1){
			cam.unequip_shield();
		}else{
			CIBItemData item=IBData.item.item( shieldid);
			cam.equip_shield(((CIBShieldData)item).item_equip_image_index());
		}
	}

	public void show_playeritem( CIBItemDataManager itemdatamanager)
	{
		ui.show_playeritem(char_player, itemdatamanager	);
	}
	public void hide_playeritem()
	{
		ui.hide_playeritem();
	}

	public EVisibleState playeritem_visiblestate()
	{
		return ui.playeritem_visiblestate();
	}

	public void show_command()
	{
		ui.show_command();
	}

	public void hide_command()
	{
		ui.hide_command();
	}

	public int command_selected_index()
	{
		return ui.command_selected_index();
	}

	public EVisibleState command_visiblestate()
	{
		return ui.commandlist_visiblestate();
	}

	/// <summary>
	/// Picks the menu by priority: object items get place, then equipped items get unequip, then
	/// equippable items get equip, and all others get the plain menu.
	/// </summary>
	public void show_itemcommand( int item_index)
	{
		CIBItemData item=IBData.item.item( char_player.item_id(item_index));
		if( item.is_type_object()){
			ui.show_itemcommand_place();
		}else if( char_player.is_equipped(item_index)){
			ui.show_itemcommand_unequip();
		}else if( char_player.is_equippable( item_index)){
			ui.show_itemcommand_equip();
		}else{
			ui.show_itemcommand();
		}
	}

	public void hide_itemcommand()
	{
		ui.hide_itemcommand();
	}

	public int itemcommand_selected_index()
	{
		return ui.itemcommand_selected_index();
	}

	public EVisibleState itemcommand_visiblestate()
	{
		return ui.itemcommandlist_visiblestate();
	}

	public void set_dir( EDirFlag dirflag)
	{
		player.set_dir( dirflag);
	}

	public void enable_quickly( bool is_quickly)
	{
		quickly=is_quickly;
	}

	/// <summary>
	/// Commands are dropped while anything is playing. Only MOVE_PLAYER and ATTACK_PLAYER are kept
	/// unique; other types may queue more than once.
	/// </summary>
	public void pushback_command(EAnimationCommand command, System.Object param1=null, System.Object param2=null, System.Object param3=null)
	{
		if( is_playing()==true){
			return;
		}

		if( command==EAnimationCommand.MOVE_PLAYER || command ==EAnimationCommand.ATTACK_PLAYER){
			if( get_commandindex( command)!=-1){
				return;
			}
		}
		cmds.Add( new SAnimCmd( command, param1,param2,param3));
	}

	public void clear_command()
	{
		cmds.Clear();
	}

	public void clear_command( EAnimationCommand command)
	{
		for( int i=0 ; i < cmds.Count ; i++){
			if(cmds[i].command!=command){
				continue;
			}
			cmds.RemoveAt(i);
			// Stepping back re-examines the element that shifted into slot i. For [A,A,B],
			// removing A at 0 brings the second A to 0, and that A is then checked and removed.
			i--;
		}
	}

	public bool is_playing(){
		if( animstate==EAnimationState.NONE){
			return false;
		}
		return true;
	}

	public float player_x()
	{
		return player.x();
	}

	public float player_y()
	{
		return player.y();
	}

	public int player_x_dest()
	{
		return player.x_dest();
	}

	public int player_y_dest()
	{
		return player.y_dest();
	}

	public void refresh(){
		player.set_pos( char_player.x(), char_player.y());
		mcmng.set_mapchip( ibbrave.current_layer());
	}

	public CDungeonLayer current_layer()
	{
		return currentlayer;
	}

	/// <summary>
	/// 0 maps to P1 and 1 to P2; any other value, negative ones included, maps to P3.
	/// </summary>
	int	player_img_level(){
		int level=ibbrave.client_rellv_max();
		if( level == 0){
			return CHARACTERANIM.P1;
		}else if( level ==1){
			return CHARACTERANIM.P2;
		}
		return CHARACTERANIM.P3;
	}
	/// <summary>
	/// In NONE, all INIT and HIDE commands are handled first, then SETPOS, then the first matching
	/// player action in the order below. At most one action starts per frame. ATTACK_PLAYER updates
	/// cam and ui before its start handler; the other actions update them after theirs.
	/// </summary>
	public void OnUpdate()
	{
		switch( animstate){
		case EAnimationState.NONE:
			int index;
			for( index=0 ; index < cmds.Count ; index++){
				if( cmds[index].command==EAnimationCommand.INIT_CHARACTER){
					GameObject	go_newchar=GameObject.Instantiate( org_character);
					// The new character is parented under the parent of the player's parent
					// object.
					go_newchar.transform.SetParent( player.go_parent().transform.parent.transform);
					cam.create( go_newchar, (CIBAICharacter)cmds[index].param1, 0);
				}else if( cmds[index].command==EAnimationCommand.HIDE_CHARACTER){
					CIBAICharacter aic	= (CIBAICharacter)(cmds[index].param1);
					cam.deletechar(aic.character_id());
				}
			}
			clear_command( EAnimationCommand.INIT_CHARACTER);
			clear_command( EAnimationCommand.HIDE_CHARACTER);
				
			index=get_commandindex( EAnimationCommand.SETPOS_PLAYER);
			if( index!=-1){
				player.set_visible(true);
				// Setting the position resets the player's sprite and animation and refreshes the
				// HP display from the model.
				player.set_anim(player_img_level(),0,CHARACTERANIM.WALK);
				player.play(0);
				player.set_pos( cmds[index].param1_int(),cmds[index].param2_int());
				ui.set_hp( char_player.HP(), true);
				ui.set_hpmax( char_player.HP_MAX(), true);
				cmds.RemoveAt( index);
			}

			index=get_commandindex( EAnimationCommand.MOVE_PLAYER);
			if( index!=-1){
				OnStartWalk( index);
				cam.OnUpdate();
				ui.OnUpdate();
				return;
			}

			index=get_commandindex( EAnimationCommand.USEITEM_PLAYER);
			if( index!=-1){
				OnPlayerUseItem( index);
				cam.OnUpdate();
				ui.OnUpdate();
				return;
			}

			index=get_commandindex( EAnimationCommand.EQUIPITEM_PLAYER);
			if( index!=-1){
				OnEquipItem(index);
				cam.OnUpdate();
				ui.OnUpdate();
				return;
			}

			index=get_commandindex( EAnimationCommand.UNEQUIPITEM_PLAYER);
			if( index!=-1){
				OnUnequipItem(index);
				cam.OnUpdate();
				ui.OnUpdate();
				return;
			}

			index=get_commandindex( EAnimationCommand.ATTACK_PLAYER);
			if( index!=-1){
				cam.OnUpdate();
				ui.OnUpdate();
				OnPlayerStartAttack(index);

				return;
			}

			index=get_commandindex( EAnimationCommand.MINE_PLAYER);
			if( index!=-1){
				OnMineStart(index);
				cam.OnUpdate();
				ui.OnUpdate();
				return;
			}

			index=get_commandindex( EAnimationCommand.CUTDOWN_PLAYER);
			if( index!=-1){
				OnCutdownStart(index);
				cam.OnUpdate();
				ui.OnUpdate();
				return;
			}

			index=get_commandindex( EAnimationCommand.OPENDOOR_PLAYER);
			if( index!=-1){
				OnOpenDoor( index);
				cam.OnUpdate();
				ui.OnUpdate();
				return;
			}

			index=get_commandindex( EAnimationCommand.PLACEOBJECT_PLAYER);
			if( index!=-1){
				OnPlaceObject( index);
				cam.OnUpdate();
				ui.OnUpdate();
				return;
			}

			index=get_commandindex( EAnimationCommand.BRAKEOBJECT_PLAYER);
			if( index!=-1){
				OnBrakeObject( index);
				cam.OnUpdate();
				ui.OnUpdate();
				return;
			}

			index=get_commandindex( EAnimationCommand.BUYFROM_VENDOR_PLAYER);
			if( index!=-1){
				OnBuyFromVender( index);
				cam.OnUpdate();
				ui.OnUpdate();
				return;
			}

			index=get_commandindex( EAnimationCommand.ENTER_DUNGEON);
			if( index!=-1){
				OnEnterLayer( index);
				cam.OnUpdate();
				ui.OnUpdate();
				return;
			}



			cam.OnUpdate();
			ui.OnUpdate();
			break;
		case EAnimationState.MOVE:
			// Stays in MOVE while the player will still be moving next frame, and finishes the
			// walk on the frame it stops.
			if( player.on_the_move_nextframe()==true){
				cam.OnUpdate();
				ui.OnUpdate();
				break;
			}
			OnFinishWalk();

			cam.OnUpdate();
			ui.OnUpdate();
			break;
		case EAnimationState.PLAYER_ATTACK:
			cam.OnUpdate();
			ui.OnUpdate();
			OnPlayerAttacking();
			break;
		case EAnimationState.PLAYER_USEITEM:
			OnPlayerUsingItem();
			cam.OnUpdate();
			ui.OnUpdate();
			break;
		case EAnimationState.MISC_ATTACK:
			cam.OnUpdate();
			ui.OnUpdate();
			OnMiscAttack();
			break;
		case EAnimationState.MISC_MOVE:
			cam.OnUpdate();
			ui.OnUpdate();
			OnMiscWalk();
			break;
		case EAnimationState.PLAYER_MINE:
			OnMining();
			cam.OnUpdate();
			ui.OnUpdate();
			break;
		case EAnimationState.PLAYER_CUTDOWN:
			OnCuttingdown();
			cam.OnUpdate();
			ui.OnUpdate();
			break;
		case EAnimationState.PLAYER_BRAKEOBJECT:
			OnBrakingObject();
			cam.OnUpdate();
			ui.OnUpdate();
			break;
		case EAnimationState.PLAYER_BROKING:
			OnPlayerBroking();
			cam.OnUpdate();
			ui.OnUpdate();
			break;
		case EAnimationState.PLAYER_ENTERLAYER:
			OnEnterLayer();
			cam.OnUpdate();
			ui.OnUpdate();
			break;
		case EAnimationState.PLAYER_EXITLAYER:
			OnExitLayer();
			cam.OnUpdate();
			ui.OnUpdate();
			break;
		case EAnimationState.DEVIL_TALKING:
			OnDevilTalking();
			cam.OnUpdate();
			ui.OnUpdate();
			break;
		// EXITED and DEVIL_DEFEAT only advance animations here. EXITED lasts until enter_dungeon
		// sets NONE, and DEVIL_DEFEAT ends through CUITalkText_OnTalkFinished.
		default:
			cam.OnUpdate();
			ui.OnUpdate();
			break;
		}
		return;
	}

	public void test( string str)
	{
	}

	public CIBUserInterface UI()
	{
		return ui;
	}
}
