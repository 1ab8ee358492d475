/*
 * Keeps a character asleep, returning SLEEP with no direction each turn, until is_attacked()
 * returns true; from then the attacker AI picks every action.
 */
using UnityEngine;

class CIBAICharacterAI_Sleeper  : CIBAICharacterAI
{
	CIBAICharacterAI_Attacker attacker  = new CIBAICharacterAI_Attacker();

	public CIBAICharacterAI_Sleeper()
	{

	}


	public override void act(out EAICHARACTER_ACT action, out EDirFlag dirflag, 
	                         CDungeonLayer dungeonlayer, CIBCharacter character, CIBCharacter player = null)
	{
		if(is_attacked())
		{
			attacker.act(out action, out dirflag, dungeonlayer, character, player);
		}
		else
		{
			action = EAICHARACTER_ACT.SLEEP;
			dirflag = EDirFlag.NONE;
		}
		
	}


	public override EAITYPE	ai_type()
	{
		return EAITYPE.SLEEPER;
	}


	
	/// <summary>
	/// Tied to is_attacked(), so it turns false on the same turn that act stops returning SLEEP.
	/// </summary>
	public override bool is_sleeping()
	{
		return !is_attacked();
	}
}
