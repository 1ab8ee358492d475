using UnityEngine;

/// <summary>
/// The text is shown only while the updown box is visible. Hiding turns the text off at once rather
/// than after the box animation.
/// </summary>
public class CUISimpleText : MonoBehaviour , IUIUpDownBox_Notify  {

	//本体オブジェクト
	private GameObject gotext;

	//テキスト
	private UnityEngine.UI.Text maintext;

	//上下を表示管理するオブジェクト
	private CUIUpDownBox updown = new CUIUpDownBox();

	//上下を表示管理イベントの通知先
	private IUIUpDownBox_Notify ntfy;

	//テキストのオブジェクト名
	public  string textgoname = "Text";

	//割り込んでいるかどうか
	private bool blinking;

	public CUISimpleText(){
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		//上下を表示管理する処理
		updown.OnUpdate ();

	}

	public void init(IUIUpDownBox_Notify notify = null){

		//既に初期化されていたら
		if (maintext != null) {
			// A repeated init is ignored, including its notify argument.
			return;

		}

		//gotextを取得
		gotext = gameObject.transform.FindChild(textgoname).gameObject;

		//maintextを取得
		maintext = gotext.GetComponent<UnityEngine.UI.Text> ();

		//gotextを隠す
		gotext.SetActive (false);

		//上下を表示管理する処理を初期化
		updown.init (gameObject, 0.25f, this);

		//イベント通知先を覚えておく
		ntfy = notify;

		//通常の表示状態
		blinking = false;
	
	}

	//テキストを更新
	public void set_text(string text){

		maintext.text = text;

	}

	//表示しているか
	public void set_visible(bool flag , bool no_anim = false){
		// Any explicit show or hide cancels a pending blink.
		blinking = false;
		updown.set_visible(flag,no_anim);
		if (!flag) {
			gotext.SetActive (false);
		}

	}
	
	//点滅する
	public void blink(){

		//素早く隠れる
		updown.set_animtime(0.25f);
		// set_visible clears blinking, so the flag must be raised after it.
		set_visible(false);

		//フラグを立てる
		blinking = true;
		
	}

	//インタフェイス IUIUpDownBox_Notify の実装
	public void CUIUpDownBox_OnVisible(bool no_anim,object from){

		if (blinking) {

			//0.5秒に戻す
			blinking = false;
			updown.set_animtime (0.5f);
		}

		//テキストオブジェクトも表示する
		gotext.SetActive(true);

		//ntfyがnullでなければ、OnVisible()を呼び出す
		if (ntfy != null) {
			ntfy.CUIUpDownBox_OnVisible(no_anim,this);
		}

	}

	//インタフェイス IUIUpDownBox_Notify の実装
	public void CUIUpDownBox_OnHide(bool no_anim,object from){

		if (blinking) {

			//表示する
			set_visible(true);
			// set_visible(true) just cleared the flag. Raising it again lets OnVisible restore the
			// 0.5 s time, and the listener is not told about this hide.
			blinking = true;

		} else {
			//ntfyがnullでなければ、OnHide()を呼び出す
			if (ntfy != null) {
				ntfy.CUIUpDownBox_OnHide(no_anim,this);
			}
		}

	}

}
