/*
 * Shared roaming behaviour for enemies. act picks a step each turn and records it in prevdirflag,
 * while px/py hold a target tile (-1 for none) that persists between turns and that subclasses
 * reuse for their own targets. On corridor tiles the enemy wanders without reversing; inside a
 * room it picks a random exit of that room and heads for its connecting point until no nearer step
 * remains. is_attackrange and the recognized/attacked flags serve subclasses, and the memento
 * saves the target, last direction and both flags.
 */
using UnityEngine;
using System.Collections.Generic;

abstract class CIBAICharacterAI
{
	protected const int MEMENTO_CHECKSUM = 10000;

	protected int px;
	protected int py;

	protected EDirFlag prevdirflag;

	bool recognized;
	bool attacked;


	public abstract EAITYPE	ai_type();


	public CIBAICharacterAI()
	{
		px	= -1;
		py	= -1;

		prevdirflag = EDirFlag.NONE;
	}

	/// <summary>
	/// Four ints (checksum, px, py, direction) plus two bools, matching get_memento's push order.
	/// </summary>
	int memento_size()
	{
		return (3+1)*sizeof(int) + 2*sizeof(bool);
	}





	/// <summary>
	/// False unless the player is within one tile on each axis; then the layer decides whether a
	/// step that way is movable. For example, enemy (3,3) and player (4,2) give diff (1,-1), so the
	/// diagonal's movability decides.
	/// </summary>
	protected bool is_attackrange(CDungeonLayer dungeonlayer, int x, int y, int player_x, int player_y)
	{
		int diff_x = player_x - x;
		int diff_y = player_y - y;

		if(diff_x < -1 || 1< diff_x || diff_y < -1 || 1< diff_y)
		{
			return false;
		}

		return dungeonlayer.is_movable(x, y, IB.get_dirflag(diff_x, diff_y), DGNL.PSBL_ANY);
	}

	/// <summary>
	/// Collects each set bit of valid as a single direction and picks one at random; an empty set
	/// yields NONE.
	/// </summary>
	EDirFlag get_dirflag_rand(EDirFlag valid)
	{
		List<EDirFlag> dirflaglist = new List<EDirFlag>();

		if(0!=(valid&EDirFlag.D))
			dirflaglist.Add(EDirFlag.D);
		if(0!=(valid&EDirFlag.U))
			dirflaglist.Add(EDirFlag.U);
		if(0!=(valid&EDirFlag.L))
			dirflaglist.Add(EDirFlag.L);
		if(0!=(valid&EDirFlag.R))
			dirflaglist.Add(EDirFlag.R);
		if(0!=(valid&EDirFlag.DL))
			dirflaglist.Add(EDirFlag.DL);
		if(0!=(valid&EDirFlag.DR))
			dirflaglist.Add(EDirFlag.DR);
		if(0!=(valid&EDirFlag.UL))
			dirflaglist.Add(EDirFlag.UL);
		if(0!=(valid&EDirFlag.UR))
			dirflaglist.Add(EDirFlag.UR);

		if(0 == dirflaglist.Count)
			return EDirFlag.NONE;


		return dirflaglist[IBRAND.rand(0, dirflaglist.Count-1)];
	} 


	protected EDirFlag moveon_path(CDungeonLayer dungeonlayer, int x, int y, EDirFlag prevdirflag)
	{
		EDirFlag valid = dungeonlayer.get_movabledir(x, y, DGNL.PSBL_ANY);

		if(EDirFlag.NONE==prevdirflag)
		{
			return get_dirflag_rand(valid);
			
		}
		
		// Masking out the reverse of the last step keeps a corridor walker from turning back; at a
		// dead end the masked set is empty and the result is NONE.
		EDirFlag revesedirflag = IB.get_dirflag_converse(prevdirflag);
		EDirFlag notrevesedirflag = IB.get_dirflag_not(revesedirflag);


		return get_dirflag_rand(valid & notrevesedirflag);

	}

	


	public virtual void act(out EAICHARACTER_ACT action, out EDirFlag dirflag, 
	                        CDungeonLayer dungeonlayer, CIBCharacter character, CIBCharacter player = null)
	{
		EDirFlag valid;


		bool is_path = false;

		// A tile counts as corridor if it is a Path block or has exactly two movable directions.
		if(dungeonlayer.mapblocktype(character.x(), character.y()) == EBlockType.Path)
		{
			is_path = true;
		}
		else if(2 == IB.get_flagnum(dungeonlayer.get_movabledir(character.x(), character.y(), DGNL.PSBL_ANY)))
		{
			is_path = true;
		}


		action = EAICHARACTER_ACT.MOVE;

		if(is_path)
		{
			//通路上
			dirflag = moveon_path(dungeonlayer, character.x(), character.y(), prevdirflag);		
			prevdirflag = dirflag;
			return;
		}
		else if(-1 == px)
		{
			CIBDungeonRoom room = dungeonlayer.dungeonstructure().where_room(character.x(), character.y());

			if(null == room)
			{
				//何らかの理由で部屋の中にいない。通路に戻ろうとする
				valid = dungeonlayer.get_movabledir(character.x(), character.y(), DGNL.PSBL_ANY);
				dirflag = IB.get_dirflag_nearest(-1, -1, character.x(), character.y(), valid);	

				prevdirflag = dirflag;
				
				return;

			}

			// An exit is picked at random among the room's paths, and its connecting point on this
			// room becomes the persistent target.
			CIBDungeonPath target =  room.path(IBRAND.rand(0, room.num_path()-1));

			if(null == target)
			{
				//何らかの理由で部屋と繋がる道が無い。通路に戻ろうとする
				valid = dungeonlayer.get_movabledir(character.x(), character.y(), DGNL.PSBL_ANY);
				dirflag = IB.get_dirflag_nearest(-1, -1, character.x(), character.y(), valid);	
				
				prevdirflag = dirflag;
				
				return;
			}

			px = target.x_connectingpoint(room.roomid);
			py = target.y_connectingpoint(room.roomid);	

			valid = dungeonlayer.get_movabledir(character.x(), character.y(), DGNL.PSBL_ANY);
			dirflag = IB.get_dirflag_nearest(px, py, character.x(), character.y(), valid);			
			
		}
		else
		{

			valid = dungeonlayer.get_movabledir(character.x(), character.y(), DGNL.PSBL_ANY);

			dirflag = IB.get_dirflag_nearest(px, py, character.x(), character.y(), valid);

			// NONE means no step gets nearer, which is taken as arrival, so the target is cleared
			// and a new exit is chosen next turn.
			if(EDirFlag.NONE==dirflag)
			{
				px = -1;
				py = -1;
			}
		}

		prevdirflag = dirflag;

	}

	public void set_attacked(bool flag)
	{
		attacked = flag;
	}

	public bool is_attacked()
	{
		return attacked;
	}

	public bool is_recognized()
	{
		return recognized;
	}
	public void set_recognized(bool flag)
	{
		recognized = flag;
	}



	public virtual bool is_sleeping()
	{
		return false;
	}



	public CMemento get_memento()
	{
        CMemento m = new CMemento();

		int a = 0;

		m.init(memento_size());
		m.push_data(MEMENTO_CHECKSUM, ref a);

		m.push_data(px, ref a);
		m.push_data(py, ref a);
		m.push_data((int)prevdirflag, ref a);
		m.push_data(recognized, ref a);
		m.push_data(attacked, ref a);

		return m;
		
	}
	
	public int set_memento(CMemento m)
	{
		if(!valid_memento(m))
			return -1;
		
		
		int a = 0;
		int chk;


		m.pop_data(out chk, ref a);
		m.pop_data(out px, ref a);
		m.pop_data(out py, ref a);
		prevdirflag = (EDirFlag)m.pop_int(ref a);
		m.pop_data(out recognized, ref a);
		m.pop_data(out attacked, ref a);


		
		return 0;
	}
	
	public bool valid_memento(CMemento m)
	{
		return (MEMENTO_CHECKSUM == m.get_int(0));
	}



}
