/*
 * Serves as the base for the game's screen strategies, each of which shares the objects held by
 * the strategy manager. init copies the manager's camera, minimap, map chips, game logic,
 * animation and sound managers and event system into protected fields for subclasses. The button
 * helpers detect fresh presses by comparing the current mask with one stored by UpdateAfter.
 * process_message drains the game logic's queued messages into animation commands. save and load
 * write and read the game state as a header plus a serialized memento in the save folder.
 */
using UnityEngine;
using System.Runtime.InteropServices;

class CIBBraveGameManagerStrategy
{
    /// <summary>
    /// Kept so that set_strategy can ask the manager to switch to another strategy.
    /// </summary>
    CIBBraveGameManagerStrategyManager sm;
    protected GameObject go_camera;
    protected GameObject go_minimap;
    protected GameObject go_mapchip;

    protected CIBBrave ibbrave;
    protected CMiniMap minimap;
    protected CMapchipManager mcmng;
    protected CIBAnimationManager animmng;
    protected CIBSoundManager se;
    protected CIBSoundManager bgm;

    /// <summary>
    /// The index this strategy was registered under, returned by strategy_index.
    /// </summary>
    private int index;

    /// <summary>
    /// Button state from the last UpdateAfter call, used by the two-argument is_buttondown to spot
    /// new presses.
    /// </summary>
    private int prevbflag;
    private GameObject es;

    /// <summary>
    /// Reads only OK, CANCEL, NOMOVE and MISC, so prevbflag never holds direction or OBLIQUE bits.
    /// </summary>
    protected int get_buttonsflag()
    {
        int buttonsflag = 0;
        if (KeyInput.get_button("OK") == true)      buttonsflag |= (int)EInputKeyFlag.OK;
        if (KeyInput.get_button("CANCEL") == true)  buttonsflag |= (int)EInputKeyFlag.CANCEL;
        if (KeyInput.get_button("NOMOVE") == true)  buttonsflag |= (int)EInputKeyFlag.NOMOVE;
        if (KeyInput.get_button("MISC") == true)  buttonsflag |= (int)EInputKeyFlag.MISC;

        return buttonsflag;
    }

    /// <summary>
    /// True only when the masked bits are set now and differ from the previous mask. For example,
    /// with mask OK, current OK and previous 0 give true, while OK held in both gives false. With a
    /// two-bit mask, holding one bit and then pressing the second also gives true.
    /// </summary>
    public bool is_buttondown(int buttonsflag, int prevbuttonsflag, EInputKeyFlag mask)
    {
        return ((buttonsflag & (int)mask) == 0) ? false : ((buttonsflag & (int)mask) == (prevbuttonsflag & (int)mask)) ? false : true;
    }

    /// <summary>
    /// Same test as above, but against prevbflag, so it depends on UpdateAfter having run at the
    /// end of the previous frame.
    /// </summary>
    public bool is_buttondown(int buttonsflag, EInputKeyFlag mask)
    {
        return (buttonsflag & (int)mask) == 0 ? false : ((buttonsflag & (int)mask) == (prevbflag & (int)mask)) ? false : true;
    }

    #region message
    /// <summary>
    /// Converts a game-logic message into the matching animation command. Any message not listed
    /// becomes NONE.
    /// </summary>
    EAnimationCommand get_animationcommand(EIBMessage ibmsg)
    {
        switch(ibmsg)
        {
            case EIBMessage.INIT_PLAYERPOS:               return EAnimationCommand.SETPOS_PLAYER;
            case EIBMessage.PLAYER_MOVE:               return EAnimationCommand.MOVE_PLAYER;
            case EIBMessage.PLAYER_ATTACK:             return EAnimationCommand.ATTACK_PLAYER;
            case EIBMessage.PLAYER_DAMAGE:             return EAnimationCommand.DAMAGE_PLAYER;
            case EIBMessage.PLAYER_USEITEM:            return EAnimationCommand.USEITEM_PLAYER;
            case EIBMessage.PLAYER_GETITEM:            return EAnimationCommand.GETITEM_PLAYER;
            case EIBMessage.PLAYER_EQUIPITEM:          return EAnimationCommand.EQUIPITEM_PLAYER;
            case EIBMessage.PLAYER_UNEQUIPITEM:        return EAnimationCommand.UNEQUIPITEM_PLAYER;
            case EIBMessage.PLAYER_MINE:               return EAnimationCommand.MINE_PLAYER;
            case EIBMessage.PLAYER_CUTDOWN:            return EAnimationCommand.CUTDOWN_PLAYER;
            case EIBMessage.PLAYER_UPDOWNLAYER:        return EAnimationCommand.UPDOWNLAYER_PLAYER;
            case EIBMessage.INIT_CHARPOS:                 return EAnimationCommand.INIT_CHARACTER;
            case EIBMessage.HIDE_CHAR:                    return EAnimationCommand.HIDE_CHARACTER;
            case EIBMessage.CHARACTER_MOVE:            return EAnimationCommand.MOVE_CHARACTER;
            case EIBMessage.CHARACTER_ATTACK:          return EAnimationCommand.ATTACK_CHARACTER;
            case EIBMessage.CHARACTER_DAMAGE:          return EAnimationCommand.DAMAGE_CHARACTER;
            case EIBMessage.PLAYER_OPENDOOR:           return EAnimationCommand.OPENDOOR_PLAYER;
            case EIBMessage.PLAYER_PLACEOBJECT:        return EAnimationCommand.PLACEOBJECT_PLAYER;
            case EIBMessage.PLAYER_BRAKEOBJECT:        return EAnimationCommand.BRAKEOBJECT_PLAYER;
            case EIBMessage.PLAYER_BUYFROM_VENDOR:     return EAnimationCommand.BUYFROM_VENDOR_PLAYER;
            case EIBMessage.ITEM_BROKEN:               return EAnimationCommand.BROKEN_ITEM;
            case EIBMessage.ENCOUNT_DEVIL:             return EAnimationCommand.ENCOUNT_DEVIL;
            case EIBMessage.DEFEAT_DEVIL:              return EAnimationCommand.DEFEAT_DEVIL;
            default: return EAnimationCommand.NONE;
        }
    }

    /// <summary>
    /// Pushes every queued message, in order and with its three parameters, to the animation
    /// manager. Unmapped messages are pushed as NONE too.
    /// </summary>
    protected void process_message()
    {
        for(int i=0; i<ibbrave.num_message(); i++)
            animmng.pushback_command(get_animationcommand(ibbrave.message(i)), ibbrave.message_param1(i), ibbrave.message_param2(i), ibbrave.message_param3(i));
        // Clearing after the loop stops the same messages from being animated again on the next
        // call.
        ibbrave.clear_message();
    }

    /// <summary>
    /// Shows or hides the shared EventSystem object, which the game manager deactivates at start.
    /// </summary>
    protected void enable_eventsystem(bool enabled)
    {
        es.SetActive(enabled);
    }

    #endregion message
    /// <summary>
    /// Must run before any other member is used, because every shared field and the event system
    /// reference are taken from the manager here.
    /// </summary>
    public virtual void init(int strategy_index, CIBBraveGameManagerStrategyManager strategymanager)
    {
        this.index = strategy_index;

        go_camera = strategymanager.go_camera;
        go_minimap = strategymanager.go_minimap;
        go_mapchip = strategymanager.go_mapchip;

        ibbrave = strategymanager.ibbrave;
        minimap = strategymanager.minimap;
        mcmng = strategymanager.mcmng;
        animmng = strategymanager.animmng;
        se = strategymanager.se;
        bgm = strategymanager.bgm;
        sm = strategymanager;
        es = strategymanager.go_eventsystem;
        
    }
    public virtual void Update()
    {
    }

    public virtual void OnKeyDown(int buttonsflag_first, int buttonsflag_pressing) { }
    public virtual void OnKey(int buttonsflag) { }

    /// <summary>
    /// Call after the frame's input has been handled. If it runs first, prevbflag already equals
    /// the current state and is_buttondown reports no presses.
    /// </summary>
    public void UpdateAfter()
    {
        prevbflag = get_buttonsflag();
    }

    public int strategy_index() { return index; }

    #region file_io
    /// <summary>
    /// Fills every header field, with the extension bytes, fixed text and version that
    /// valid_savefileheader later checks. buffersize stays 0 until save knows the payload length.
    /// </summary>
    void init_savefileheader(out SIBBraveSaveFileHeader header)
    {
        header.ext = new byte[4];
        header.ext[0] = (byte)105;  // i
        header.ext[1] = (byte)98;   // b
        header.ext[2] = (byte)115;  // s
        header.ext[3] = (byte)0;    // NULL Terminator

        header.about = "ibbrave save file       ";
        header.ver = 10000;
        header.buffersize = 0;
        header.reserved = new byte[28];
    }
    /// <summary>
    /// Names the file from local time down to the minute, so two saves within the same minute
    /// produce the same name.
    /// </summary>
    string get_path()
    {
        return System.DateTime.Now.ToString("yyyyMMddHHmm") + ".ibs";
    }

    /// <summary>
    /// Serializes the game state through its memento, writes a header and the payload to
    /// save/&lt;timestamp&gt;.ibs, and returns the file name used.
    /// </summary>
    public string save()
    {
        // create header
        SIBBraveSaveFileHeader header;
        init_savefileheader(out header);
        // Creat mementi
        CMemento memento;
        byte[] buffer;
        string filename = get_path();
        memento = ibbrave.get_memento();
        memento.get_serialized(out buffer);
        header.buffersize = buffer.Length;

        // write file
        UFILE.create_dir("save");

        // Lays out the file with the header at offset 0 and the serialized bytes starting right
        // after the header's marshalled size.
        UFILE.create_buffer(Marshal.SizeOf(header) + memento.tree_size());
        UFILE.push_buffer<SIBBraveSaveFileHeader>(0, header);
        UFILE.push_buffer(Marshal.SizeOf(header), buffer);
        UFILE.write_buffer("save/" + filename);
        return filename;
    }

    /// <summary>
    /// Accepts the file only if the first three extension bytes match and the version is not above
    /// 10000. The fourth byte is not checked.
    /// </summary>
    bool valid_savefileheader(SIBBraveSaveFileHeader header)
    {
        // ibs...check
        if (header.ext[0] != (byte)105 ||
           (header.ext[1] != (byte)98) ||
           (header.ext[2] != (byte)115)) return false;

        //save file version check
        if (10000 < header.ver) return false; 

        return true;
    }

    /// <summary>
    /// Returns -1 if the header can't be read, fails validation or the payload can't be read.
    /// Otherwise it returns whatever set_memento returns.
    /// </summary>
    public int load(string filename)
    {
        CMemento memento = new CMemento();

        UFILE.create_dir("save");
        UFILE.read_buffer("save/" + filename);

        SIBBraveSaveFileHeader header;
        // The header is read from offset 0, mirroring save, and a nonzero pop result counts as
        // failure.
        if (UFILE.pop_buffer<SIBBraveSaveFileHeader>(0, out header) != 0) return -1;// failed...

        if (!valid_savefileheader(header)) return -1;// failed...

        byte[] buffer;
        // Reads exactly header.buffersize bytes that follow the header, so a wrong size in the
        // header gives a wrong or failed read.
        if (UFILE.pop_buffer(Marshal.SizeOf(header), header.buffersize, out buffer) != 0) return -1;// failed...
        memento.set_serialized(buffer, 0);

        // load csv
		var mapchip = Resources.Load("CSV/mapchip") as TextAsset;
		var character = Resources.Load("CSV/character") as TextAsset;
		var japanese = Resources.Load("CSV/japanese") as TextAsset;
		var items = Resources.Load("CSV/items") as TextAsset;
		var objectcsv = Resources.Load("CSV/object") as TextAsset;
		var missioncsv = Resources.Load("CSV/mission") as TextAsset;
		var dungeonstructurecsv = Resources.Load("CSV/dungeonstructure") as TextAsset;
		var dungeoncsv = Resources.Load("CSV/dungeon") as TextAsset;
		var partnerabilitycsv = Resources.Load("CSV/partnerability") as TextAsset;
        // Only the mapchip table is parsed here; the other tables reach set_memento as raw text.
        csv.CCSVReader csv = new csv.CCSVReader();

        csv.load_csv(mapchip.text);
        return ibbrave.set_memento(memento, csv, japanese.text, character.text, items.text, objectcsv.text, missioncsv.text, dungeonstructurecsv.text, dungeoncsv.text, partnerabilitycsv.text);
    }
    #endregion file_io

    #region virtual_functions
    public virtual void OnStrategyStart(object param1, object param2) { }
    public virtual void OnStrategyFinish() { }
    #endregion virtual_functions

    /// <summary>
    /// Forwards to the manager with both parameters defaulting to null.
    /// </summary>
    protected void set_strategy(int strategy_index, object param1=null, object param2=null)
    {
        sm.set_strategy(strategy_index, param1, param2);
    }
}
