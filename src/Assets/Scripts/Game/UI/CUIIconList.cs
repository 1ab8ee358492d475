/*
 * Shows a fixed number of rows, each with a text and an icon, plus a selection frame that moves
 * onto one row, and opens or closes by animating the frame's height. init must run first: it turns
 * the named template child into row 0, clones it downward to make itemnum rows, works out the open
 * height and collapses the height to zero. set_visible starts an open or close, and OnUpdate,
 * which the owner must call each frame because Update is empty, scales the height and on finishing
 * activates the rows and informs the listener.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CUIIconList : MonoBehaviour
{
	/// <summary>
	/// Listener told when an animated open or close finishes; may be null.
	/// </summary>
	IUIUpDownBox_Notify ntfy;
	
	public string itemselectedgoname = "SelectedFrame";
	public string itemgoname;
	public string itemtextgoname = "Text";
	public string itemicongoname = "Icon";
	/// <summary>
	/// Left empty, no scroll bar is looked up and scrollbar() returns null.
	/// </summary>
	public string scrollbargoname = string.Empty;
	
	/// <summary>
	/// Set by init and used there as the sign that the rows were already built.
	/// </summary>
	GameObject itemselected;
	RectTransform rect;
	
	float framewidth;
	/// <summary>
	/// Full open height from init; animation scales the height between zero and this value.
	/// </summary>
	float frameheight;

	List< GameObject > items = new List< GameObject >();
	List< Text > items_text = new List< Text >();
	List< Image > items_image = new List< Image >();
	
	public int itemnum = 10;
	float itemheight;
	/// <summary>
	/// Fully transparent, so an image with no sprite draws nothing; vsbl is the opaque counterpart.
	/// </summary>
	Color trs = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
	Color vsbl = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
	
	public float animtime = 0.25f;
	float stime;
	/// <summary>
	/// 1 while opening, -1 while closing, 0 when idle.
	/// </summary>
	int state;
	int selected;
	EVisibleState vstate;
	CUIVScrollBar sbar;
	
	bool showselected = true;
	float get_itemy( int index )
	{
		// Rows sit itemheight plus a 5-unit gap apart below row 0; with itemheight 30, row 2 is 70
		// units below row 0.
		return items[0].transform.position.y - index * ( itemheight + 5.0f );
	}
	
	void Start()
	{
	}
	
	/// <summary>
	/// A repeat call only replaces the listener, because the layout is built once.
	/// </summary>
	public void init( IUIUpDownBox_Notify notify = null )
	{
		ntfy = notify;
		
		if ( itemselected != null ) return;
		
		rect = GetComponent<RectTransform>();
		itemselected = gameObject.transform.FindChild( itemselectedgoname ).gameObject;
		
		GameObject go;
		// The template itself becomes row 0, with its text, sprite and icon colour cleared.
		GameObject goleft = gameObject.transform.FindChild( itemgoname ).gameObject;
		items.Add( goleft );
		items_text.Add( goleft.transform.FindChild( itemtextgoname ).GetComponent<Text>() );
		items_image.Add( goleft.transform.FindChild( itemicongoname ).GetComponent<Image>() );
		items_text[0].text = string.Empty;
		items_image[0].sprite = null;
		items_image[0].color = trs;
			
		if ( scrollbargoname == string.Empty ) sbar = null;
		else
		{
			GameObject gosbar = transform.FindChild( scrollbargoname ).gameObject;
			if ( gosbar != null )
				sbar = gosbar.GetComponent<CUIVScrollBar>();
		}
		
		RectTransform itemrect = goleft.GetComponent<RectTransform>();
		Vector2 itemsize = itemrect.sizeDelta;
		
		framewidth = rect.sizeDelta.x;
		// Rows with 5-unit gaps (none after the last, hence -5) plus the frame-to-first-row offset
		// counted for top and bottom; itemnum 10, row height 30 and offset 20 give 350 + 40 - 5 =
		// 385.
		frameheight = itemnum * ( itemsize.y + 5.0f ) +
					  2.0f * ( transform.position.y - goleft.transform.position.y ) - 5.0f;
		itemheight = itemsize.y;
					  
		for ( int i = 1 ; i < itemnum ; i++ )
		{
			go = Instantiate( goleft );
			go.transform.SetParent( transform );
			// Clones keep row 0's x and take their y from get_itemy, set in world space after
			// parenting.
			go.transform.position = new Vector3( goleft.transform.position.x, get_itemy(i) );
			go.GetComponent<RectTransform>().sizeDelta = itemsize;
			items.Add( go );
			
			items_text.Add( go.transform.FindChild( itemtextgoname ).GetComponent<Text>() );
			items_image.Add( go.transform.FindChild( itemicongoname ).GetComponent<Image>() );
			items_text[i].text = string.Empty;
			items_image[i].sprite = null;
			items_image[i].color = trs;
		}
		
		// Rows and frame start with the same active state as the whole list.
		for ( int i = 0 ; i < items.Count ; i++ )
			items[i].SetActive( gameObject.activeSelf );
		itemselected.SetActive( gameObject.activeSelf );
			
		// Height starts collapsed whether or not the list is active; a later set_visible(true)
		// restores frameheight.
		rect.sizeDelta = new Vector2( framewidth, 0.0f );
		vstate = gameObject.activeSelf ? EVisibleState.Visible : EVisibleState.Hide;
	}
	
	void set_visible_items( bool flag )
	{
		// The frame follows the flag only while a selection is shown, but hiding always turns it
		// off.
		if ( showselected )
			itemselected.SetActive( flag );
		else if ( ! flag )
			itemselected.SetActive( false );
		for ( int i = 0 ; i < items.Count ; i++ )
		{
			items[i].SetActive( flag );
		}
	}
	
	void Update()
	{
	}
	
	/// <summary>
	/// Called by the owner each frame, because Update does nothing.
	/// </summary>
	public void OnUpdate()
	{
		if ( state == 0 ) return;
		
		float rate = IBUI.rate_animtime_sin( animtime, stime );
		// Closing ends by deactivating the list; opening ends at full height with rows shown; both
		// report no_anim as false.
		if ( IBUI.is_passed( animtime, stime ) )
		{
			if ( state == -1 )
			{
				state = 0;
				gameObject.SetActive( false );
				vstate = EVisibleState.Hide;
				
				if ( ntfy != null )
				{
					ntfy.CUIUpDownBox_OnHide( false, this );
				}
			}
			else
			{
				state = 0;
				rect.sizeDelta = new Vector2( framewidth, frameheight );
				set_visible_items( true );
				vstate = EVisibleState.Visible;
				
				if ( ntfy != null )
				{
					ntfy.CUIUpDownBox_OnVisible( false, this );
				}
			}
			return;
		}
		
		// While closing, the rate is reversed so the height shrinks.
		if ( state == -1 ) rate = 1.0f - rate;
		rect.sizeDelta = new Vector2( framewidth, frameheight * rate );
	}
			
	/// <summary>
	/// index must be within 0..itemnum-1, or the list indexer throws; a null icon is made
	/// transparent.
	/// </summary>
	public void set_item( int index, Sprite itemicon, string itemname )
	{
		items_text[index].text = itemname;
		items_image[index].sprite = itemicon;
		if ( itemicon == null )
		{
			items_image[index].color = trs;
			items_image[index].sprite = null;
		}
		else
		{
			items_image[index].color = vsbl;
			items_image[index].sprite = itemicon;
		}
	}
	
	public void set_item( int index, string itemname )
	{
		items_text[index].text = itemname;
	}
	
	public void set_subitem( int index, string childname, string text )
	{
		// The named child is looked up on each call and must exist with a Text component.
		items[index].transform.FindChild( childname ).GetComponent<Text>().text = text;
	}
	
	public void set_color( int index, Color color )
	{
		items_text[index].color = color;
	}
	
	public void set_subitem_color( int index, string childname, Color color )
	{
		items[index].transform.FindChild( childname ).GetComponent<Text>().color = color;
	}
	
	public void set_font( int index, Font font )
	{
		items_text[index].font = font;
	}
	
	public void set_subitem_font( int index, string childname, Font font )
	{
		items[index].transform.FindChild( childname ).GetComponent<Text>().font = font;
	}

	/// <summary>
	/// Empties every row's text and icon; colours and fonts set earlier stay.
	/// </summary>
	public void clear_item()
	{
		for ( int i = 0 ; i < itemnum ; i++ )
			set_item( i, null, string.Empty );
	}

	public void clear_subitem( string childname )
	{
		for ( int i = 0 ; i < itemnum ; i++ )
			set_subitem( i, childname, string.Empty );
	}

	public void set_visible( bool flag, bool no_anim = false )
	{
		// A request that matches the current active state does nothing.
		if ( flag == gameObject.activeSelf ) return;
	
		// Without animation the change is immediate; showing selects row 0 and restores the full
		// height.
		if ( no_anim )
		{
			state = 0;
			vstate = flag ? EVisibleState.Visible : EVisibleState.Hide;
			gameObject.SetActive( flag );
			if ( flag )
			{
				set_selected( 0 );
				rect.sizeDelta = new Vector2( framewidth, frameheight );
			}
			set_visible_items( flag );
			return;
		}
		
		// An animated open activates the list now, but the rows appear only when OnUpdate
		// finishes.
		if ( flag )
		{
			state = 1;
			gameObject.SetActive( true );
			set_selected( 0 );
			
			vstate = EVisibleState.PreparingVisible;
		}
		else
		{
			state = -1;
			// An animated close hides the rows at once and then shrinks the empty frame.
			set_visible_items( false );
			vstate = EVisibleState.PreparingHide;
		}
			
		stime = Time.timeSinceLevelLoad;
	}
	
	/// <summary>
	/// Hides at once without informing the listener and leaves the height as it is.
	/// </summary>
	public void hide()
	{
		state = 0;
		vstate = EVisibleState.Hide;
		gameObject.SetActive( false );
	  	set_visible_items( false );
	}

	public void set_selected( int index )
	{
		// An index outside the rows clears the selection rather than moving the frame.
		if ( index < 0 || itemnum <= index )
		{
			set_selected_none();
			return;
		}
	
		if ( ! showselected )
		{
			showselected = true;
			itemselected.SetActive( true );
		}
		itemselected.transform.position =
						new Vector3( itemselected.transform.position.x, get_itemy( index ) );
		selected = index;
	}
	
	public void set_selected_none()
	{
		showselected = false;
		itemselected.SetActive( false );
		// -1 marks no selection; not_selected tests for it.
		selected = -1;
	}
	
	public int selected_index() { return selected; }
	public bool not_selected() { return selected == -1; }
	public EVisibleState visible_state() { return vstate; }
	public int count_item() { return itemnum; }
	public CUIVScrollBar scrollbar() { return sbar; }
};
