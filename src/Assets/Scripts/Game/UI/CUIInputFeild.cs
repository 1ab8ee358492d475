/*
 * Wraps the Unity InputField on this GameObject and forwards its end-edit and value-changed
 * callbacks to the notify object passed to init. init must run first, because the focus and text
 * methods use the InputField it caches.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUIInputField : MonoBehaviour
{
	IUIInputField_Notify ntfy;

	InputField inputField;
	
	void Start()
	{
	}
	
	void Update()
	{
	}
	
	public void init( IUIInputField_Notify notify )
	{
		inputField = GetComponent<InputField>();
		ntfy = notify;
	}
	
	public void onEndEdit()
	{
		// Events that arrive before init, or after init with a null notify, are dropped.
		if ( ntfy != null )
		{
			ntfy.CUIInputField_onEndEdit(this);
		}
	}

	public void onValueChanged()
	{
		if ( ntfy != null )
		{
			ntfy.CUIInputField_onValueChanged(this);
		}
	}
	
	public void set_focus()
	{
		inputField.ActivateInputField();
	}
	
	public void remove_focus()
	{
		inputField.DeactivateInputField();
	}
	
	public bool is_focused() { return inputField.isFocused; }
	public string get_text() { return inputField.text; }
	public void set_text( string text ) { inputField.text = text; }
};
