/*
 * Holds the whole game state, including the date, cash and storage, the dungeons, AI characters,
 * clients, partners and the player. It turns each player command into changes on those parts plus
 * SMsgData records in msgs. The dungeon actions (move, attack, use, equip, unequip, place) let the
 * characters act through charm.act, drain their messages with pushback_charactermanagermessage and
 * then check whether the player broke. The presentation side reads the results through the message
 * accessors near the end of the class. init or set_memento must run first, because they load the
 * static IBData tables and fill idm, mdm, cdm and odm, which most methods dereference. get_memento
 * and set_memento save and restore the state in one fixed order.
 */
using System.Collections.Generic;
using csv;
using csvdictionary;

public class CIBBrave {
  /// <summary>
  /// Result of the order checks below. ok means an order can be placed, ordered means the partner
  /// already has one in progress, and cantdeliver means a finished order is waiting for storage
  /// space. The two lacked values name the first precondition that failed.
  /// </summary>
  public enum STATE_ORDER {
    ok,
    lackedcash,
    lackedmaterials,
    ordered,
    cantdeliver,
  }
  /// <summary>
  /// Layer the player stands on. It is null before enter_dungeon, after leaving through the top
  /// gateway and after set_player_broken, so the methods that read it are only meant for use inside
  /// a dungeon.
  /// </summary>
  private CDungeonLayer currentlayer;
  private CIBDate date = new CIBDate();
  /// <summary>
  /// These four data managers are assigned only in init and set_memento, from the IBData tables
  /// loaded there.
  /// </summary>
  private CIBItemDataManager idm;
  private CMapDataManager mdm;
  private CCharacterDataManager cdm;
  private CIBObjectDataManager odm;
  private CIBAssets asset = new CIBAssets();
  private CDungeonManager dgnm = new CDungeonManager();
  private CIBAICharacterManager charm = new CIBAICharacterManager();
  private CIBClientManager clientm = new CIBClientManager();
  private CIBPartner partners = new CIBPartner();
  private CIBPlayerCharacter player = new CIBPlayerCharacter();
  private CIBTalked talked = new CIBTalked();
  /// <summary>
  /// Result queue for the presentation side. move and attack clear it before acting, the other
  /// actions append to what is already there, and callers empty it with clear_message.
  /// </summary>
  private List<SMsgData> msgs = new List<SMsgData>();
  /// <summary>
  /// Set when the player exits through the outermost gateway. enter_dungeon refuses to start while
  /// it is true, and take_day_off clears it.
  /// </summary>
  private bool evening;
  private bool devil_encounted; //アルペン街に悪魔が出現したかどうか
  /// <summary>
  /// Tavern dialogue position, advanced by set_tavernstate_next or reset from client levels by
  /// set_tavernstate_level.
  /// </summary>
  private int tavernstate = IBTAVERN.NO_CONTACT;
  /// <summary>
  /// Counts down the hits left on a breakable object, with -1 meaning no countdown is running.
  /// Every successful step and every dungeon entry resets it, so the hits must come from
  /// consecutive attacks without walking away.
  /// </summary>
  private int broking = -1;
  /// <summary>
  /// Zero-based index derived from the resume record in set_resume.
  /// </summary>
  private int resumeind;

  public CIBBrave() {
  }

  /// <summary>
  /// Slot count handed to CMemento.init in get_memento.
  /// </summary>
  int memento_size() {
    return 14;
  }

  /// <summary>
  /// Moves the pending message of every AI character on the current floor into msgs, in
  /// character-list order. Characters on other floors keep their messages. Position-init and hide
  /// messages are skipped and left uncleared, because refresh_charactervisivle reports those. An
  /// attack whose param2 is positive is first resolved against the player: damage from the
  /// attacker's AP, one shield use and a PLAYER_DAMAGE message.
  /// </summary>
  void pushback_charactermanagermessage() {
    // Captured before the shield is used, so its data can still be reported if the use breaks it.
    CIBItemData shield = null;
    for (int n = 0; n < charm.num_characterlist(); ++n) {
      CIBAICharacter i = charm.character(n);
      if (i == null) continue;
      if (i.exist_layer().floor() != this.currentlayer.floor()) continue;
      if (i.message() == EIBMessage.NONE) continue;
      if (i.message() == EIBMessage.INIT_CHARPOS || i.message() == EIBMessage.HIDE_CHAR) continue;
      if (i.message() == EIBMessage.CHARACTER_ATTACK && 0 < (int)i.param2()) {
        int attacked = player.be_atacked(i.AP());
        shield = idm.item(player.equipped_shield());
        player.use_equiped_shield();
        msgs.Add(  new SMsgData(EIBMessage.PLAYER_DAMAGE, i.param1(), attacked, i.param3())  );
        // Once HP reaches zero or below, every character is deleted. The calling action then sees
        // HP 0 and runs set_player_broken.
        if (player.HP() <= 0) {
          charm.delete_all();
        }
        if (shield != null && player.equipped_shield() == -1) {
          msgs.Add(  new SMsgData(EIBMessage.ITEM_BROKEN, shield, null, null)  );
        }
      }
      // The character's own message comes after any damage messages. It is then cleared so it is
      // not reported again next turn.
      msgs.Add(new SMsgData(i.message(), i.param1(), i.param2(), i.param3()));
      i.clear_message();
    }
  }

  /// <summary>
  /// Reports visibility for a layer switch: INIT_CHARPOS for each character on nextlayer's floor
  /// and HIDE_CHAR for each one on prevlayer's floor. Either layer may be null. Layers are matched
  /// by floor number only. Every character's pending message is cleared, including characters on
  /// unrelated floors, so messages raised before the switch are dropped.
  /// </summary>
  void refresh_charactervisivle(CDungeonLayer nextlayer, CDungeonLayer prevlayer) {
    for (int n = 0; n < charm.num_characterlist(); ++n) {
      CIBAICharacter a = charm.character(n);
      if (a == null) continue;
      if (nextlayer != null) {
        if (a.exist_layer().floor() == nextlayer.floor()) {
          msgs.Add(new SMsgData(EIBMessage.INIT_CHARPOS, a.param1(), a.param2(), a.param3()));
        }
      }
      if (prevlayer != null) {
        if (a.exist_layer().floor() == prevlayer.floor()) {
          msgs.Add(new SMsgData(EIBMessage.HIDE_CHAR, a.param1(), a.param2(), a.param3()));
        }
      }
      a.clear_message();
    }
  }

  void create_chars() {
    int d_id = currentlayer.dungeon_id();
  }

  /// <summary>
  /// Fills every layer of the dungeon with random characters. For each layer it clears the stored
  /// character positions, fetches that dungeon's and floor's character data into dlist, and asks
  /// charm.create_rand for num_monster of them. chars_log and counts are passed by reference to
  /// every call, so whatever create_rand records in them carries over from one layer to the next.
  /// </summary>
  void create_characters(CDungeon dungeon) {
    List<CCharacterData> dlist = new List<CCharacterData>();
    Dictionary<int, int> counts = clientm.count_yakara_current();
    List<int> chars_log = new List<int>();
    for (int i = 0; i < dungeon.layer_max(); ++i) {
      CDungeonLayer l = dungeon.layer(i);
      l.clear_character_pos();
      cdm.get_characterdata(ref dlist, l.dungeon_id(), l.floor());
      charm.create_rand(ref chars_log, l, ref dlist, ref counts, player, l.num_monster());
    }
  }

  //GameControllerメソッド===================================//
  public void init(CCSVReader csv, string language_csvcontent, string characterdata_csvcontent, 
    string itemdata_csvcontent,string objectdata_csvcontent, string missiondata_csvcontent,
    string dungeonstructure_csvcontent, string dungeon_csvcontent, string partnerability_csvcontent) {
    // The static tables are loaded before the manager fields cache them. dgnm.init receives mdm,
    // odm and idm, so it has to come after these assignments.
    CCSVDictionary.init(language_csvcontent, "");
    IBTEXT.init();
    IBData.item.init(itemdata_csvcontent);
    IBData.character.init(characterdata_csvcontent);
    IBData.obj.init(objectdata_csvcontent);
    IBData.map.init(csv);
    IBData.mission.init(missiondata_csvcontent);
    IBData.partnerability.init(partnerability_csvcontent);
    idm = IBData.item;
    mdm = IBData.map;
    cdm = IBData.character;
    odm = IBData.obj;
    clientm.init();
    dgnm.init(dungeonstructure_csvcontent, dungeon_csvcontent, mdm, odm, idm);
    // Fixed starting stats. set_resume later replaces them with the IBCONST bases plus resume
    // bonuses.
    player.init_player(idm, 100, 9, 1);
    date.init(0);
    asset.init(10000);
    partners.init();
    devil_encounted = false;
    // Missions are renewed for the start date, which is why date.init comes first.
    clientm.renew_missions(date.week(), date.day());
    talked.init();
  }

  /// <summary>
  /// Applies a carry-over record after init. Stats become the IBCONST bases plus the resume
  /// bonuses, and points[0] to points[4] set the minister, general, merchant, bishop and
  /// academician relations in that order, so points needs at least five entries. Cash restarts at
  /// base plus resume cash. resume.no is one-based, so a no of 1 gives resumeind 0.
  /// </summary>
  public void set_resume(CIBResumeData resume) {
    resumeind = resume.no - 1;
    player.init_player(idm, IBCONST.BASE_HP + resume.hp, IBCONST.BASE_AP + resume.ap, IBCONST.BASE_DP + resume.dp);
    clientm._client(IBCLIENT.MINISTER)._set_rel(0, resume.points[0]);
    clientm._client(IBCLIENT.GENERAL)._set_rel(0, resume.points[1]);
    clientm._client(IBCLIENT.MERCHANT)._set_rel(0, resume.points[2]);
    clientm._client(IBCLIENT.BISHOP)._set_rel(0, resume.points[3]);
    clientm._client(IBCLIENT.ACADEMICIAN)._set_rel(0, resume.points[4]);
    asset.init(IBCONST.BASE_CASH + resume.cash);
  }

  /// <summary>
  /// Generates the four dungeons that enter_dungeon later looks up through dgnm.
  /// </summary>
  public void create_dungeon() {
    dgnm.create_dungeon_free(IBDungeon.MINE);
    dgnm.create_dungeon_free(IBDungeon.FOREST);
    dgnm.create_dungeon_free(IBDungeon.CLOCKTOWER);
    dgnm.create_dungeon_free(IBDungeon.ALPINE);
  }

  /// <summary>
  /// Starts an expedition; nothing happens in the evening. Otherwise the player is placed on the
  /// outermost layer's outer gateway and every layer of the dungeon is freshly populated. Only the
  /// entry layer's characters are made visible, and their spawn messages are then drained.
  /// </summary>
  public void enter_dungeon(int dungeon_index){
    if (evening) {
      return;
    }
    CDungeon d = dgnm.dungeon(dungeon_index);
    currentlayer = d.layer_outermost();
    player.heal(-1);
    player.set_pos(currentlayer.x_outer_gateway(), currentlayer.y_outer_gateway());
    msgs.Add(new SMsgData(EIBMessage.INIT_PLAYERPOS, currentlayer.x_outer_gateway(), currentlayer.y_outer_gateway(), null));
    create_characters(d);
    refresh_charactervisivle(currentlayer, null);
    pushback_charactermanagermessage();
    broking = -1;
  }

  /// <summary>
  /// EDirFlag is a bit set. The move is allowed when the requested bits overlap the cell's
  /// movable-direction bits, so if several bits are requested one match is enough. A zero flag is
  /// rejected before currentlayer is read.
  /// </summary>
  public bool ableto_move(EDirFlag dirflag) {
    if (dirflag == 0) {
      return false;
    }
    int f = (int)currentlayer.get_movabledir(player.x(), player.y());
    if ((f & (int)dirflag) == 0) {
      return false;
    } else {
      return true;
    }
  }

  /// <summary>
  /// Passing -1 for a coordinate means the player's own coordinate, so a caller can override just
  /// one axis.
  /// </summary>
  public EDirFlag get_movabledir(int x = -1, int y = -1) {
    if (x == -1) {
      x = player.x();
    }
    if (y == -1) {
      y = player.y();
    }
    return currentlayer.get_movabledir(x, y);
  }

  public void turn(EDirFlag dirflag) {
    player.set_dir(dirflag);
  }

  /// <summary>
  /// Ends an expedition in failure. All characters are removed, PLAYER_BROKEN is queued,
  /// IBCONST.ALCOHOLCOST is taken from cash, and currentlayer is nulled so is_player_at_stoppoint
  /// reports true.
  /// </summary>
  void set_player_broken() {
    charm.delete_all();
    msgs.Add(new SMsgData(EIBMessage.PLAYER_BROKEN, null, null, null));
    asset.inclease_cash(-IBCONST.ALCOHOLCOST);
    currentlayer = null;
  }

  /// <summary>
  /// Performs one step and the turn that follows it. It returns -1 for a zero flag, and -2 when the
  /// step is blocked: the player only turns and msgs is left untouched. It also returns -1 when the
  /// expedition ends by exiting or by breaking, and 0 otherwise. Gateways are tested in the order
  /// inner, outer, inner ex, outer ex. Stepping on one changes layer and places the player on the
  /// matching gateway of the new layer.
  /// </summary>
  public int move(EDirFlag dirflag){
    if (dirflag == 0) {
      return -1;
    }
    if (!ableto_move(dirflag))  {
      turn(dirflag);
      return -2;
    }
    msgs.Clear();
    broking = -1;
    bool move = true;
    player.move(dirflag);
    msgs.Add(new SMsgData(EIBMessage.PLAYER_MOVE, player.x(), player.y(), null));
    // Going down lands on the new layer's outer gateway, the counterpart of the one just used.
    if (currentlayer.is_inner_gateway(player.x(), player.y())) {
      //下層へ
      CDungeonLayer n = dgnm.get_inner_layer(currentlayer, false);
      refresh_charactervisivle(n, currentlayer);
      currentlayer = n;
      player.set_pos(currentlayer.x_outer_gateway(), currentlayer.y_outer_gateway());
      msgs.Add(new SMsgData(EIBMessage.PLAYER_UPDOWNLAYER, player.x(), player.y(), currentlayer));
      move = false;
    } else if (currentlayer.is_outer_gateway(player.x(), player.y())) {
      //上層へ
      move = false;
      CDungeonLayer n = dgnm.get_outer_layer(currentlayer, false);
      // No outer layer means the exit. The expedition ends, evening starts, and the early return
      // skips the pickup, AI and devil checks, which all need currentlayer.
      if (n == null) {
        //exitへ
        charm.delete_all();
        msgs.Add(new SMsgData(EIBMessage.PLAYER_UPDOWNLAYER, -1, -1, currentlayer));
        evening = true;
        currentlayer = null;
        return -1;
      } else {
        refresh_charactervisivle(n, currentlayer);
        currentlayer = n;
        player.set_pos(currentlayer.x_inner_gateway(), currentlayer.y_inner_gateway());
        msgs.Add(new SMsgData(EIBMessage.PLAYER_UPDOWNLAYER, player.x(), player.y(), currentlayer));
      }
    } else if (currentlayer.is_inner_exgateway(player.x(), player.y())) {
      //下層已踏破階段へ
      CDungeonLayer n = dgnm.get_inner_layer(currentlayer, true);
      refresh_charactervisivle(n, currentlayer);
      currentlayer = n;
      player.set_pos(currentlayer.x_outer_exgateway(), currentlayer.y_outer_exgateway());
      msgs.Add(new SMsgData(EIBMessage.PLAYER_UPDOWNLAYER, player.x(), player.y(), currentlayer));
      move = false;
    } else if (currentlayer.is_outer_exgateway(player.x(), player.y())) {
      //上層已踏破階段へ
      CDungeonLayer n = dgnm.get_outer_layer(currentlayer, true);
      refresh_charactervisivle(n, currentlayer);
      currentlayer = n;
      player.set_pos(currentlayer.x_inner_exgateway(), currentlayer.y_inner_exgateway());
      msgs.Add(new SMsgData(EIBMessage.PLAYER_UPDOWNLAYER, player.x(), player.y(), currentlayer));
      move = false;
    }
    // currentlayer may already be the new layer here, so visiting and pickup apply to the cell the
    // player landed on.
    currentlayer.set_visited_ex(player.x(), player.y());
    if (currentlayer.is_exist_item(player.x(), player.y())) {
      int dropitem = currentlayer.drop_itemid(player.x(), player.y());
      int param = currentlayer.object_param(player.x(), player.y());
      // A refused pickup still queues PLAYER_GETITEM, with -1 as the item id, and the item stays
      // on the floor.
      if (player.getable_item(dropitem, param)) {
        player.get_item(dropitem, param);
        currentlayer.set_objectblock(player.x(), player.y(), EIBObjectID.None, 0);
        msgs.Add(new SMsgData(EIBMessage.PLAYER_GETITEM, dropitem, null, null));
      } else {
        msgs.Add(new SMsgData(EIBMessage.PLAYER_GETITEM, -1, null, null));
      }
    }
    // Characters act only after an ordinary step; a layer change skips their turn.
    if (move) {
      charm.act(currentlayer, player);
    }
    // The devil encounter fires once per game. It needs the top mountain floor, the horizontally
    // centred cell DEVILROOM_PATH_LENGTH + 1 rows above the bottom row, and at least one character
    // on that floor. With a width of 20, a height of 15 and a path length of 3, that cell is (10,
    // 10).
    if (currentlayer.dungeon_id() == IBDungeon.ALPINE && currentlayer.floor() == IBCONST.LAYER_MAX_MOUNTAIN) {
      List<int> l = new List<int>();
      charm.get_characterid_list_in_layer(ref l, currentlayer.floor());
      if (!devil_encounted && player.x() == IBCONST.MAP_WIDTH / 2 && player.y() == IBCONST.MAP_HEIGHT - 1 - IBCONST.DEVILROOM_PATH_LENGTH - 1 && 0 < l.Count) {
        msgs.Add(new SMsgData(EIBMessage.ENCOUNT_DEVIL, null, null, null));
        devil_encounted = true;
      }
    }
    pushback_charactermanagermessage();
    // Breaking is tested after the characters' attacks were applied in
    // pushback_charactermanagermessage.
    if (player.HP() == 0) {
      set_player_broken();
      return -1;
    }
    return 0;
  }

  /// <summary>
  /// Outside a dungeon the player counts as stopped, which also keeps this from reading a null
  /// layer.
  /// </summary>
  public bool is_player_at_stoppoint() {
    if (currentlayer == null) {
      return true;
    }
    return currentlayer.is_stoppoint(player.x(), player.y());
  }

  public int doorkey_flags() {
    return clientm.doorkey_flag();
  }

  //向いている方向側を攻撃する。ここで装備の1Hitを消費する
  public void attack() {
    CIBItemData item = null;
    int attacked;
    // Stays -1 unless a sword use happened. A use that returns 0 is reported as a broken sword
    // after the branches.
    int usedsword = -1;
    bool msg_attack = true;
    msgs.Clear();
    CIBAICharacter c = charm.character(currentlayer, player.x_dir(), player.y_dir());
    CMapBlockData m = currentlayer.mapblock(player.x_dir(), player.y_dir());
    CIBObjectData ob = currentlayer.objectblock(player.x_dir(), player.y_dir());
    if (c != null) {
      int dropped = 0;
      attacked = c.be_atacked(player.AP());
      // A character that is a zombie after the hit counts as defeated. Gang members are reported
      // to the client manager, the devil queues DEFEAT_DEVIL, and the character's drop item is
      // placed at its cell.
      if (c.is_zombie()) {
        if (c.characterdata().type() == ECharacterType.GANG) {
          clientm.knockdown(c.characterdata().id());
        }
        if (c.characterdata().type() == ECharacterType.DEVIL) {
          msgs.Add(new SMsgData(EIBMessage.DEFEAT_DEVIL, null, null, null));
        }
        dropped = currentlayer.set_dropitem_fromcharacter(c.x(), c.y(), c.characterdata().dropitem());
      }
      usedsword = player.use_equiped_sword();
      msgs.Add(new SMsgData(EIBMessage.CHARACTER_DAMAGE, c, attacked, dropped));
    } else if (ob != null) {
      if (ob.obj_type() == EIBObjectType.Tree && player.is_cuttable()) {
        // cutdown receives the target cell and the offset from the player to it. A result of -1
        // means nothing was cut, and then no sword use is spent.
        attacked = currentlayer.cutdown(player.x_dir(), player.y_dir(), player.x_dir() - player.x(), player.y_dir() - player.y());
        if (attacked != -1) {
          usedsword = player.use_equiped_sword();
          msgs.Add(new SMsgData(EIBMessage.PLAYER_CUTDOWN, ob, attacked, null));
        }
      } else if (ob.obj_type() == EIBObjectType.Door) {
        msg_attack = false;
        attacked = currentlayer.opendoor(player.x_dir(), player.y_dir(), doorkey_flags());
        // The block is read again after opendoor, so the message carries the door's new object.
        ob = currentlayer.objectblock(player.x_dir(), player.y_dir());
        msgs.Add(new SMsgData(EIBMessage.PLAYER_OPENDOOR, ob, attacked, null));
      } else if (ob.obj_type() == EIBObjectType.Barricade || ob.obj_type() == EIBObjectType.Providence || ob.obj_type() == EIBObjectType.Scarecrow) {
        msg_attack = false;
        // Breakables take IBCONST.OBJECT_BRAKE_COUNT + 1 consecutive attacks. The first attack
        // sets the counter, each attack reports the counter and then decrements it, and the attack
        // that sees 0 removes the object. With a count of 3 the messages show 3, 2, 1 and 0, and
        // the fourth attack clears the block.
        if (broking == -1) {
          broking = IBCONST.OBJECT_BRAKE_COUNT;
        }
        if (broking == 0) {
          currentlayer.set_objectblock(player.x_dir(), player.y_dir(), EIBObjectID.None, 0);
        }
        msgs.Add(new SMsgData(EIBMessage.PLAYER_BRAKEOBJECT, ob, broking, null));
        broking--;
      } else if (ob.obj_type() == EIBObjectType.Vender) {
        msg_attack = false;
        // The vendor's goods are the item id stored in the object's parameter, priced by floor.
        // Buying needs both the cash and room for one unit, and the outcome travels as the
        // message's third parameter.
        CIBItemData idata = IBData.item.item(currentlayer.object_param(player.x_dir(), player.y_dir()));
        int price = IBCONST.vender_goods_price(currentlayer.floor());
        bool bought = asset.ableto_pay(price) && player.getable_item(idata.item_id(), 1); 
        if (bought) {
          asset.inclease_cash(-price);
          player.get_item(idata.item_id(), 1);
        }
        msgs.Add(new SMsgData(EIBMessage.PLAYER_BUYFROM_VENDOR, idata, price, bought));
      }
    } else if (m != null) {
      // Mining needs a mineral block and a tool that can mine, and an unlisted mineral type yields
      // coal. attacked is 0 for an exhausted vein and -2 when the ore cannot be held. Otherwise it
      // is mine's result, and only a result of 1 grants the ore and spends a sword use.
      if (m.is_mineral() && player.is_mineable()) {
        if (m.block_type() == EBlockType.Coal) {
          item = idm.item((int)EItemID.Coal);
        } else if (m.block_type() == EBlockType.Iron) {
          item = idm.item((int)EItemID.Iron);
        } else if (m.block_type() == EBlockType.Gold) {
          item = idm.item((int)EItemID.Gold);
        } else if (m.block_type() == EBlockType.Mithril) {
          item = idm.item((int)EItemID.Mithril);
        } else if (m.block_type() == EBlockType.Uranus) {
          item = idm.item((int)EItemID.Uranus);
        } else {
          item = idm.item((int)EItemID.Coal);
        }
        if (!currentlayer.is_mineral_left(player.x_dir(), player.y_dir())) {
          attacked = 0;
        } else if (player.getable_item(item.item_id(), 1)) {
          attacked = currentlayer.mine(player.x_dir(), player.y_dir());
          if (attacked == 1) {
            player.get_item(item.item_id(), 1);
            usedsword = player.use_equiped_sword();
          }
        } else {
          attacked = -2;
        }
        msgs.Add(new SMsgData(EIBMessage.PLAYER_MINE, item, attacked, null));
      }
    }
    // Sword breakage is checked once, whichever branch used the sword.
    if (usedsword == 0) {
      item = idm.item(player.broken_sword());
      msgs.Add(new SMsgData(EIBMessage.ITEM_BROKEN, item, null, null));
    }
    // Characters act even when the attack hit nothing.
    charm.act(currentlayer, player);
    if (msg_attack) {
      msgs.Add(new SMsgData(EIBMessage.PLAYER_ATTACK, player.x_dir(), player.y_dir(), null));
    }
    pushback_charactermanagermessage();
    if (player.HP() == 0) {
      set_player_broken();
    }
  }

  /// <summary>
  /// Slots with zero uses are ignored. Only herbs have an effect: they heal by the herb's amount,
  /// spend one use and put heal's return value in the message. Any other item still costs a turn,
  /// with characters acting and PLAYER_USEITEM queued with a null third parameter.
  /// </summary>
  public void use_item(int index) {
    if (player.times(index) == 0) return;
    int itemid = player.item_id(index);
    CIBItemData item = idm.item(itemid);
    object param = null;
    if (item.is_type_herb()) {
      CIBHerbData h = (CIBHerbData)item;
      param = player.heal(h.item_HealP());
      player.use_item(index, 1);
    }
    charm.act(currentlayer, player);
    msgs.Add(new SMsgData(EIBMessage.PLAYER_USEITEM, index, itemid, param));
    pushback_charactermanagermessage();
    if (player.HP() == 0) {
      set_player_broken();
    }
  }

  /// <summary>
  /// Only weapons and shields can be equipped. Other items and empty slots return before any turn
  /// passes, while a valid equip costs a turn like a step.
  /// </summary>
  public void equip_item(int index) {
    if (player.times(index) == 0) return;
    int itemid = player.item_id(index);
    CIBItemData item = idm.item(itemid);
    object param = null;
    if (!item.is_type_weapon() && !item.is_type_shield()) return;
    player.equip(index);
    charm.act(currentlayer, player);
    msgs.Add(new SMsgData(EIBMessage.PLAYER_EQUIPITEM, index, itemid, param));
    pushback_charactermanagermessage();
    if (player.HP() == 0) {
      set_player_broken();
    }
  }

  /// <summary>
  /// Mirrors equip_item, with the same filter and the same turn cost.
  /// </summary>
  public void unequip_item(int index) {
    if (player.times(index) == 0) return;
    int itemid = player.item_id(index);
    CIBItemData item = idm.item(itemid);
    object param = null;
    if (!item.is_type_weapon() && !item.is_type_shield()) return;
    player.unequip(index);
    charm.act(currentlayer, player);
    msgs.Add(new SMsgData(EIBMessage.PLAYER_UNEQUIPITEM, index, itemid, param));
    pushback_charactermanagermessage();
    if (player.HP() == 0) {
      set_player_broken();
    }
  }

  /// <summary>
  /// Placing needs a slot with uses left holding an object-type item, a facing cell the layer
  /// accepts, and no character in that cell.
  /// </summary>
  public bool ableto_place_item(int index) {
    if (player.times(index) == 0) {
      return false;
    }
    int itemid = player.item_id(index);
    CIBItemData item = idm.item(itemid);
    if (!item.is_type_object()) {
      return false;
    }
    if (!currentlayer.is_placableobject(player.x_dir(), player.y_dir())) {
      return false;
    }
    if (charm.character(currentlayer, player.x_dir(), player.y_dir()) != null) {
      return false;
    }
    return true;
  }

  /// <summary>
  /// The item is looked up before validation so the failure message can name it. The as-cast makes
  /// it null when the slot does not hold an object item.
  /// </summary>
  public void place_item(int index) {
    CIBObjectItemData item = idm.item(player.item_id(index)) as CIBObjectItemData;
    if (ableto_place_item(index) == false) {
      msgs.Add(new SMsgData(EIBMessage.PLAYER_PLACEOBJECT, item, false, null));
      return;
    }
    player.use_item(index, 1);
    currentlayer.set_objectblock(player.x_dir(), player.y_dir(), item.object_id(), 0);
    // The success message is queued after the characters' turn, and only when the player did not
    // break during it.
    charm.act(currentlayer, player);
    if (player.HP() == 0) {
      set_player_broken();
    } else {
      msgs.Add(new SMsgData(EIBMessage.PLAYER_PLACEOBJECT, item, true, null));
    }
    pushback_charactermanagermessage();
  }

  /// <summary>
  /// Total across carried slots and storage, with unused_only passed to both sides.
  /// </summary>
  public int count_item(int itemid, bool unused_only = false) {
    return player.count_item(itemid, unused_only) + asset.count_item(itemid, unused_only);
  }

  //納期日以前の注文品をすべて金庫に納品（収穫時）する。注文日を参照
  public void deliver_order_items() {
    List<CIBPartnerOrder> o = new List<CIBPartnerOrder>();
    partners.get_orders_delivertoday(ref o, date.adate());
    int r;
    foreach (CIBPartnerOrder po in o) {
      r = asset.set_items(po.itemid(), po.count());
      if (r == 0) {
        po.set_state(IBPARTNERORDERSTATE.delivered);
      } else if (r == -1) {
        po.set_state(IBPARTNERORDERSTATE.cant_deliver);
      }
    }
  }

  /// <summary>
  /// Retries the one waiting delivery for this partner, with the same result handling; nothing
  /// happens when none is waiting.
  /// </summary>
  public void deliver_order_item(IBPARTNER partner) {
    CIBPartnerOrder po = partners.get_order_cantdeliver(partner);
    if (po == null) {
      return;
    }
    int r = asset.set_items(po.itemid(), po.count());
    if (r == 0) {
      po.set_state(IBPARTNERORDERSTATE.delivered);
    } else if (r == -1) {
      po.set_state(IBPARTNERORDERSTATE.cant_deliver);
    }
  }

  /// <summary>
  /// Advances the calendar by one day. The bought flags are cleared, missions are renewed for the
  /// new date, and the evening lock is lifted so enter_dungeon works again.
  /// </summary>
  public void take_day_off() {
    asset.clear_bought();
    date.turn_calendar(1);
    clientm.renew_missions(date.week(), date.day());
    evening = false;
  }

  public bool is_evening() {
    return evening;
  }

  /// <summary>
  /// Compares the floor only, whatever the dungeon.
  /// </summary>
  public bool is_player_at_devilroom() {
    return currentlayer.floor() == IBCONST.LAYER_MAX;
  }

  /// <summary>
  /// The talking point is the same cell the devil encounter uses in move.
  /// </summary>
  public bool is_player_at_deviltalkingpoint() {
    if (!is_player_at_devilroom()) return false;
    return player.x() == IBCONST.MAP_WIDTH / 2 && player.y() == IBCONST.MAP_HEIGHT - 1 - IBCONST.DEVILROOM_PATH_LENGTH - 1;
  }

  public int cash() {
    return asset.gold_cash();
  }
  public int date_week() {
    return date.week();
  }
  public int date_day() {
    return date.day();
  }
  public int adate() {
    return date.adate();
  }
  public int num_homestrage() {
    return asset.num_itemstorage();
  }
  public int itemid_homestrage(int index) {
    return asset.item_id(index);
  }
  public int itemtimes_homestrage(int index) {
    return asset.item_times(index);
  }
  public CIBItemData item_homestrage(int index) {
    return idm.item(itemid_homestrage(index));
  }

  public int get_equiped_sword() {
    return player.equipped_sword();
  }
  public int get_equiped_shield() {
    return player.equipped_shield();
  }

  public int num_item() {
    return player.num_items();
  }
  public int itemid_posses(int index) {
    return player.item_id(index);
  }
  public int itemtimes_posses(int index) {
    return player.times(index);
  }
  public CIBItemData item_posses(int index) {
    return idm.item(itemid_posses(index));
  }
  public void get_characterid_list_in_currentlayer(ref List<int> charid_list) {
    charm.get_characterid_list_in_layer(ref charid_list, currentlayer.floor());
  }
  public void get_characterid_list(ref List<int> charid_list) {
    charm.get_characterid_list(ref charid_list);
  }

  /// <summary>
  /// Adds up the times value of every slot holding this item, in storage and carried, whereas
  /// itemcount_all counts slots. For two stacks of 5 and 3, this returns 8 and itemcount_all
  /// returns 2.
  /// </summary>
  public int itemtimes_all(int item_id) {
    int total = 0;
    for (int i = 0; i < this.num_homestrage(); ++i) {
      if (item_id == this.itemid_homestrage(i)) {
        total += itemtimes_homestrage(i);
      }
    }
    for (int i = 0; i < this.num_item(); ++i) {
      if (item_id == itemid_posses(i)) {
        total += itemtimes_posses(i);
      }
    }
    return total;
  }

  public int itemcount_all(int item_id) {
    int total = 0;
    for (int i = 0; i < this.num_homestrage(); ++i) {
      if (item_id == this.itemid_homestrage(i)) {
        total ++;
      }
    }
    for (int i = 0; i < this.num_item(); ++i) {
      if (item_id == itemid_posses(i)) {
        total ++;
      }
    }
    return total;
  }

  /// <summary>
  /// Swaps a carried slot with a storage slot. When both indices are valid, storage takes the
  /// carried item, and the carried slot takes the old storage item or is deleted when that id is
  /// not positive. With only the carried index valid, the item moves into storage at index_storage.
  /// With only the storage index valid, it is handed to player.get_item and removed from storage.
  /// </summary>
  public void exchange_strage(int index_possesion, int index_storage) {
    int itemid = -1;
    int times = -1;
    if (index_possesion < this.num_item() && index_storage < this.num_homestrage()) {
      // The storage contents are read first because set_item overwrites them.
      itemid = itemid_homestrage(index_storage);
      times = itemtimes_homestrage(index_storage);
      asset.set_item(index_storage, itemid_posses(index_possesion), itemtimes_posses(index_possesion));
      if (itemid <= 0) {
        player.delete_item(index_possesion);
      } else {
        player.set_item(index_possesion, itemid, times);
      }
    } else if (index_possesion < this.num_item()) {
      itemid = itemid_posses(index_possesion);
      times = itemtimes_posses(index_possesion);
      asset.set_item(index_storage, itemid_posses(index_possesion), itemtimes_posses(index_possesion));
      player.delete_item(index_possesion);
    } else if (index_storage < this.num_homestrage()) {
      itemid = itemid_homestrage(index_storage);
      times = itemtimes_homestrage(index_storage);
      asset.delete_item(index_storage);
      player.get_item(itemid, times); 
    }
  }

  /// <summary>
  /// Returns -1 when storage has no empty slot or the carried slot is empty (id -1). Otherwise the
  /// whole slot, with its uses, moves into storage.
  /// </summary>
  public int store_item(int index_possesion) {
    if (asset.count_empty() == 0) return -1;
    if (player.item_id(index_possesion) == -1) return -1;
    asset.set_item(-1, player.item_id(index_possesion), player.times(index_possesion));
    player.delete_item(index_possesion);
    return 0;
  }

  public int takeout_item(int index_storage) {
    if (player.is_full()) return -1;
    if (asset.item_id(index_storage) == -1) return -1;
    player.get_item(asset.item_id(index_storage), asset.item_times(index_storage));
    asset.delete_item(index_storage);
    return 0;
  }

  /// <summary>
  /// Sells a storage slot for the giveaway price, computed from its id and remaining uses, then
  /// clears the slot; an empty slot returns -1.
  /// </summary>
  public int dispose_storageitem(int index_storage) {
    if (asset.item_id(index_storage) == -1) return -1;
    asset.inclease_cash(IBCONST.get_giveaway_price(asset.item_id(index_storage), asset.item_times(index_storage)));
    asset.delete_item(index_storage);
    return 0;
  }

  /// <summary>
  /// Same as dispose_storageitem, applied to a carried slot.
  /// </summary>
  public int dispose_possesitem(int index_posses) {
    if (player.item_id(index_posses) == -1) return -1;
    asset.inclease_cash(IBCONST.get_giveaway_price(player.item_id(index_posses), player.times(index_posses)));
    player.delete_item(index_posses);
    return 0;
  }

  /// <summary>
  /// Removes a total quantity of a stackable item, from carried slots first and storage second. It
  /// returns -1 without changes if the combined total is short. A slot larger than the remainder is
  /// reduced; otherwise it is deleted and the index stepped back, so the slot that moves into that
  /// index is examined next. Removing 7 from carried stacks of 5 and 4 deletes the 5 and leaves 2
  /// in the other.
  /// </summary>
  public int dispose_bandableitem(int itemid, int times_sum) {
    if (itemtimes_all(itemid) < times_sum) {
      return -1;
    }
    int itemtimes = 0;
    for (int i = 0; i < this.num_item(); ++i) {
      if (itemid == itemid_posses(i)) {
        itemtimes = itemtimes_posses(i);
        if (times_sum < itemtimes) {
          player.set_item(i, itemid, itemtimes - times_sum);
          times_sum = 0;
        } else {
          player.delete_item(i);
          times_sum -= itemtimes;
          i--;
        }
        if (times_sum == 0) {
          return 0;
        }
      }
    }
    for (int i = 0; i < this.num_homestrage(); ++i) {
      if (itemid == itemid_homestrage(i)) {
        itemtimes = itemtimes_homestrage(i);
        if (times_sum < itemtimes) {
          asset.set_item(i, itemid, itemtimes - times_sum);
          times_sum = 0;
        } else {
          asset.delete_item(i);
          times_sum -= itemtimes;
          i--;
        }
        if (times_sum == 0) {
          return 0;
        }
      }
    }
    return 0;
  }

  /// <summary>
  /// Removes count whole slots of an item, carried first and then storage, after checking the total
  /// slot count. With unused_only, slots below the item's full use count are skipped, and so are
  /// carried slots that are equipped. Deleted slots step the index back as in dispose_bandableitem.
  /// </summary>
  public int dispose_item_ascount(int itemid, int count, bool unused_only = false) {
    if (itemcount_all(itemid) < count) {
      return -1;
    }
    CIBItemData b = IBData.item.item(itemid);
    for (int i = 0; i < this.num_item(); ++i) {
      if (itemid == itemid_posses(i)) {
        if (unused_only) {
          if (itemtimes_posses(i) < b.item_times()) {
            continue;
          }
          if (player.is_equipped(i)) {
            continue;
          }
        }
        player.delete_item(i);
        count--;
        i--;
        if (count == 0) {
          return 0;
        }
      }
    }
    for (int i = 0; i < this.num_homestrage(); ++i) {
      if (itemid == itemid_homestrage(i)) {
        if (unused_only) {
          if (itemtimes_homestrage(i) < b.item_times()) {
            continue;
          }
        }
        asset.delete_item(i);
        count--;
        i--;
        if (count == 0) {
          return 0;
        }
      }
    }
    return 0;
  }

  public void offer_mission(int mission_id) {
    clientm.offer_mission(mission_id, date.week(), date.day());
  }

  /// <summary>
  /// Deliverable when the unused units carried and stored cover the mission's item_num.
  /// </summary>
  public bool ableto_deliver_mission(int mission_id) {
    CIBClientMission cm = clientm.get_mission(mission_id);
    return cm.item_num() <= count_item(cm.item_id(), true);
  }

  /// <summary>
  /// Pays the reward, then removes the required items: by quantity for stackables, by whole unused
  /// slots otherwise. It records delivery on the current date. If the mission raised a level and
  /// the client is the bishop, the player's extra HP is set for the bishop's new level. The tavern
  /// dialogue then restarts at the line for the highest client level.
  /// </summary>
  public void deliver_mission(int mission_id) {
    if (!ableto_deliver_mission(mission_id)) {
      return;
    }
    CIBClientMission cm = clientm.get_mission(mission_id);
    asset.inclease_cash(cm.reward());
    CIBItemData ciid = IBData.item.item(cm.item_id());
    if (ciid.item_bandable()) {
      dispose_bandableitem(cm.item_id(), cm.item_num());
    } else {
      dispose_item_ascount(cm.item_id(), cm.item_num(), true);
    }
    clientm.deliver_mission(mission_id, date.week(), date.day());
    if (cm.is_levelup() && cm.client_id() == IBCLIENT.BISHOP) {
      player.set_additionalhp(IBCONST.additional_hp(clientm.reliability_level(IBCLIENT.BISHOP)));
    }
    set_tavernstate_level();
  }

  /// <summary>
  /// An order in progress is reported before a waiting delivery, and ok when neither exists.
  /// state_order_para and state_order run the same check for another partner.
  /// </summary>
  public STATE_ORDER state_order_smith() {
    if (partners.get_order_ordered(IBPARTNER.smith) != null) {
      return STATE_ORDER.ordered;
    } else if (partners.get_order_cantdeliver(IBPARTNER.smith) != null) {
      return STATE_ORDER.cantdeliver;
    }
    return STATE_ORDER.ok;
  }
  public STATE_ORDER state_order_para() {
    if (partners.get_order_ordered(IBPARTNER.para) != null) {
      return STATE_ORDER.ordered;
    } else if (partners.get_order_cantdeliver(IBPARTNER.para) != null) {
      return STATE_ORDER.cantdeliver;
    }
    return STATE_ORDER.ok;
  }
  public STATE_ORDER state_order(IBPARTNER partner) {
    if (partners.get_order_ordered(partner) != null) {
      return STATE_ORDER.ordered;
    } else if (partners.get_order_cantdeliver(partner) != null) {
      return STATE_ORDER.cantdeliver;
    }
    return STATE_ORDER.ok;
  }

  /// <summary>
  /// After the partner checks, the cash is compared with the ability's price for itemcount.
  /// </summary>
  public STATE_ORDER state_order_attavern(CIBPartnerAbility ability, int itemcount) {
    if (partners.get_order_ordered(ability.partner) != null) {
      return STATE_ORDER.ordered;
    } else if (partners.get_order_cantdeliver(ability.partner) != null) {
      return STATE_ORDER.cantdeliver;
    }
    if (asset.gold_cash() < ability.price(itemcount)) {
      return STATE_ORDER.lackedcash;
    }
    return STATE_ORDER.ok;
  }

  /// <summary>
  /// Checks run in this order: each non-zero material must have at least itemcount total uses (one
  /// per item), then cash must cover the order price, then the smith's existing order state. So
  /// lackedmaterials is reported even while the smith is busy.
  /// </summary>
  public STATE_ORDER state_order_smith(int itemid, int itemcount) {
    CIBItemData item = idm.item(itemid);
    if (item.item_material1_itemid() != 0 && this.itemtimes_all(item.item_material1_itemid()) < itemcount) {
      return STATE_ORDER.lackedmaterials;
    } else if (item.item_material2_itemid() != 0 && this.itemtimes_all(item.item_material2_itemid()) < itemcount) {
      return STATE_ORDER.lackedmaterials;
    } else if (this.asset.gold_cash() < item.item_order_price(itemcount)) {
      return STATE_ORDER.lackedcash;
    }
    return state_order_smith();
  }

  public STATE_ORDER state_order_para(int itemid, int itemcount) {
    CIBItemData item = idm.item(itemid);
    if (this.asset.gold_cash() < item.item_order_price(itemcount)) {
      return STATE_ORDER.lackedcash;
    }
    return state_order_para();
  }

  public bool ableto_order_smith(int itemid, int itemcount) {
    return state_order_smith(itemid, itemcount) == STATE_ORDER.ok;
  }

  public bool ableto_order_para(int itemid, int itemcount) {
    return state_order_para(itemid, itemcount) == STATE_ORDER.ok;
  }

  /// <summary>
  /// Returns -2 when cash does not cover itemcount times the unit price, -1 when there is no room,
  /// and 0 when buyable; cash is checked first.
  /// </summary>
  public int ableto_buy_para(int itemid, int itemcount) {
    CIBItemData item = idm.item(itemid);
    if (asset.gold_cash() < item.item_price() * itemcount) {
      return -2;
    }
    if (!ableto_store(itemid, itemcount)) {
      return -1;
    }
    return 0;
  }

  public bool ableto_order_attavern(CIBPartnerAbility ability,  int itemcount) {
    return state_order_attavern(ability, itemcount) == STATE_ORDER.ok;
  }

  /// <summary>
  /// A waiting delivery can be retried once storage has at least as many empty slots as the order
  /// count.
  /// </summary>
  public bool ableto_deliver_ordered(IBPARTNER partner) {
    CIBPartnerOrder po = partners.get_order_cantdeliver(partner);
    if (po == null) {
      return false;
    }
    return po.count() <= this.asset.count_empty();
  }

  /// <summary>
  /// Places a smith order. The due date is today plus the item's delivery days for this count. The
  /// order is recorded with the partner and passed to asset.order_item, and one unit of each
  /// material per ordered item is consumed.
  /// </summary>
  public void order_smith(int itemid, int itemcount) {
    if (!ableto_order_smith(itemid, itemcount)) {
      return;
    }
    // A separate date is advanced, so the game date is not changed.
    CIBDate d = new CIBDate();
    CIBItemData item = idm.item(itemid);
    if (item == null) {
      return;
    }
    d.init(date.adate());
    d.turn_calendar(item.item_deliver_days(itemcount));
    partners.pushback(IBPARTNER.smith, itemid, itemcount, d.adate());
    asset.order_item(itemid, itemcount);
    if (item.item_material1_itemid() != 0) {
      dispose_bandableitem(item.item_material1_itemid(), itemcount);
    }
    if (item.item_material2_itemid() != 0) {
      dispose_bandableitem(item.item_material2_itemid(), itemcount);
    }
  }
  public void order_para(int itemid, int itemcount) {
    if (!ableto_order_para(itemid, itemcount)) {
      return;
    }
    CIBDate d = new CIBDate();
    CIBItemData item = idm.item(itemid);
    if (item == null) {
      return;
    }
    d.init(date.adate());
    d.turn_calendar(item.item_deliver_days(itemcount));
    partners.pushback(IBPARTNER.para, itemid, itemcount, d.adate());
    asset.order_item(itemid, itemcount);
  }

  /// <summary>
  /// Unlike the smith and para orders, the delivery days come from the ability's productivity, and
  /// the price is taken straight from cash instead of through asset.order_item.
  /// </summary>
  public void order_attavern(CIBPartnerAbility ability, int itemcount) {
    if (!ableto_order_attavern(ability, itemcount)) {
      return;
    }
    CIBDate d = new CIBDate();
    CIBItemData item = idm.item(ability.item_id);
    if (item == null) {
      return;
    }
    d.init(date.adate());
    d.turn_calendar(CIBItemData.item_deliver_days(ability.productibity, itemcount));
    partners.pushback(ability.partner, ability.item_id, itemcount, d.adate());
    asset.inclease_cash(-ability.price(itemcount));
  }

  /// <summary>
  /// Buys one unit at item_price. If the player's slots are full, the purchase falls back to
  /// storage and returns asset.buy_item's result with its flag false. Otherwise it buys with the
  /// flag true and gives the player the item with its full uses. It returns -1 for an unknown item,
  /// short cash, or nowhere to put it.
  /// </summary>
  public int buy_item(int itemid) {
    CIBItemData item = IBData.item.item(itemid);
    if (item == null) {
      return -1;
    }
    if (asset.gold_cash() < item.item_price()) {
      return -1;
    }
    if (player.is_full()) {
      if (asset.count_empty() == 0) {
        return -1;
      }
      return asset.buy_item(itemid, false);
    }
    asset.buy_item(itemid, true);
    player.get_item(item.item_id(), item.item_times());
    return 0;
  }

  /// <summary>
  /// Checks room and cash, then pays the full total up front. Stackables fill the player's free
  /// capacity and the rest goes to storage. Other items take one carried slot per unit at full uses
  /// until carried space runs out, and the remainder goes to storage. Buying 5 with 2 free carried
  /// slots leaves 2 carried and 3 stored.
  /// </summary>
  public int buy_item(int itemid, int count) {
    CIBItemData item = IBData.item.item(itemid);
    if (item == null) {
      return -1;
    }
    if (!ableto_store(itemid, count)) {
      return -1;
    }
    if (asset.gold_cash() < item.item_price() * count) {
      return -1;
    }
    asset.inclease_cash(-item.item_price() * count);
    if (item.item_bandable()) {
      int s = player.count_empty(item.item_id());
      if (count <= s) {
        player.get_item(item.item_id(), count);
      } else {
        if (s > 0) player.get_item(item.item_id(), s);
        asset.set_items(item.item_id(), count - s);
      }
    } else {
      int s = player.count_empty(item.item_id());
      for (int i = 0; i < s; ++i) {
        player.get_item(item.item_id(), item.item_times());
        count--;
        if (count == 0) {
          return 0;
        }
      }
      asset.set_items(item.item_id(), count);
    }
    return 0;
  }

  public bool is_payable(int itemid, int itemcount) {
    CIBItemData item = idm.item(itemid);
    return item.item_price() * itemcount <= asset.gold_cash();
  }
  public bool is_bought(int itemid) {
    return asset.is_bought(itemid);
  }

  /// <summary>
  /// With both flags, full means both places are full; with one flag, only that place is checked;
  /// with neither flag, it reports full.
  /// </summary>
  public bool is_filled(bool posses = true,  bool storage = true) {
    bool pf = player.is_full();
    bool sf = asset.count_empty() == 0;
    if (posses && storage) {
      return pf && sf;
    } else if (posses) {
      return pf;
    } else if (storage) {
      return sf;
    }
    return true;
  }

  /// <summary>
  /// Room is storage's free capacity plus the player's free capacity for this item, each as given
  /// by count_empty(itemid). An unknown item is never storable.
  /// </summary>
  public bool ableto_store(int itemid, int count) {
    CIBItemData item = idm.item(itemid);
    if (item == null) {
      return false;
    }
    return count <= asset.count_empty(itemid) + player.count_empty(itemid);
  }

  public int tavern_state() {
    return tavernstate;
  }

  public void set_tavernstate(int state) {
    tavernstate = state;
  }

  /// <summary>
  /// From no contact the tavern starts at the first advice line; otherwise IBTAVERN.get_next picks
  /// the successor.
  /// </summary>
  public void set_tavernstate_next() {
    if (tavernstate == IBTAVERN.NO_CONTACT) {
      tavernstate = IBTAVERN.ADVICE1_01;
    } else {
      tavernstate = IBTAVERN.get_next(tavernstate);
    }
  }

  public int client_rellv_max() {
    return clientm.reliability_level_max();
  }

  public bool is_cleared() {
    return clientm.is_cleared();
  }

  /// <summary>
  /// Restarts the tavern dialogue at the first advice line for the highest client level, 0 to 3.
  /// Any other level leaves the state unchanged.
  /// </summary>
  public void set_tavernstate_level() {
    switch (clientm.reliability_level_max()) {
      case 0:
        tavernstate = IBTAVERN.ADVICE1_01;
      break;
      case 1:
        tavernstate = IBTAVERN.ADVICE2_01;
      break;
      case 2:
        tavernstate = IBTAVERN.ADVICE3_01;
      break;
      case 3:
        tavernstate = IBTAVERN.ADVICE4_01;
      break;
    }
  }

  public bool is_talked_master() {
    return talked.talked_master(client_rellv_max());
  }

  public void set_talked_master() {
    talked.set_talked_master(client_rellv_max());
  }

  /// <summary>
  /// A client counts as talked to at its current level unless an objection mission is requested. A
  /// halted client always counts as talked to.
  /// </summary>
  public bool is_talked(IBCLIENT client) {
    return (talked.talked(client, clientm.reliability_level(client)) && !clientm.is_objection_mission_requested(client)) || clientm.is_halt(client);
  }

  /// <summary>
  /// No talk is recorded while an objection mission is requested, so the client stays untalked,
  /// unless halted, until that request is gone.
  /// </summary>
  public void set_talked(IBCLIENT client) {
    if (clientm.is_objection_mission_requested(client)) {
      return;
    }
    talked.set_talked(client, clientm.reliability_level(client));
  }

  public void arrange_posses_item() {
    player.arrange_item();
  }
  public void arrange_storage_item() {
    asset.arrange_item();
  }

  public bool is_orderprocessing_smith() {
    return state_order_smith() == STATE_ORDER.ordered;
  }
  public bool is_waitfordeliver_smith() {
    return state_order_smith() == STATE_ORDER.cantdeliver;
  }
  public bool is_orderprocessing_para() {
    return false;
  }
  public bool is_waitfordeliver_para() {
    return false;
  }

  public bool is_orderprocessing(IBPARTNER partner) {
    return state_order(partner) == STATE_ORDER.ordered;
  }
  public bool is_waitfordeliver(IBPARTNER partner) {
    return state_order(partner) == STATE_ORDER.cantdeliver;
  }

  public bool is_exist_delivertoday() {
    return partners.is_exist_delivertoday(date.adate());
  }

  public CMapDataManager mapdatamanager() {
    return mdm;
  }
  public CIBItemDataManager itemdatamanager() {
    return this.idm;
  }
  public CDungeonLayer current_layer() {
    return this.currentlayer;
  }
  public CIBPlayerCharacter char_player() {
    return this.player;
  }
  public CIBObjectDataManager objectdatamanager() {
    return odm;
  }
  /// <summary>
  /// Reads currentlayer, so it is only meaningful inside a dungeon.
  /// </summary>
  public int current_dungeon_index() {
    return currentlayer.dungeon_id();
  }
  public CIBClientManager clientmanager() {
    return this.clientm;
  }
  public CIBPartner ibpartners() {
    return this.partners;
  }
  public CIBAssets ibasset() {
    return this.asset;
  }

  //ここから、messagedataの読取ゲートウェイ
  public bool is_exist_message(EIBMessage msg) {
    foreach (SMsgData m in msgs) {
      if (m.message == msg) {
        return true;
      }
    }
    return false;
  }
  
  public int num_message() {
    return msgs.Count;
  }
  public EIBMessage message(int index) {
    return msgs[index].message;
  }
  public object message_param1(int index) {
    return msgs[index].param1;
  }
  public object message_param2(int index) {
    return msgs[index].param2;
  }
  public object message_param3(int index) {
    return msgs[index].param3;
  }
  /// <summary>
  /// Callers clear after reading, since most actions append rather than replace.
  /// </summary>
  public void clear_message() {
    msgs.Clear();
  }

  public EDEVILROOMSTATE devilroomstate() {
    return EDEVILROOMSTATE.NONE;
  }

  /// <summary>
  /// Whether a door opens depends on the minister's reliability level.
  /// </summary>
  public bool ableto_open(EIBObjectID door) {
    return IBCONST.ableto_open(door, clientm.reliability_level(IBCLIENT.MINISTER));
  }

  //商品
  public bool forsale(int itemid) {
    return clientm.forsale(itemid);
  }

  //金利
  public int borrow_ammount() {
    // Loan size by merchant reliability. Levels 1 to 3 map to IBCONST amounts, and any other level
    // gives 0, which ableto_borrow treats as not allowed.
    switch (clientm.reliability_level(IBCLIENT.MERCHANT)) {
      case 1:
        return IBCONST.BORROW_AMMOUNT1;
      case 2:
        return IBCONST.BORROW_AMMOUNT2;
      case 3:
        return IBCONST.BORROW_AMMOUNT2;
    }
    return 0;
  }
  public int interest_ammount() {
    switch (clientm.reliability_level(IBCLIENT.MERCHANT)) {
      case 1:
        return IBCONST.BORROW_INTEREST1;
      case 2:
        return IBCONST.BORROW_INTEREST2;
      case 3:
        return IBCONST.BORROW_INTEREST2;
    }
    return 0;
  }
  public int borrowed_ammount() {
    return asset.ammount_borrow();
  }
  public bool is_borrowed() {
    return asset.is_bollowed();
  }

  public bool ableto_borrow() {
    return borrow_ammount() != 0;
  }
  /// <summary>
  /// Amount and interest are both taken from the merchant's level at the time of borrowing.
  /// </summary>
  public void borrow() {
    asset.borrow(borrow_ammount(), interest_ammount());
  }

  public bool ableto_repay() {
    return asset.ableto_repay();
  }
  public void repay() {
    asset.repay();
  }

  public int resume_index() {
    return resumeind; //最初から =0
  }
  
  /// <summary>
  /// Writes a leading version number, four scalars and eight child mementos in a fixed order;
  /// set_memento reads them back in exactly this order.
  /// </summary>
  public CMemento get_memento(){
    CMemento m = new CMemento();
    int n = 0;
    m.init(this.memento_size());
    // Version marker. valid_memento rejects anything higher, and set_memento uses it to skip
    // fields that older saves lack.
    m.push_data(10002, ref n);

    m.push_data(evening, ref n);
    m.push_data(tavernstate, ref n);
    m.push_data(devil_encounted, ref n);
    m.push_data(resumeind, ref n);

    m.push_child(this.date.get_memento());
    m.push_child(this.asset.get_memento());
    m.push_child(this.dgnm.get_memento());
    m.push_child(this.charm.get_memento());
    m.push_child(this.clientm.get_memento());
    m.push_child(this.partners.get_memento());
    m.push_child(this.player.get_memento());
    m.push_child(talked.get_memento());
    return m;
  }

  /// <summary>
  /// Rebuilds the game from a memento in place of init. The static tables are loaded as in init,
  /// the scalars are read in write order, and each sub-manager is recreated and restored from its
  /// child. Saves before version 10001 get resumeind 0, and saves before 10002 reinitialise the
  /// talked record. Returns -1 for a version above 10002 and 0 otherwise.
  /// </summary>
  public int set_memento(CMemento m, CCSVReader mapcsv, 
                          string language_csvcontent, string characterdata_csvcontent, 
                          string itemdata_csvcontent,string objectdata_csvcontent, string missiondata_csvcontent,
                          string dungeonstructure_csvcontent, string dungeon_csvcontent, string partnerability_csvcontent){
    if (!valid_memento(m)) {
      return -1;
    }
    int c = 0;
    int version;
    int c2 = 0;
    CCSVDictionary.init(language_csvcontent, "");
    IBTEXT.init();
    IBData.item.init(itemdata_csvcontent);
    IBData.character.init(characterdata_csvcontent);
    IBData.obj.init(objectdata_csvcontent);
    IBData.map.init(mapcsv);
    IBData.mission.init(missiondata_csvcontent);
    IBData.partnerability.init(partnerability_csvcontent);
    idm = IBData.item;
    mdm = IBData.map;
    cdm = IBData.character;
    odm = IBData.obj;
    m.pop_data(out version, ref c);
    m.pop_data(out evening, ref c);
    m.pop_data(out this.tavernstate, ref c);
    m.pop_data(out this.devil_encounted, ref c);
    if (10001 <= version) {
      m.pop_data(out this.resumeind, ref c);
    } else {
      this.resumeind = 0;
    }
    // Fresh instances replace the previous ones, so no state from the old game carries over.
    date = new CIBDate();
    date.set_memento(m.pop_child(ref c2));
    asset = new CIBAssets();
    asset.set_memento(m.pop_child(ref c2));
    dgnm = new CDungeonManager();
    // dgnm is restored from the dungeon CSVs before charm, because charm.set_memento receives the
    // restored dgnm.
    dgnm.set_memento(dungeonstructure_csvcontent, dungeon_csvcontent, m.pop_child(ref c2));
    charm = new CIBAICharacterManager();
    charm.set_memento(dgnm, m.pop_child(ref c2));
    clientm = new CIBClientManager();
    clientm.set_memento(m.pop_child(ref c2));
    partners = new CIBPartner();
    partners.set_memento(m.pop_child(ref c2));
    player = new CIBPlayerCharacter();
    player.set_memento(m.pop_child(ref c2));
    if (10002 <= version) {
      talked.set_memento(m.pop_child(ref c2));
    } else {
      talked.init();
    }
    return 0;
  }

  /// <summary>
  /// get_int(0) reads the leading version that get_memento pushes first.
  /// </summary>
  public bool valid_memento(CMemento m) {
    return m.get_int(0) <= 10002;
  }
}
