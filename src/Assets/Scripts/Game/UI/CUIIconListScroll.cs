/*
 * Keeps every entry of a scrolling list and shows a window of itemnum rows from it.
 * CUIIconListScroll_Item stores each entry's sprite, text, colour and font in parallel lists, plus
 * named sub-item columns, one per registered key. CUIIconListScroll builds the rows from a
 * template in init, appends entries with pushback_item, copies a window of entries into the rows
 * with show_list and places the selection frame relative to that window. Showing and hiding go
 * through a CUIUpDownBox, which calls back into this class through the notify interface; OnUpdate
 * must be called each frame to drive it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// All lists keep one element per entry; push_back extends every sub-item column too, so they stay
/// the same length.
/// </summary>
public class CUIIconListScroll_Item
{
	List< Sprite > sprites = new List< Sprite >();
	List< string > texts = new List< string >();
	List< Color > colors = new List< Color >();
	List< Font > fonts = new List< Font >();
	List< string > keys = new List< string >();
	/// <summary>
	/// The colour and font dictionaries share these keys, so a ContainsKey check on subitems covers
	/// all three.
	/// </summary>
	Dictionary< string, List< string > > subitems = new Dictionary< string, List< string > >();
	Dictionary< string, List< Color > > subitemcolors = new Dictionary< string, List< Color > >();
	Dictionary< string, List< Font > > subitemfonts = new Dictionary< string, List< Font > >();
	
	/// <summary>
	/// Removes entries and registered keys alike.
	/// </summary>
	public void init()
	{
		sprites.Clear();
		texts.Clear();
		colors.Clear();
		fonts.Clear();
		keys.Clear();
		subitems.Clear();
		subitemcolors.Clear();
		subitemfonts.Clear();
	}
	
	/// <summary>
	/// Removes entries but keeps the keys and their now-empty columns.
	/// </summary>
	public void clear()
	{
		sprites.Clear();
		texts.Clear();
		colors.Clear();
		fonts.Clear();
		foreach ( string key in subitems.Keys )
		{
			subitems[key].Clear();
			subitemcolors[key].Clear();
			subitemfonts[key].Clear();
		}
	}

	public bool is_empty() { return sprites.Count == 0; }
	/// <summary>
	/// Entry count is taken from sprites; valid indexes are 0..count-1.
	/// </summary>
	public bool out_of_range( int index ) { return index < 0 || ! ( sprites.Count > index ); }
	public int num_item() { return sprites.Count; }
	
	public void create_subitem( string key )
	{
		// Keys are accepted only while there are no entries, so a new column can never be shorter
		// than the entry lists; a duplicate key makes Dictionary.Add throw.
		if ( ! is_empty() ) return;
		
		keys.Add( key );
		subitems.Add( key, new List< string >() );
		subitemcolors.Add( key, new List< Color >() );
		subitemfonts.Add( key, new List< Font >() );
	}
	
	public void push_back( Sprite sprite, string text, Color color, Font font )
	{
		sprites.Add( sprite );
		texts.Add( text );
		colors.Add( color );
		fonts.Add( font );
		
		foreach ( string key in subitems.Keys )
		{
			// New sub-items get empty text, a zero Color (transparent black, so their text is
			// invisible until a colour is set) and no font.
			subitems[key].Add( string.Empty );
			subitemcolors[key].Add( new Color() );
			subitemfonts[key].Add( null );
		}
	}
	
	/// <summary>
	/// Setters return -1 and change nothing for a bad index, 0 on success.
	/// </summary>
	public int set_text( int index, string text )
	{
		if ( out_of_range(index) ) return -1;
		texts[ index ] = text;
		return 0;
	}
	
	public int set_color( int index, Color color )
	{
		if ( out_of_range(index) ) return -1;
		colors[ index ] = color;
		return 0;
	}
	
	public int set_font( int index, Font font )
	{
		if ( out_of_range(index) ) return -1;
		fonts[ index ] = font;
		return 0;
	}
	
	public int set_sprite( int index, Sprite sprite )
	{
		if ( out_of_range(index) ) return -1;
		sprites[ index ] = sprite;
		return 0;
	}
	
	/// <summary>
	/// The three results are ignored, so this returns 0 even for an unknown key.
	/// </summary>
	public int set_subitem( string key, int index, string text, Color color, Font font )
	{
		set_subitem_text( key, index, text );
		set_subitem_color( key, index, color );
		set_subitem_font( key, index, font );
		return 0;
	}
	
	public int set_subitem_text( string key, int index, string text )
	{
		if ( ! subitems.ContainsKey( key ) ) return -1;
		List< string > list = subitems[ key ];
		if ( out_of_range(index) ) return -1;
		list[ index ] = text;
		return 0;
	}
	
	public int set_subitem_color( string key, int index, Color color )
	{
		if ( ! subitems.ContainsKey( key ) ) return -1;
		List< Color > list = subitemcolors[ key ];
		if ( out_of_range(index) ) return -1;
		list[ index ] = color;
		return 0;
	}
	
	public int set_subitem_font( string key, int index, Font font )
	{
		if ( ! subitems.ContainsKey( key ) ) return -1;
		List< Font > list = subitemfonts[ key ];
		if ( out_of_range(index) ) return -1;
		list[ index ] = font;
		return 0;
	}
	
	public string text( int index )
	{
		// Getters fall back to empty text, a zero colour or null for a bad index or key.
		if ( out_of_range(index) ) return string.Empty;
		return texts[ index ];
	}
	
	public Color color( int index )
	{
		if ( out_of_range(index) ) return new Color();
		return colors[ index ];
	}
	
	public Sprite sprite( int index )
	{
		if ( out_of_range(index) ) return null;
		return sprites[ index ];
	}
	
	public Font font( int index )
	{
		if ( out_of_range(index) ) return null;
		return fonts[ index ];
	}
	
	public string subitem( string key, int index )
	{
		if ( out_of_range(index) ) return string.Empty;
		if ( ! subitems.ContainsKey( key ) ) return string.Empty;
		return subitems[ key ][ index ];
	}
	
	public Color subitem_color( string key, int index )
	{
		if ( out_of_range(index) ) return new Color();
		if ( ! subitems.ContainsKey( key ) ) return new Color();
		return subitemcolors[ key ][ index ];
	}
	
	public Font subitem_font( string key, int index )
	{
		if ( out_of_range(index) ) return null;
		if ( ! subitems.ContainsKey( key ) ) return null;
		return subitemfonts[ key ][ index ];
	}
	
	/// <summary>
	/// Returns the stored list, so changes made through it change the column.
	/// </summary>
	public List< string > subitem_list( string key )
	{
		if ( ! subitems.ContainsKey( key ) ) return null;
		return subitems[key];
	}

	public int num_key() { return keys.Count; }
	/// <summary>
	/// index is not checked against the key count.
	/// </summary>
	public string key( int index ) { return keys[index]; }
};

/// <summary>
/// Acts as the CUIUpDownBox listener so it can show the rows when opening ends and pass both events
/// on.
/// </summary>
public class CUIIconListScroll : MonoBehaviour, IUIUpDownBox_Notify
{
	IUIUpDownBox_Notify ntfy;
	
	public string itemselectedgoname = "SelectedFrame";
	public string itemgoname;
	public string itemtextgoname = "Text";
	public string itemicongoname = "Icon";
	public string scrollbargoname = string.Empty;
	
	GameObject itemselected;
	
	float itemheight;
	
	/// <summary>
	/// Holds every entry; items holds only the itemnum rows on screen.
	/// </summary>
	CUIIconListScroll_Item allitems = new CUIIconListScroll_Item();
	CUIUpDownBox updown = new CUIUpDownBox();
	List< GameObject > items = new List< GameObject >();
	List< Text > items_text = new List< Text >();
	List< Image > items_image = new List< Image >();
	
	public int itemnum = 10;
	Color trs = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
	Color vsbl = new Color( 1.0f, 1.0f, 1.0f, 1.0f );

	/// <summary>
	/// Taken from the template row in init and used as the default for new entries and sub-items.
	/// </summary>
	Color txtdefaultcolor;
	Font txtdefaultfont;
	bool showselected = true;
	/// <summary>
	/// An entry index, not a row index; -1 means none.
	/// </summary>
	int selected = -1;
	/// <summary>
	/// Entry shown in row 0.
	/// </summary>
	int showindex = 0;
	CUIVScrollBar sbar;
	
	void Update()
	{
	}
	
	void Start()
	{
	}
	
	float get_itemy( int index, int show_index = 0 )
	{
		// Position relative to the window; with itemheight 30 and show_index 10, entry 12 is 70
		// below row 0 and entry 8 is 70 above.
		return items[0].transform.position.y - ( index - show_index ) * ( itemheight + 5.0f );
	}
	
	void set_visible_items( bool flag )
	{
		if ( showselected )
			itemselected.SetActive( flag );
		else if ( ! flag )
			itemselected.SetActive( false );
		for ( int i = 0 ; i < items.Count ; i++ )
			items[i].SetActive( flag );
			
		// The scroll bar is shown and hidden with the rows.
		if ( sbar != null ) sbar.set_visible( flag );
	}
	
	public void init( IUIUpDownBox_Notify notify = null )
	{
		ntfy = notify;
		
		// The box records the list's current size as its open size and reports back to this
		// object.
		updown.init( gameObject, 0.25f, this, null );
		
		itemselected = transform.FindChild( itemselectedgoname ).gameObject;
		
		GameObject go;
		GameObject goleft = transform.FindChild( itemgoname ).gameObject;
		items.Add( goleft );
		items_text.Add( goleft.transform.FindChild( itemtextgoname ).GetComponent<Text>() );
		items_image.Add( goleft.transform.FindChild( itemicongoname ).GetComponent<Image>() );
		items_text[0].text = string.Empty;
		items_image[0].sprite = null;
		items_image[0].color = trs;
		// Captured before any entry exists, so every pushed entry starts with the template's look.
		txtdefaultcolor = items_text[0].color;
		txtdefaultfont = items_text[0].font;
		
		if ( scrollbargoname == string.Empty ) sbar = null;
		else
		{
			GameObject gosbar = transform.FindChild( scrollbargoname ).gameObject;
			if ( gosbar != null )
				sbar = gosbar.GetComponent<CUIVScrollBar>();
		}
		
		RectTransform itemrect = goleft.GetComponent<RectTransform>();
		Vector2 itemsize = itemrect.sizeDelta;

		itemheight = itemsize.y;
					  
		for ( int i = 1 ; i < itemnum ; i++ )
		{
			go = Instantiate( goleft );
			go.transform.SetParent( transform );
			go.transform.position = new Vector3( goleft.transform.position.x, get_itemy(i) );
			go.GetComponent<RectTransform>().sizeDelta = itemsize;
			items.Add( go );
			
			items_text.Add( go.transform.FindChild( itemtextgoname ).GetComponent<Text>() );
			items_image.Add( go.transform.FindChild( itemicongoname ).GetComponent<Image>() );
			items_text[i].text = string.Empty;
			items_image[i].sprite = null;
			items_image[i].color = trs;
		}
		
		for ( int i = 0 ; i < items.Count ; i++ )
			items[i].SetActive( gameObject.activeSelf );
		itemselected.SetActive( gameObject.activeSelf );
		
		// Without animation the box calls back at once, so ntfy must already be set: an active
		// list shows its rows and the listener is told during init.
		updown.set_visible( gameObject.activeSelf, true );
		
		// Clears keys too, so register_subitem_key must come after init.
		allitems.init();
		showindex = 0;
	}
	
	/// <summary>
	/// Ignored once any entry exists.
	/// </summary>
	public void register_subitem_key( string key )
	{
		allitems.create_subitem( key );
	}
	
	public void OnUpdate()
	{
		updown.OnUpdate();
	}
			
	/// <summary>
	/// Returns the new entry's index and resizes the scroll bar to the new total; the rows change
	/// only on the next show_list.
	/// </summary>
	public int pushback_item( Sprite itemicon, string itemname )
	{
		allitems.push_back( itemicon, itemname, txtdefaultcolor, txtdefaultfont );
		if ( sbar != null ) sbar.init( allitems.num_item() , itemnum );
		return allitems.num_item() - 1;
	}
	
	public void set_item( int index, string itemname )
	{
		allitems.set_text( index, itemname );
	}
	
	public void set_subitem( string key, int index, string text )
	{
		// Also resets that sub-item's colour and font to the defaults.
		allitems.set_subitem( key, index, text, txtdefaultcolor, txtdefaultfont );
	}
	
	public void set_color( int index, Color color )
	{
		allitems.set_color( index, color );
	}
	
	public void set_subitem_color( string key, int index, Color color )
	{
		allitems.set_subitem_color( key, index, color );
	}
	
	public void set_font( int index, Font font )
	{
		allitems.set_font( index, font );
	}
	
	public void set_subitem_font( string key, int index, Font font )
	{
		allitems.set_subitem_font( key, index, font );
	}

	public void clear_contentitem()
	{
		// Rows keep their old content until show_list runs; selected and showindex are unchanged.
		allitems.clear();
	}

	public void set_visible( bool flag, bool no_anim = false )
	{
		if ( flag == gameObject.activeSelf ) return;
	
		updown.set_visible( flag, no_anim );
	
		// Without animation the box has already called back on showing; this call also covers
		// hiding, which the callback does not.
		if ( no_anim ) set_visible_items( flag );
		
		// Showing selects entry 0, which clears the selection when there are no entries; hiding
		// removes the rows and scroll bar at once.
		if ( flag ) set_selected( 0 );
		else set_visible_items( false );
	}

	public void set_selected( int index )
	{
		// Bounds use all entries, not the visible rows.
		if ( index < 0 || allitems.num_item() <= index )
		{
			set_selected_none();
			return;
		}
	
		if ( ! showselected )
		{
			showselected = true;
		}
		itemselected.transform.position =
						new Vector3( itemselected.transform.position.x,
									 get_itemy( index, showindex ) );
		selected = index;
		
		// The frame shows only when the entry is inside the window; with showindex 5 and itemnum
		// 10, entry 16 stays selected but the frame is hidden.
		itemselected.SetActive( ! out_of_range_selected() );
	}
	
	public void set_selected_none()
	{
		showselected = false;
		itemselected.SetActive( false );
		selected = -1;
	}
	public int selected_index() { return selected; }
	public int show_index() { return showindex; }
	public bool out_of_range_selected()
	{
		if ( selected == -1 )
			return true;
		
		// The window covers showindex through showindex + itemnum - 1.
		if ( selected < showindex  || showindex + itemnum <= selected ) return true;
		return false;
	}

	public EVisibleState visible_state() { return updown.visible_state(); }	
	public int count_item() { return itemnum; }
	public int count_item_all() { return allitems.num_item(); }

	public void show_list( int show_index )
	{
		// The start is not clamped to the entry count.
		showindex = show_index;

		for ( int i = 0 ; i < itemnum ; i++ )
		{
			int index = show_index + i;
			// Rows past the last entry are blanked, including every sub-item child, which must
			// exist under each row with the key as its name.
			if ( allitems.num_item() <= index )
			{
				items_text[i].text = string.Empty;
				items_image[i].sprite = null;
				items_image[i].color = trs;
				for ( int j = 0 ; j < allitems.num_key() ; j++ )
				{
					string key = allitems.key(j);
					GameObject go = items[i].transform.FindChild( key ).gameObject;
					Text txt = go.GetComponent<Text>();
					txt.text = string.Empty;
				}
			}
			else
			{
				items_text[i].text = allitems.text( index );
				items_text[i].color = allitems.color( index );
				items_text[i].font = allitems.font( index );
				items_image[i].sprite = allitems.sprite( index );
				// No sprite means a transparent icon.
				items_image[i].color = allitems.sprite( index ) == null ? trs : vsbl;

				for ( int j = 0 ; j < allitems.num_key() ; j++ )
				{
					string key = allitems.key(j);
					GameObject go = items[i].transform.FindChild( key ).gameObject;
					Text txt = go.GetComponent<Text>();
					txt.text = allitems.subitem( key, index );
					txt.color = allitems.subitem_color( key, index );
					txt.font = allitems.subitem_font( key, index );
				}
			}
		}
		// The scroll bar follows the window, and the frame is placed again so it tracks the same
		// entry.
		if ( sbar != null ) sbar.set_pos( show_index );
		set_selected( selected_index() );
	}
	
	public void show_list_bottom()
	{
		// With 25 entries and itemnum 10 this shows entries 15..24; with 3 entries the start is
		// -7, the getters return defaults, so rows 0..6 stay blank and the entries fill rows 7..9.
		show_list( count_item_all() - itemnum );
	}
	
	public int show_index_max()
	{
		// Needs a scroll bar; sbar is null when scrollbargoname is empty.
		return sbar.page_pos_max();
	}
	
	public CUIVScrollBar scrollbar() { return sbar; }
		
	public void CUIUpDownBox_OnVisible( bool no_anim, object from )
	{
		// Rows appear only when the box reports the open finished; the event is passed on with
		// this list as sender.
		set_visible_items( true );

		if ( ntfy != null )
		{
			ntfy.CUIUpDownBox_OnVisible( no_anim, this );
		}
	}
	
	public void CUIUpDownBox_OnHide( bool no_anim, object from )
	{
		// Rows are already hidden by set_visible, so this only passes the event on.
		if ( ntfy != null )
		{
			ntfy.CUIUpDownBox_OnHide( no_anim, this );
		}
	}
};
