/*
 * Flees from the player. While unaware it roams like the base behaviour, except that an adjacent
 * player triggers a single step away. Once it has noticed the player it targets the room exit that
 * best favours itself over the player, or steps directly away when no exit qualifies. The target
 * lives in px/py until reached, and reaching it also drops recognition.
 */
using UnityEngine;

class CIBAICharacterAI_Runaway  : CIBAICharacterAI
{

	public CIBAICharacterAI_Runaway()
	{
		
	}

	/// <summary>
	/// Squared distance, which is enough for comparisons; (3,0) to (5,0) gives 4.
	/// </summary>
	int get_dist(int x1, int y1, int x2, int y2)
	{
		x1 = x1 - x2;
		y1 = y1 - y2;
		return x1*x1 + y1*y1; 
	}


	/// <summary>
	/// Returns (-1,-1) when the enemy is outside a room or every exit is nearer the player. An exit
	/// qualifies when it is at least as far from the player as from the enemy, and the largest
	/// margin wins, with ties keeping the earlier exit. For example, enemy (3,0), player (1,0) and
	/// exit (5,0) give 16 - 4 = 12.
	/// </summary>
	void find_exit_runaway(out int x, out int y, CIBDungeonStructure dungeonstructure, 
	                       CIBCharacter character, CIBCharacter player)
	{
		CIBDungeonRoom room;

		int existing_dist;
		int target_dist;
		int	maxdiff = -1;

		x = -1;
		y = -1;

		room = dungeonstructure.where_room(character.x(), character.y());

		if(null == room)
			return;

		
		for(int i=0; i<room.num_path(); i++)
		{
			int cx = room.path(i).x_connectingpoint(room.roomid);
			int cy = room.path(i).y_connectingpoint(room.roomid);

			existing_dist = get_dist(character.x(), character.y(), cx, cy);
			target_dist = get_dist(player.x(), player.y(), cx, cy);

			if(target_dist < existing_dist)
				continue;

			if(-1 == maxdiff || maxdiff < (target_dist-existing_dist))
			{
				maxdiff = target_dist-existing_dist;
				x = cx;
				y = cy;
			}
		}



	}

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




	public override void act(out EAICHARACTER_ACT action, out EDirFlag dirflag, 
	                         CDungeonLayer dungeonlayer, CIBCharacter character, CIBCharacter player = null)
	{
		// Without a player on the layer, the enemy stands still and forgets its target.
		if(null==player)
		{
			Debug.Log("AI::act player==null (x,y)=(" + character.x() + "," + character.y() + ")");
			this.px = -1;
			this.py = -1;
			action = EAICHARACTER_ACT.MOVE;
			dirflag = EDirFlag.NONE;

			
			return;
		}

		
		// Arriving at the target exit clears it along with recognition, so the player must be
		// noticed again before the next flight.
		if(this.px == character.x() && this.py == character.y() && -1 != this.px)
		{
			this.px = -1;
			this.py = -1;
			set_recognized(false);
		}


		EDirFlag valid;

		if(!is_recognized())
		{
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


		valid = dungeonlayer.get_movabledir(character.x(), character.y(), DGNL.PSBL_ANY);

		if(!is_recognized())
		{
			//認知状態でないなら
			
			if(is_atackrange)
			{
				find_pos_runaway(out action, out dirflag, dungeonlayer, character, player, valid);
			}
			else
			{
				base.act(out action, out dirflag, dungeonlayer, character, player);
			}
			
			prevdirflag = dirflag;
			return;
		}


		action = EAICHARACTER_ACT.MOVE;

		if(-1 == px)
		{
			// The outputs go straight into px/py, so a found exit persists as the target over
			// later turns; while px stays -1 the search repeats every turn.
			find_exit_runaway(out px, out py, dungeonlayer.dungeonstructure(), character, player);
			
			if(-1 == px)
			{
				find_pos_runaway(out action, out dirflag, dungeonlayer, character, player, valid);
			}
			else
			{
				action = EAICHARACTER_ACT.MOVE;
				dirflag = IB.get_dirflag_nearest(px, py, character.x(), character.y(), valid);
			}
		}
		else
		{
			action = EAICHARACTER_ACT.MOVE;
			dirflag = IB.get_dirflag_nearest(px, py, character.x(), character.y(), valid);
		}

		prevdirflag = dirflag;


	}

	public override EAITYPE	ai_type()
	{
		return EAITYPE.RUNAWAY;
	}
}
