/*
 * Chooses a neutral character's action each turn: the base AI decides until is_attacked() returns
 * true, then the attacker AI decides instead.
 */
using UnityEngine;

class CIBAICharacterAI_Neutral  : CIBAICharacterAI
{
	/// <summary>
	/// One attacker instance per AI, reused on every turn after the switch.
	/// </summary>
	CIBAICharacterAI_Attacker attacker  = new CIBAICharacterAI_Attacker();
	
	public CIBAICharacterAI_Neutral()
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
			base.act(out action, out dirflag, dungeonlayer, character, player);
		}		
	}
	
	
	public override EAITYPE ai_type()
	{
		return EAITYPE.NEUTRAL;
	}
}
