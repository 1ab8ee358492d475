/*
 * Holds a character's combat stats, grid position and facing. Attack and defence each combine a
 * base value with an additive bonus, damage and healing are clamped to the HP range, and the whole
 * state round-trips through a checksummed memento. Movement treats y as growing downward (D is
 * y+1), and x_dir/y_dir give the tile in front of the facing.
 */
using UnityEngine;

public class CIBCharacter
{
	/// <summary>
	/// Marks the first int of these mementos; valid_memento compares against it before anything is
	/// popped.
	/// </summary>
	protected const int MEMENTO_CHECKSUM = 10000;

    int	hp;
	int maxhp;
	int	ap;
	int addap;
	int	dp;
	int adddp;
	int damaged;
	int px;
	int py;
	protected EDirFlag  fdir;

	public CIBCharacter()
	{
		
	}

	/// <summary>
	/// Eleven ints: the checksum and ten fields, in the order get_memento pushes them.
	/// </summary>
	int memento_size()
	{
		return (10+1)*sizeof(int);
	}

	public void init_character(int max_hp, int atackp, int defencep)
	{
		maxhp = max_hp;
		hp = max_hp;
		ap = atackp;
		dp = defencep;

		addap = 0;
		adddp = 0;
	}

	public void set_maxhp(int max_hp)
	{
		this.maxhp = max_hp;
	}


	public void set_hp(int val)
	{
		this.hp = val;
	}

	public void set_addition_ap(int ap_addition)
	{
		addap = ap_addition;
	}

	public void set_addition_dp(int dp_addition)
	{
		adddp = dp_addition;
	}

	/// <summary>
	/// Facing is updated even for NONE or an unlisted flag, either of which leaves the position
	/// unchanged.
	/// </summary>
	public void move(EDirFlag dirflag)
	{
		switch(dirflag)
		{
			case EDirFlag.D:
				set_pos(px, py + 1);
				break;
			case EDirFlag.U:
				set_pos(px, py - 1);
				break;
			case EDirFlag.R:
				set_pos(px + 1, py);
				break;
			case EDirFlag.L:
				set_pos(px - 1, py);
				break;
			case EDirFlag.DR:
				set_pos(px + 1, py + 1);
				break;
			case EDirFlag.UR:
				set_pos(px + 1, py - 1);
				break;
			case EDirFlag.DL:
				set_pos(px - 1, py + 1);
				break;
			case EDirFlag.UL:
				set_pos(px - 1, py - 1);
				break;
		}

		set_dir(dirflag);

	}


	public void set_pos(int x ,int y)
	{
		this.px = x;
		this.py = y;
	}

	public void set_dir(EDirFlag dirflag)
	{
		fdir = dirflag;
	}

	public EDirFlag dirflag()
	{
		return fdir;
	}

	/// <summary>
	/// Damage is opponent AP minus total DP, capped at remaining HP. AP 10 against DP 3 does 7, but
	/// only 5 when HP is 5, leaving HP at 0. A negative difference returns 0 without touching HP.
	/// </summary>
	public virtual int be_atacked(int ap_opponent)
	{
		damaged = ap_opponent - DP();

		if(damaged < 0)
		{
			return 0;
		}

		if(hp < damaged)
		{
			damaged = hp;
		}


		hp -= damaged;
		return damaged;
	}



	public virtual bool is_sleeping()
	{
		return false;
	}

	/// <summary>
	/// A negative argument heals to full; otherwise the amount is capped at the missing HP. With
	/// max 20 and HP 15, healing 10 sets HP to 20 and returns 5, the amount actually restored.
	/// </summary>
	public int heal(int hp_heal = -1)
	{
		if(hp_heal < 0)
		{
			hp_heal = (maxhp - hp);
			hp = maxhp;
		}
		else
		{
			hp += hp_heal;
			if(maxhp < hp)
			{
				hp_heal -= hp - maxhp;
				hp = maxhp;
			}
		}

		return hp_heal;

	}

	public bool is_zombie()
	{
		return hp<=0;
	}

	public int x()
	{
		return px;
	}

	public int y()
	{
		return py;
	}

	public int x_dir()
	{
		switch(fdir)
		{
		    case EDirFlag.NONE:
		    case EDirFlag.D:
		    case EDirFlag.U:
		        return px;
			case EDirFlag.UR:
			case EDirFlag.R:
			case EDirFlag.DR:
				return px+1;
			case EDirFlag.DL:
			case EDirFlag.L:
			case EDirFlag.UL:
				return px-1;
		}

		return 0;
	}

	public int y_dir()
	{
		switch(fdir)
		{
			case EDirFlag.L:
			case EDirFlag.R:
				return py;
    		// With no facing, the tile in front is taken as the one below, matching x_dir, which
    		// keeps x unchanged for NONE.
    		case EDirFlag.NONE:
			case EDirFlag.D:
			case EDirFlag.DL:
			case EDirFlag.DR:
				return py+1;
			case EDirFlag.UL:
			case EDirFlag.U:
			case EDirFlag.UR:
				return py-1;
		}

		return py;
	}

	public int HP()
	{
		return hp;
	}
	public int HP_MAX()
	{
		return maxhp;
	}

	public int AP_pure()
	{
		return ap;
	}

	public int AP_add()
	{
		return addap;
	}

	public int AP()
	{
		return (ap+addap);
	}

	public int DP_pure()
	{
		return dp;
	}
	
	public int DP_add()
	{
		return adddp;
	}
	
	public int DP()
	{
		return (dp+adddp);
	}

	public CMemento get_memento()
	{
		CMemento m = new CMemento();


		int a = 0;

		m.init(memento_size());
		m.push_data(MEMENTO_CHECKSUM, ref a);

		m.push_data(hp, ref a);
		m.push_data(maxhp, ref a);
		m.push_data(ap, ref a);
		m.push_data(addap, ref a);
		m.push_data(dp, ref a);
		m.push_data(adddp, ref a);
		m.push_data(damaged, ref a);
		m.push_data(px, ref a);
		m.push_data(py, ref a);
		m.push_data((int)fdir, ref a);


		return m;

	}

	public int set_memento(CMemento m)
	{
		if(!valid_memento(m))
			return -1;


		int a = 0;
		int chk;


		m.pop_data(out chk, ref a);


		m.pop_data(out hp, ref a);
		m.pop_data(out maxhp, ref a);
		m.pop_data(out ap, ref a);
		m.pop_data(out addap, ref a);
		m.pop_data(out dp, ref a);
		m.pop_data(out adddp, ref a);
		m.pop_data(out damaged, ref a);
		m.pop_data(out px, ref a);
		m.pop_data(out py, ref a);
		fdir = (EDirFlag)m.pop_int(ref a);


		return 0;
	}

	public bool valid_memento(CMemento m)
	{
		return (MEMENTO_CHECKSUM == m.get_int(0));
	}





}
