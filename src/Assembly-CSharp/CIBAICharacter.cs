/*
 * Runs one dungeon enemy. It combines base-character stats and position with a behaviour object
 * picked by AI type, and publishes each turn's decision as a message (msg, p2, p3) that the caller
 * reads and then clears. init_ai must run first: it places the enemy and leaves an INIT_CHARPOS
 * message that blocks act until clear_message. be_atacked alerts the AI or removes a dead enemy
 * from the layer, and mementos save ids plus a child memento of the base stats.
 */
using UnityEngine;
using System;

public class CIBAICharacter : CIBCharacter
{
	CDungeonLayer layer;

	CCharacterData chardata;

	CIBAICharacterAI ai;

	EIBMessage msg;
	object p2;
	object p3;
	int	cid;


	public CIBAICharacter()
	{
		
	}

	/// <summary>
	/// Six ints: the checksum and the five ids pushed in get_memento; the base stats go in a child
	/// memento instead.
	/// </summary>
	int memento_size()
	{
		return (5+1)*sizeof(int);
	}



	/// <summary>
	/// Types without their own class, and unknown values, fall back to the attacker behaviour.
	/// </summary>
	CIBAICharacterAI create_ai(EAITYPE aitype)
	{
		switch(aitype)
		{
		case EAITYPE.ATTACKER:
			return new CIBAICharacterAI_Attacker();
		case EAITYPE.SLEEPER:
			return new CIBAICharacterAI_Sleeper();
		case EAITYPE.NEUTRAL:
			return new CIBAICharacterAI_Neutral();
		case EAITYPE.RUNAWAY:
			return new CIBAICharacterAI_Runaway();
		case EAITYPE.DEVIL:
			return new CIBAICharacterAI_Devil();
		case EAITYPE.FLASHBACK:
		case EAITYPE.TRAP:
		case EAITYPE.MEMENTO:
		case EAITYPE.TUTORIAL:
		case EAITYPE.MIMIC:
		default:
			return new CIBAICharacterAI_Attacker();
		}
	}
	
	
	public void init_ai(CDungeonLayer dungeonlayer, CCharacterData characterdata, int character_id, int x, int y)
	{
		layer = dungeonlayer;
		cid = character_id;

		this.chardata = characterdata;

		ai = create_ai(characterdata.ai_type());


		base.init_character(this.chardata.HP(), this.chardata.AP(), this.chardata.DP());
		base.set_pos(x, y);

		dungeonlayer.set_character_pos(x, y, cid, true);
		
		p2 = x;
		p3 = y;
		msg = EIBMessage.INIT_CHARPOS;
	}
	
	
	public void act(CDungeonLayer currentlayer, CIBCharacter player)
	{
		
		EAICHARACTER_ACT action;
		
		if(msg == EIBMessage.INIT_CHARPOS)
		{
			return;
		}

		if(0 == player.HP())
		{
			msg = EIBMessage.CHARACTER_MOVE;
			base.fdir = EDirFlag.NONE;
			p2 = 0;
			return;
		}
		
		
		// The player is passed only when both are on the same layer; otherwise the AI gets null,
		// which it treats as no target in sight.
		ai.act(out action, out fdir, this.layer, this, 
		       layer.is_equal(currentlayer)? player : null);
		
		
		switch(action)
		{
		case EAICHARACTER_ACT.SLEEP:
			this.p2 = 0;
			this.msg = EIBMessage.CHARACTER_MOVE;
			fdir = EDirFlag.NONE;
			break;
		case EAICHARACTER_ACT.MOVE:
			this.p2 = 0;
			move(this.fdir);
			this.msg = EIBMessage.CHARACTER_MOVE;
			currentlayer.set_character_pos(this.x(), this.y(), this.cid, true);
			break;
		case EAICHARACTER_ACT.ATTACK:
			set_dir(fdir);
			this.msg = EIBMessage.CHARACTER_ATTACK;
			this.p2 = 1;
			break;
		}
		
	}
	
	public override int be_atacked(int ap_opponent)
	{
		int damaged = base.be_atacked(ap_opponent);

		// A survivor flags its AI as attacked; an enemy at zero HP or below is removed from the
		// layer's position map instead.
		if(!is_zombie())
		{
			ai.set_attacked(true);
			return damaged;
		}

		layer.delete_character_pos(cid);
		return damaged;
	}


	public override bool is_sleeping()
	{
		return ai.is_sleeping();
	}
	

	public CCharacterData characterdata()
	{
		return chardata;
	}
	
	
	public void clear_message()
	{
		msg = EIBMessage.NONE;
	}
	
	public EIBMessage message()
	{
		return msg;
	}
	
	public object param1()
	{
		return this;
	}
	
	
	public object param2()
	{
		return p2;
	}
	public object param3()
	{
		return p3;
	}
	
	public int character_id()
	{
		return cid;
	}


	public CDungeonLayer exist_layer()
	{
		return layer;
	}


	public CMemento get_memento()
	{
		
		CMemento m = new CMemento();

		int a = 0;

		m.init(memento_size());
		m.push_data(MEMENTO_CHECKSUM, ref a);

		m.push_data(cid, ref a);
		m.push_data(layer.dungeon_id(), ref a);
		m.push_data(layer.floor(), ref a);
		m.push_data(chardata.id(), ref a);
		m.push_data((int)ai.ai_type(), ref a);


		m.push_child(base.get_memento());

		return m;
		
	}
	
	public int set_memento(CMemento m)
	{
		throw new Exception("dont use this. use -> set_memento(CDungeonManager, CMemento)");
	}

	/// <summary>
	/// Pops in the same order get_memento pushed, returning -1 on a bad checksum and 0 otherwise.
	/// The manager turns the saved dungeon id and floor back into a layer, and the AI is rebuilt
	/// from its type alone, so its target and flags start from their defaults.
	/// </summary>
	public int set_memento(CDungeonManager dungeonmanager, CMemento m)
	{
		if(!valid_memento(m))
			return -1;
		
		
		int a = 0;
		int chk;
		
		
		m.pop_data(out chk, ref a);
		m.pop_data(out cid, ref a);

		int dungeonid;
		int floor;
		int characterid;

		m.pop_data(out dungeonid, ref a);
		m.pop_data(out floor, ref a);
		m.pop_data(out characterid, ref a);

		EAITYPE aitype = (EAITYPE)m.pop_int(ref a);

		base.set_memento(m.get_child(0));


		chardata = IBData.character.character_byid(characterid);
		layer = dungeonmanager.dungeon(dungeonid).layer(floor);
		ai = create_ai(aitype);
		msg = EIBMessage.NONE;
		p2 = null;
		p3 = null;


		return 0;
	}
	
	public bool valid_memento(CMemento m)
	{
		return (MEMENTO_CHECKSUM == m.get_int(0));
	}
}
