/*
 * Chases the player once it has noticed them, and otherwise falls back to the base roaming.
 */
using UnityEngine;

class CIBAICharacterAI_Attacker  : CIBAICharacterAI
{

	public CIBAICharacterAI_Attacker()
	{

	}


	public override void act(out EAICHARACTER_ACT action, out EDirFlag dirflag, 
	                         CDungeonLayer dungeonlayer, CIBCharacter character, CIBCharacter player = null)
	{
		if(null==player)
		{
			this.px = -1;
			this.py = -1;
			action = EAICHARACTER_ACT.SLEEP;
			dirflag = EDirFlag.NONE;

			return;
		}


		// Reaching the remembered tile (px not -1) clears both the target and the recognition, so
		// the enemy must notice the player again.
		if(this.px == character.x() && this.py == character.y() && -1 != this.px)
		{
			this.px = -1;
			this.py = -1;
			set_recognized(false);
		}


		EDirFlag valid;

		if(!is_recognized())
		{
			// The player is noticed when both stand on Floor tiles of the same room, or when the
			// player is adjacent and reachable.
			if(EBlockType.Floor == dungeonlayer.mapblocktype(player.x(), player.y()) && 
			   EBlockType.Floor == dungeonlayer.mapblocktype(character.x(), character.y()))
			{
				CIBDungeonRoom character_room = dungeonlayer.dungeonstructure().where_room(character.x(), character.y());
				CIBDungeonRoom player_room = dungeonlayer.dungeonstructure().where_room(player.x(), player.y());

				if(character_room.roomid == player_room.roomid)
				{
					set_recognized(true);
				}
			}
		}


		bool is_atackrange = is_attackrange(dungeonlayer, character.x(), character.y(), player.x(), player.y());

		if(is_atackrange)
		{
			set_recognized(true);
		}

		if(!is_recognized())
		{
			base.act(out action, out dirflag, dungeonlayer, character, player);
			return;
		}


		if(is_atackrange)
		{
			action = EAICHARACTER_ACT.ATTACK;
			dirflag = IB.get_dirflag(player.x()-character.x(), player.y()-character.y());
			prevdirflag = dirflag;
			return;
		}


		action = EAICHARACTER_ACT.MOVE;

		valid = dungeonlayer.get_movabledir(character.x(), character.y(), DGNL.PSBL_ANY);

		// With no target, the enemy steps straight toward the player. If the player stands on a
		// Path tile, that tile is remembered so the enemy follows into the corridor. px may also
		// still hold an exit chosen earlier by base roaming.
		if(-1 == px)
		{
			dirflag = IB.get_dirflag_nearest(player.x(), player.y(), character.x(), character.y(), valid);
			prevdirflag = dirflag;

			if(EBlockType.Path == dungeonlayer.mapblocktype(player.x(), player.y()))
			{
				px = player.x();
				py = player.y();
			}
		}
		else
		{
			dirflag = IB.get_dirflag_nearest(px, py, character.x(), character.y(), valid);
			prevdirflag = dirflag;
		}

	}


	public override EAITYPE	ai_type()
	{
		return EAITYPE.ATTACKER;
	}
}
