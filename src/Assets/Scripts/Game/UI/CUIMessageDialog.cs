/*
 * Shows a message with one button inside a panel whose shown and hidden state is kept by a
 * CUIUpDownBox. init looks up the text, button and selection children by name and sets their text,
 * so it must run first. Hiding turns the children off at once, and they come back only when the
 * box reports it is visible. Both events then go to the optional notify with this dialog as the
 * sender, and OnUpdate only forwards to the box.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUIMessageDialog : MonoBehaviour, IUIUpDownBox_Notify
{
	IUIUpDownBox_Notify udntfy;
	
	public string message_goname = "Text";
	public string button_goname = "Button";
	public string selected_goname = "SelectedFrame";

	GameObject gotxt;
	GameObject gobtn;
	GameObject gosel;
	
	CUIUpDownBox updown = new CUIUpDownBox();
	
	void Start()
	{
	}
	
	void Update()
	{
	}
		
	public void init( string btn_caption, string message = "", IUIUpDownBox_Notify updown_notify = null )
	{
		gotxt = transform.FindChild( message_goname ).gameObject;
		gobtn = transform.FindChild( button_goname ).gameObject;
		gosel = transform.FindChild( selected_goname ).gameObject;
	
		gobtn.GetComponent<Text>().text = btn_caption;
		set_message( message );
		// The dialog registers itself as the box's notify so it can re-enable its children before
		// the visible event is passed on.
		updown.init( gameObject, 0.25f, this, null );
		udntfy = updown_notify;
	}
	
	public void set_message( string message )
	{
		gotxt.GetComponent<Text>().text = message;
	}
	
	/// <summary>
	/// The button index is not used; the single button's text is replaced.
	/// </summary>
	public void set_caption( int button, string caption )
	{
		gobtn.GetComponent<Text>().text = caption;
	}

	public EVisibleState visible_state() { return updown.visible_state(); }

	public void set_visible( bool flag, bool no_anim = false )
	{
		updown.set_visible( flag, no_anim );
		if ( ! flag )
		{
			gotxt.SetActive( false );
			gobtn.SetActive( false );
			gosel.SetActive( false );
		}
	}
	
	public void CUIUpDownBox_OnVisible( bool no_anim, object from )
	{
		gotxt.SetActive( true );
		gobtn.SetActive( true );
		gosel.SetActive( true );

		if ( udntfy != null )
		{
			udntfy.CUIUpDownBox_OnVisible( no_anim, this );
		}
	}
	
	public void CUIUpDownBox_OnHide( bool no_anim, object from )
	{
		if ( udntfy != null )
		{
			udntfy.CUIUpDownBox_OnHide( no_anim, this );
		}
	}
	
	public void OnUpdate()
	{
		updown.OnUpdate();
	}
};
