/*
 * Two-choice dialog whose text, buttons and selection frame are children found by name in init.
 * sel holds 1, 2, or -1 for none, and select_button moves the frame between the button positions
 * captured at init. Showing and hiding go through CUIUpDownBox, whose OnVisible callback
 * reactivates the parts; the owner calls OnUpdate each frame.
 */
using UnityEngine;

public class CUITwoButtonDialog : MonoBehaviour , IUIUpDownBox_Notify {

	//メッセージのオブジェクト
	private GameObject gotxt;
	//ボタン１のオブジェクト
	private GameObject gobtn1;
	//ボタン２のオブジェクト
	private GameObject gobtn2;
	//選択しているものを示すオブジェクト
	private GameObject gosel;

	//ボタン１座標
	float btn1x;

	//ボタン２座標
	float btn2x;

	//ボタンの y 座標
	float btn1y;

	//ボタンの y 座標
	float btn2y;

	//表示管理をする
	CUIUpDownBox updown = new CUIUpDownBox();
	IUIUpDownBox_Notify udntfy;

	//メッセージのオブジェクト名
	public string message_goname = "Text";
	
	//ボタン１のオブジェクト名
	public string button1_goname = "Button1";
	
	//ボタン２のオブジェクト名
	public string button2_goname = "Button2";

	//選択しているもののオブジェクト名
	public string selected_goname = "SelectedFrame";

	//初期状態は
	private int sel = 1;

	public CUITwoButtonDialog(){	
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	//初期化
	public void init(string btn1_caption , string btn2_caption , string message = "" , IUIUpDownBox_Notify updown_notify = null){

		//各パーツ追加
		gotxt = this.transform.FindChild (message_goname).gameObject;
		gobtn1 = this.transform.FindChild (button1_goname).gameObject;
		gobtn2 = this.transform.FindChild (button2_goname).gameObject;
		gosel = this.transform.FindChild (selected_goname).gameObject;
		
		//左下のボタンの座標取得
		btn1x = gobtn1.transform.position.x;
		// Button positions are read once here, so the frame lines up with them only if the buttons
		// are not moved after init.
		btn1y = gobtn1.transform.position.y;
		
		//右下のボタンの座標取得
		btn2x = gobtn2.transform.position.x;
		btn2y = gobtn2.transform.position.y;
		
		//テキスト表示
		gobtn1.GetComponent<UnityEngine.UI.Text> ().text = btn1_caption;
		gobtn2.GetComponent<UnityEngine.UI.Text> ().text = btn2_caption;

		//message表示
		set_message(message);

		//イベント通知先を覚えておく
		udntfy = updown_notify;

		//表示の管理
		updown.init (gameObject,0.25f,this);

	}

	//ボタン選択
	public void select_button(int button = -1){

		//今まで選択していないかどうか 
		bool was_unselected = sel == -1 && visible_state() == EVisibleState.Visible;  

		
		//上キーか下キーが押された
		if(button == 0){ 


			// Button 0 toggles: none goes to 1, then (sel % 2) + 1 maps 1 to 2 and 2 to 1; any
			// value other than 0, 1 or 2, including the default -1, clears the selection.
			if(sel == -1){  //選択していなければ左ボタンになる

				//左ボタンを選択
				sel = 1;

			}else{
				//選択中 1 -> 2 -> 1
				sel = (sel % 2) + 1;
			}
		
		}else if(button == 1 || button == 2){

			//ボタン選択
			sel = button; 		

		}else{

			//ボタン非選択
			sel = -1; 

			//選択枠非表示
			gosel.SetActive(false);

			//以下を処理しない
			return;

		}

		// The frame is moved even while hidden, but activated here only when a selection appears
		// while the box is fully visible; otherwise OnVisible shows it.
		if (sel == 1) {

			//左ボタン
			gosel.transform.position = new Vector3 (btn1x, btn1y);

		} else {

			//右ボタン
			gosel.transform.position = new Vector3 (btn2x, btn2y);
		}

		//今まで非選択状態
		if (was_unselected) {

			//選択枠表示
			gosel.SetActive(true);

		}	


	}

	//どのボタンが選択されているか
	public int selected(){
		return sel;
	}

	//messageを更新する
	public void set_message(string message){

		//文字を更新
		gotxt.GetComponent<UnityEngine.UI.Text>().text = message;

	}


	//ボタンのテキストを変更
	public void set_caption(int button, string caption){
		
		// Button numbers other than 1 and 2 are ignored.
		if(button == 1){

			//左のボタンのテキストを更新
			gobtn1.GetComponent<UnityEngine.UI.Text>().text = caption;

		}else if(button == 2){

			//右のボタンのテキストを更新
			gobtn2.GetComponent<UnityEngine.UI.Text>().text = caption;

		}

		
		
	}

	//表示状態
	public EVisibleState visible_state(){
		return updown.visible_state ();
	}

	//表示,非表示
	public void set_visible(bool flag , bool no_anim = false){

		// Parts are deactivated at once on hide and reactivated only from CUIUpDownBox_OnVisible.
		updown.set_visible(flag,no_anim);
		if (!flag) {
			gotxt.SetActive (false);
			gobtn1.SetActive (false);
			gobtn2.SetActive (false);
			gosel.SetActive (false);
		}
	}



	public void CUIUpDownBox_OnVisible(bool no_anim,object from){
		gotxt.SetActive(true);
		gobtn1.SetActive(true);
		gobtn2.SetActive(true);

		// With no selection the frame is parked on button 2 but left inactive.
		if (sel == 1) {

			//左ボタン
			gosel.transform.position = new Vector3 (btn1x, btn1y);

		} else {

			//右ボタン
			gosel.transform.position = new Vector3 (btn2x, btn2y);
		}

		//選択ボタンがあるなら
		if (sel != -1 )
			//選択枠表示
			gosel.SetActive(true);

		//ntfyがnullでなければ、OnVisible()を呼び出す
		if (udntfy != null) {
			udntfy.CUIUpDownBox_OnVisible(no_anim,this);
		}

	}
	

	public void CUIUpDownBox_OnHide(bool no_anim,object from){

		//ntfyがnullでなければ、OnHide()を呼び出す
		if (udntfy != null) {
			udntfy.CUIUpDownBox_OnHide(no_anim,this);
		}		

	}


	public void OnUpdate(){

		//ダイアログを上下に表示する制御
		updown.OnUpdate ();

	}

}
