/*
 * Boots the game on the first frame and then feeds it input every frame. Start loads sprites,
 * fonts and CSV tables from Resources into shared static holders, and seeds the random source. It
 * then initialises the strategy manager in a fixed order: game data, sounds, scene objects, and
 * finally init_finished. Each Update packs the pressed buttons into one bit mask for the strategy
 * manager and advances the global frame counter. A stopwatch records the cumulative milliseconds
 * after each loading stage in a list of strings.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Diagnostics;

public class CIBBraveGameManager : MonoBehaviour
{
    /// <summary>
    /// Set from the scene rather than looked up by name like the other scene objects, and handed to
    /// the strategy manager in Start.
    /// </summary>
    public GameObject go_camera;
    public GameObject go_minimap;
    /// <summary>
    /// The single strategy manager that receives every initialisation call from Start and the
    /// button mask from each Update.
    /// </summary>
    CIBBraveGameManagerStrategyManager sm = new CIBBraveGameManagerStrategyManager();

    /// <summary>
    /// Joins the entries with a newline after each one, including the last. It shows the text in
    /// the Log label under Canvas/Title and writes the same text to path.
    /// </summary>
    private void write_log(string path, List<string> log)
    {
        string log_text = string.Empty;
        foreach (var l in log)
        {
            log_text += l + "\n";
        }
        // Depends on the scene having a Canvas object with a Title child holding a Log child with
        // a Text component; any missing link throws.
        GameObject.Find ("Canvas").transform.FindChild ("Title").transform.FindChild ("Log").transform.gameObject.GetComponent<Text> ().text = log_text;
        UFILE.write_text(path, log_text);
    }

	private void load_charimg(string imgname)
	{
		// Loads every sprite under the path, such as all slices of one sheet, and stores the array
		// under the exact name passed in. For example, "character/tomato" is stored with its
		// folder prefix, so lookups must use the same string.
		Sprite[] sprite = Resources.LoadAll<Sprite>("Sprites/" + imgname);
        IBSPRITE.charimg.Add(imgname, sprite);
	}

	void Start()
    {
        List<string> log = new List<string>();
        System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
        stopwatch.Start();
        // Each later entry holds milliseconds since this point, not since the previous entry, so
        // the cost of a stage is the difference from the entry before it.
        log.Add("started:" + stopwatch.ElapsedMilliseconds);

        IBSPRITE.icon_item = Resources.LoadAll<Sprite>("Sprites/itemicon");
        IBSPRITE.icon_reliability = Resources.LoadAll<Sprite>("Sprites/reliability");
        IBSPRITE.portrait = Resources.LoadAll<Sprite>("Sprites/portrait");

        // The LS_ constants pick the slot for each scene picture, so the landscape array must
        // already be large enough for every index used here.
        IBSPRITE.landscape[IBSPRITE.LS_HOMETOWN_DAY] = Resources.Load<Sprite>("Sprites/landscape/hometown_day");
        IBSPRITE.landscape[IBSPRITE.LS_HOMETOWN_EVENING] = Resources.Load<Sprite>("Sprites/landscape/hometown_evening");
        IBSPRITE.landscape[IBSPRITE.LS_TOWN_DAY] = Resources.Load<Sprite>("Sprites/landscape/town_day");
        IBSPRITE.landscape[IBSPRITE.LS_TOWN_EVENING] = Resources.Load<Sprite>("Sprites/landscape/town_evening");
        IBSPRITE.landscape[IBSPRITE.LS_TRIP] = Resources.Load<Sprite>("Sprites/landscape/trip");
        IBSPRITE.landscape[IBSPRITE.LS_HOME] = Resources.Load<Sprite>("Sprites/landscape/home");
        IBSPRITE.landscape[IBSPRITE.LS_KING] = Resources.Load<Sprite>("Sprites/landscape/king");
        IBSPRITE.landscape[IBSPRITE.LS_MINISTER] = Resources.Load<Sprite>("Sprites/landscape/minister");
        IBSPRITE.landscape[IBSPRITE.LS_GENERAL] = Resources.Load<Sprite>("Sprites/landscape/general");
        IBSPRITE.landscape[IBSPRITE.LS_MERCHANT] = Resources.Load<Sprite>("Sprites/landscape/merchant");
        IBSPRITE.landscape[IBSPRITE.LS_BISHOP] = Resources.Load<Sprite>("Sprites/landscape/bishop");
        IBSPRITE.landscape[IBSPRITE.LS_ACADEMICIAN] = Resources.Load<Sprite>("Sprites/landscape/academician");
        IBSPRITE.landscape[IBSPRITE.LS_TAVERN] = Resources.Load<Sprite>("Sprites/landscape/tavern");
        IBSPRITE.landscape[IBSPRITE.LS_WEAPONSHOP] = Resources.Load<Sprite>("Sprites/landscape/weaponshop");
        IBSPRITE.landscape[IBSPRITE.LS_PARA] = Resources.Load<Sprite>("Sprites/landscape/para");

        //char
		load_charimg("player1");
		load_charimg("player2");
		load_charimg("player3");
		load_charimg("character/tomato");
		load_charimg("character/zombie");
		load_charimg("character/kinoko");
		load_charimg("character/tamago");
		load_charimg("character/tako");
		load_charimg("character/rtomato");
		load_charimg("character/pzombie");
		load_charimg("character/maguro");
		load_charimg("character/geso");
		load_charimg("character/shark");
		load_charimg("character/dorobo");
		load_charimg("character/pmember");
		load_charimg("character/ninja");
		load_charimg("character/motojime");
		load_charimg("character/pleader");
		load_charimg("character/hanzo");
		load_charimg("character/devil");

        log.Add("sprite:" + stopwatch.ElapsedMilliseconds);

        //font
        IBFONT.PLANE_MEDIUM = Resources.Load<Font>("Font/rounded-x-mplus-2p-medium");
        IBFONT.PLANE_BOLD = Resources.Load<Font>("Font/rounded-x-mplus-2p-bold");

        log.Add("font:" + stopwatch.ElapsedMilliseconds);

        // create RANDsingleton
        IBRAND.init(-1);
        log.Add("rand:" + stopwatch.ElapsedMilliseconds);

        // A missing asset makes the cast yield null, and reading .text from it further down would
        // throw.
        var mapchip = Resources.Load("CSV/mapchip") as TextAsset;
        var character = Resources.Load("CSV/character") as TextAsset;
        var japanese = Resources.Load("CSV/japanese") as TextAsset;
        var items = Resources.Load("CSV/items") as TextAsset;
        var objectcsv = Resources.Load("CSV/object") as TextAsset;
        var missioncsv = Resources.Load("CSV/mission") as TextAsset;
        var dungeonstructurecsv = Resources.Load("CSV/dungeonstructure") as TextAsset;
        var dungeoncsv = Resources.Load("CSV/dungeon") as TextAsset;
        var partnerabilitycsv = Resources.Load("CSV/partnerability") as TextAsset;
        var resume = Resources.Load("CSV/resume") as TextAsset;

        log.Add("text:" + stopwatch.ElapsedMilliseconds);

        // create IBDATAsingleton
        IBData.resume.init(resume.text);

        // Resume data is set up before init_ibbrave, which keeps that order in case the strategy
        // setup reads it.
        log.Add("ibdata:" + stopwatch.ElapsedMilliseconds);

        // Passes the raw CSV text, not the assets, so parsing happens inside the strategy manager.
        sm.init_ibbrave(mapchip.text, character.text, japanese.text, items.text, objectcsv.text, missioncsv.text, dungeonstructurecsv.text, dungeoncsv.text, partnerabilitycsv.text);

        log.Add("strategy:" + stopwatch.ElapsedMilliseconds);

        sm.init_sounds();

        log.Add("sounds:" + stopwatch.ElapsedMilliseconds);


        GameObject go_mapchip = GameObject.Find("MapChips");
        GameObject go_animemanager = GameObject.Find("AnimationManager");
        GameObject go_eventsystem = GameObject.Find("EventSystem");
		// The EventSystem starts inactive, so UI input stays off until a strategy turns it back on
		// through enable_eventsystem.
		go_eventsystem.SetActive (false);
        sm.init_gameobject(go_camera, go_eventsystem, go_animemanager, go_minimap, go_mapchip);

        log.Add("gameobj:" + stopwatch.ElapsedMilliseconds);

        // Runs only after data, sounds and scene objects are all in place.
        sm.init_finished();

        log.Add("finished:" + stopwatch.ElapsedMilliseconds);
    }

    /// <summary>
    /// Sets one EInputKeyFlag bit for each of the nine named buttons held this frame. For example,
    /// UP and OK together give UP | OK, and no buttons give 0.
    /// </summary>
    private int get_buttonsflag()
    {
        int buttonsflag = 0;
        if (KeyInput.get_button("UP"))      buttonsflag |= (int)EInputKeyFlag.UP;
        if (KeyInput.get_button("DOWN"))    buttonsflag |= (int)EInputKeyFlag.DOWN;
        if (KeyInput.get_button("LEFT"))    buttonsflag |= (int)EInputKeyFlag.LEFT;
        if (KeyInput.get_button("RIGHT"))   buttonsflag |= (int)EInputKeyFlag.RIGHT;
        if (KeyInput.get_button("OK"))      buttonsflag |= (int)EInputKeyFlag.OK;
        if (KeyInput.get_button("CANCEL"))  buttonsflag |= (int)EInputKeyFlag.CANCEL;
        if (KeyInput.get_button("NOMOVE"))  buttonsflag |= (int)EInputKeyFlag.NOMOVE;
        if (KeyInput.get_button("MISC"))  buttonsflag |= (int)EInputKeyFlag.MISC;
        if (KeyInput.get_button("OBLIQUE"))  buttonsflag |= (int)EInputKeyFlag.OBLIQUE;

        return buttonsflag;
    }

    void Update ()
    {
        sm.Update(get_buttonsflag());


        // Resets to 0 at int.MaxValue instead of incrementing, so the counter wraps to zero rather
        // than overflowing to a negative value.
        if (IB.flamecount == int.MaxValue)
        {
            IB.flamecount = 0;
        }
        else
        {
            IB.flamecount++;
        }
    }
}
