/*
 * Animates a target's RectTransform height between zero and the size recorded at init to show or
 * hide it, and reports the end through IUIUpDownBox_Notify with the sender given at init.
 * set_visible either applies the change at once and reports straight away, or records a start time
 * and direction; OnUpdate, called each frame, then scales the height and completes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUIUpDownBox
{
	// Up-Down animation.
	
	IUIUpDownBox_Notify ntfy;
	
	GameObject go;
	EVisibleState vstate;
	RectTransform rect;
	float orgwidth;
	float orgheight;
	int state; // -1: on hide animation, 1: on visible animation, 0:no animation.
	/// <summary>
	/// Passed back as the sender in every callback.
	/// </summary>
	object nfrom;
	
	public float animtime = 0.25f;
	float stime = -1.0f;
	
	EVisibleState get_vstate( bool visible )
	{
		return visible ? EVisibleState.Visible : EVisibleState.Hide;
	}
	
	/// <summary>
	/// The current size becomes the open size, so the target must be fully open when this runs.
	/// </summary>
	public void init( GameObject target, float animation_time, IUIUpDownBox_Notify notify = null,
					  object notify_from = null )
	{
		go = target;
		rect = go.GetComponent<RectTransform>();
		orgwidth = rect.sizeDelta.x;
		orgheight = rect.sizeDelta.y;
		vstate = get_vstate( target.activeSelf );
		ntfy = notify;
		nfrom = notify_from;
		animtime = animation_time;
	}
	
	public void set_animtime( float animation_time ) { animtime = animation_time; }
	
	public void set_visible( bool flag, bool no_anim = false )
	{
		// Applied even if already in that state, and the callback reports no_anim as true.
		if ( no_anim )
		{
			go.SetActive( flag );
			vstate = get_vstate( flag );
			state = 0;
			
			if ( flag )
			{
				rect.sizeDelta = new Vector2( orgwidth, orgheight );
				if ( ntfy != null ) ntfy.CUIUpDownBox_OnVisible( true, nfrom );
			}
			else
			{
				if ( ntfy != null ) ntfy.CUIUpDownBox_OnHide( true, nfrom );
			}
			return;
		}
		
		// Only a request already fully in effect is ignored; one made mid-animation restarts the
		// timing.
		if ( flag && vstate == EVisibleState.Visible ) return;
		if ( !flag && vstate == EVisibleState.Hide ) return;
		
		vstate = flag ? EVisibleState.PreparingVisible : EVisibleState.PreparingHide;
		stime = Time.timeSinceLevelLoad;
		state = flag ? 1 : -1;
		
		if ( flag )
		{
			go.SetActive( true );
			// Opening always starts from zero height; closing keeps the target active until
			// OnUpdate ends it.
			rect.sizeDelta = new Vector2( orgwidth, 0.0f );
		}
	}			
	
	public float height_org() { return orgheight; }
	public float width_org() { return orgwidth; }
	public EVisibleState visible_state() { return vstate; }
	
	public void OnUpdate()
	{
		if ( state == 0 ) return;
		
		float rate = IBUI.rate_animtime_sin( animtime, stime );
		if ( IBUI.is_passed( animtime, stime ) )
		{
			if ( state == -1 )
			{
				state = 0;
				go.SetActive( false );
				vstate = EVisibleState.Hide;
				
				if ( ntfy != null ) ntfy.CUIUpDownBox_OnHide( false, nfrom );
			}
			else
			{
				state = 0;
				rect.sizeDelta = new Vector2( orgwidth, orgheight );
				vstate = EVisibleState.Visible;
				
				if ( ntfy != null ) ntfy.CUIUpDownBox_OnVisible( false, nfrom );
			}
			return;
		}
		
		// With orgheight 200 and rate 0.25 the height is 50 while opening and 150 while closing.
		if ( state == -1 ) rate = 1.0f - rate;
		rect.sizeDelta = new Vector2( orgwidth, orgheight * rate );
	}
}
