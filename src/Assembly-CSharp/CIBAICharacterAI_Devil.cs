/*
 * Fights like the attacker while healthy and flees once HP drops to half or below. It acts only
 * when the player is on its layer and either shares its room or the devil is outside any room.
 */
using UnityEngine;

class CIBAICharacterAI_Devil  : CIBAICharacterAI
{
	/// <summary>
	/// Kept as a separate object, so the chase target and recognition state live in this instance,
	/// not in the devil's own fields.
	/// </summary>
	CIBAICharacterAI_Attacker attacker  = new CIBAICharacterAI_Attacker();

	public CIBAICharacterAI_Devil()
	{
		
	}



	/// <summary>
	/// Prefers a step away from the player; if none exists, it attacks when adjacent or otherwise
	/// stays put.
	/// </summary>
	void find_pos_runaway(out EAICHARACTER_ACT action, out EDirFlag dirflag,
	                      CDungeonLayer dungeonlayer, CIBCharacter character, CIBCharacter player, EDirFlag movable)
	{
		dirflag = IB.get_dirflag_farest(player.x(), player.y(), character.x(), character.y(), movable);
		
		
		if(EDirFlag.NONE != dirflag)
		{
			action = EAICHARACTER_ACT.MOVE;
		}
		else if(is_attackrange(dungeonlayer, character.x(), character.y(), player.x(), player.y()))
		{
			action = EAICHARACTER_ACT.ATTACK;
			dirflag = IB.get_dirflag(player.x()-character.x(), player.y()-character.y());
		}
		else
		{
			action = EAICHARACTER_ACT.MOVE;
			dirflag = EDirFlag.NONE;
			//何もできない状態
		}			
	}


	int get_roomid_character_exist(CDungeonLayer dungeonlayer, CIBCharacter character)
	{
		CIBDungeonRoom exist_room = dungeonlayer.dungeonstructure().where_room(character.x(), character.y());

		if(null == exist_room)
		{
			return -1;
		}
		
		return exist_room.roomid;
	}
	
	public override void act(out EAICHARACTER_ACT action, out EDirFlag dirflag, 
	                         CDungeonLayer dungeonlayer, CIBCharacter character, CIBCharacter player = null)
	{
		action = EAICHARACTER_ACT.MOVE;
		dirflag = EDirFlag.NONE;

		if(null==player)
			return;

		int player_roomid = get_roomid_character_exist(dungeonlayer, player);
		int character_roomid = get_roomid_character_exist(dungeonlayer, character);

		if(player_roomid != character_roomid && -1 != character_roomid)
		{
			return;
		}


		EDirFlag valid=dungeonlayer.get_movabledir(character.x(), character.y(), DGNL.PSBL_ANY);




		// Integer halving: with HP_MAX 31 the threshold is 15, so HP 15 flees and HP 16 fights.
		if(character.HP() <= character.HP_MAX() / 2)
		{
			//体力低下

			if(EBlockType.Path == dungeonlayer.mapblocktype(character.x(), character.y()+1))
			{
				//自分の１つ後ろが通路
				valid &= ~EDirFlag.D;

			}
			// D has already been removed from the flight options when the tile below is a Path, so
			// fleeing does not head down into it.
			find_pos_runaway(out action, out dirflag, dungeonlayer, character, player, valid);

		}
		else
		{
			attacker.act(out action, out dirflag, dungeonlayer, character, player);
		}	

	}

	public override EAITYPE	ai_type()
	{
		return EAITYPE.DEVIL;
	}
}
