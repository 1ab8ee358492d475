/*
 * Holds one town menu as four parallel lists of command ids, names, explanations and enabled
 * flags, plus the day and evening landscapes drawn behind it. init clears the lists and must come
 * before the pushback calls that fill them. Every index accessor reads the same position across
 * all four lists. TownCommandID gathers the numeric command ids and maps the advisor ids (310 to
 * 350) to portraits, client enum values and localized names, and maps client values back to ids.
 */
using System.Collections.Generic;
using UnityEngine;

class CIBBGMSTown_CommandList
{
  /// <summary>
  /// Id of this list itself, returned by commandid(); it is separate from the ids of the commands
  /// the list contains.
  /// </summary>
  int cmdid;
  Sprite scape, scapee;
  /// <summary>
  /// names, exps, cmds and enbl stay the same length because pushback is the only method that adds
  /// to them, and it adds to all four; position i in each describes one command.
  /// </summary>
  List<string> names = new List<string>();
  List<string> exps = new List<string>();
  List<int> cmds = new List<int>();
  List<bool> enbl = new List<bool>();

	int get_index( int command_id )
	{
    // Returns -1 when the id is absent; if ids are duplicated, the first match wins.
    return cmds.IndexOf(command_id);
	}

  /** @brief 初期化
  * 当然ながら先にデータ取ってないとダメだよ
  */
  public void init( int commmandid, Sprite landscape, Sprite landscape_evening=null )
  {
    this.cmdid = commmandid;
    this.scape = landscape;
    // With no evening sprite the day sprite is used for both, so omitting the evening one makes
    // landscape(true) return the day sprite.
    if (landscape_evening == null)
      this.scapee = landscape;
    else
      this.scapee = landscape_evening;
    this.names.Clear();
    this.exps.Clear();
    this.cmds.Clear();
    this.enbl.Clear();
  }

  public void pushback(int command, string name, string explain, bool enabled = true)
  {
    this.cmds.Add(command);
    this.names.Add(name);
    this.exps.Add(explain);
    this.enbl.Add(enabled);
  }

  public Sprite landscape()
  {
    return this.scape;
  }
  public Sprite landscape_evening()
  {
    return this.scapee;
  }
  /// <summary>
  /// Example: landscape(true) gives the evening sprite and landscape(false) gives the day sprite.
  /// </summary>
  public Sprite landscape(bool is_evening)
  {
    return (is_evening ? this.scapee : this.scape);
  }
  /// <summary>
  /// Index accessors take list positions, not command ids; a position at or past num_command()
  /// makes List throw ArgumentOutOfRangeException.
  /// </summary>
  public string name( int index )
  {
    return this.names[index];
  }
  public string explain( int index )
  {
    return this.exps[index];
  }
  public int command( int index )
  {
    return this.cmds[index];
  }
  public int commandid()
  {
    return this.cmdid;
  }
  public bool enabled( int index )
  {
    return this.enbl[index];
  }

  public void set_enabled_byid(int commandid, bool enabled)
  {
    var idx = get_index(commandid);
    // An unknown command id is ignored, so callers can toggle ids that a given list may not
    // contain.
    if (idx == -1) return;
    this.enbl[idx] = enabled;
  }

  public int num_command()
  {
    return this.cmds.Count;
  }
}

// 街の経営などでいかんともしがたいコマンドIDについては
// ここで取りまとめる
static class TownCommandID
{
  public static int TOWN = 0;
  public static int HOME = 100;
  public static int AUDIENCE = 200;
  public static int ORDER = 300;
  public static int MINISTER = 310;
  public static int GENERAL = 320;
  public static int MERCHANT = 330;
  public static int BISHOP = 340;
  public static int ACADEMICIAN = 350;
  public static int ORDER_E = 399;
  public static int TRIP = 400;
  public static int MINE = 410;
  public static int FOREST = 420;
  public static int CLOCK = 430;
  public static int ALPINE = 440;
  public static int MISC = 500;
  public static int TAVERN = 510;
  public static int WEAPONSHOP = 520;
  public static int PARASHOUSE = 530;
  public static int TAKEDAYOFF = 999;

  /// <summary>
  /// The cases use the literal values of MINISTER through ACADEMICIAN; any other id, including
  /// ORDER itself, gets -1 for no portrait.
  /// </summary>
  public static int get_portraitindex(int towncommandid)
  {
    switch (towncommandid)
    {
      case 310:
        return IBSPRITE.PR_MINISTER;
      case 320:
        return IBSPRITE.PR_GENERAL;
      case 330:
        return IBSPRITE.PR_MERCHANT;
      case 340:
        return IBSPRITE.PR_BISHOP;
      case 350:
        return IBSPRITE.PR_ACADEMICIAN;
      default:
        return -1;
    }
  }

  public static IBCLIENT get_clientid(int towncommandid)
  {
    switch (towncommandid)
    {
      case 310:
        return IBCLIENT.MINISTER;
      case 320:
        return IBCLIENT.GENERAL;
      case 330:
        return IBCLIENT.MERCHANT;
      case 340:
        return IBCLIENT.BISHOP;
      case 350:
        return IBCLIENT.ACADEMICIAN;
      default:
        return IBCLIENT.NONE;
    }
  }

  /// <summary>
  /// Looks up each advisor's localized name through its CSV dictionary key; other ids give an empty
  /// string.
  /// </summary>
  public static string get_clientname(int towncommandid)
  {
    switch (towncommandid)
    {
      case 310:
        return csvdictionary.CCSVDictionary.value("minister_name");
      case 320:
        return csvdictionary.CCSVDictionary.value("general_name");
      case 330:
        return csvdictionary.CCSVDictionary.value("merchant_name");
      case 340:
        return csvdictionary.CCSVDictionary.value("bishop_name");
      case 350:
        return csvdictionary.CCSVDictionary.value("academician_name");
      default:
        return string.Empty;
    }
  }

  /// <summary>
  /// Inverse of get_clientid for the five advisors; any other client, including NONE, maps to TOWN
  /// (0).
  /// </summary>
  public static int get_towncommandid(IBCLIENT client_id)
  {
      switch (client_id)
      {
          case IBCLIENT.MINISTER:
              return MINISTER;
          case IBCLIENT.GENERAL:
              return GENERAL;
          case IBCLIENT.MERCHANT:
              return MERCHANT;
          case IBCLIENT.BISHOP:
              return BISHOP;
          case IBCLIENT.ACADEMICIAN:
              return ACADEMICIAN;
          default:
              return TOWN;
      }
  }
}
