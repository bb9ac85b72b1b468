using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Manages the Burgundy stone's graphical user interface and display of the mastered characters.
/// </summary>
public class LearnedBox : MonoBehaviour {
	// Script - Objects and elements used in the burgundy stone's GUI
	[Header ("Stage Reference")]
	public UILabel KanjiList;   		// Label for Kanji - List Tab - JLPT 1
	[Header ("Stage Reference")]
	public UILabel KanjiList2;   		// Label for Kanji - List Tab - JLPT 2
	[Header ("Stage Reference")]
	public UILabel KanjiList3;   		// Label for Kanji - List Tab - JLPT 3
	[Header ("Stage Reference")]
	public UILabel KanjiList4;   		// Label for Kanji - List Tab - JLPT 4
	[Header ("Stage Reference")]
	public UILabel KanjiList5;   		// Label for Kanji - List Tab - JLPT 5
	public UIButton Btn5;   		// Button for Kanji - List Tab - JLPT 5
	public UIButton Btn4;   		// Button for Kanji - List Tab - JLPT 4
	public UIButton Btn3;   		// Button for Kanji - List Tab - JLPT 3
	public UIButton Btn2;   		// Button for Kanji - List Tab - JLPT 2
	public UIButton Btn1;   		// Button for Kanji - List Tab - JLPT 1
	public Camera CharCamera;   	// Camera that displays the stone and animations (On the left side of the Burgundy Stone GUI)
	public UISlider SliderInstance;   		// Reference to the Slider so we can scroll up and down.
	public UITextList UITextListInstance;   		// List of the Kanji - JLPT 1
	public UITextList UITextListInstance2;   		// List of the Kanji - JLPT 2
	public UITextList UITextListInstance3;   		// List of the Kanji - JLPT 3
	public UITextList UITextListInstance4;   		// List of the Kanji - JLPT 4
	public UITextList UITextListInstance5;   		// List of the Kanji - JLPT 5

	// Script- Script Variables
	private bool StartScroll = false;    // Used so we can have dragging scroll.

	// Script - Start method that executes once at very beginning
	void Start () {
	
	}
	// Script - LateUpdate method that is similar to update except it is executed after all items in a frame are updated or processed
	void LateUpdate () {
		// Scrolling runs in LateUpdate, after other scripts have updated in the same frame.
		UpdateDragScroll();
	}
	// Script - This method disables the Burgundy stone GUI and shows the character camera again.
	public void HideMe(){
		// The character camera and this panel are always toggled in opposite states.
		gameObject.SetActive (false);
		CharCamera.gameObject.SetActive (true);
	}
	// Script - This method enables the burgundy stone GUI so we can see it and interact with it, and hides the character camera
	public void ShowMe(){
		gameObject.SetActive(true);
		CharCamera.gameObject.SetActive (false);
	}
	// This method is to display list of kanji by jlpt level.
	public void DisplayKanji(){
		// All five lists are cleared first, so repeated calls rebuild the lists instead of
		// appending to them.
		UITextListInstance.Clear ();
		UITextListInstance2.Clear();
		UITextListInstance3.Clear();
		UITextListInstance4.Clear();
		UITextListInstance5.Clear();
		KanjiList.text = "\n\r";

		int count=1; 
		// pageCount is not reset per level. A list entry is closed every 99 kanji counted across
		// all levels, and any leftover text is flushed at the end of each level.
		int pageCount=1;

		int inner = 1;
		KanjiData KData = null;
		string[] Reading;

		string MainStr = string.Empty;

		// Create a list of kanji
		List<KanjiData> tempKanjiList = new List<KanjiData>();

		// Create a list of kanji score
		List<KanjiScore> tempKScore = new List<KanjiScore>();

		// Show kanji based on level
		for (int levs = 5; levs >= 1; levs--) {
			count = 1;

			// Clear out tempKanjiList of data
			tempKanjiList.Clear ();

			// Clear out tempKScore of data
			tempKScore.Clear();
			// Add by jlpt level
			switch( levs ){
				case 5:
					tempKanjiList.AddRange(KanjiLibrary.instance.DB5);
					break;
				case 4:
					tempKanjiList.AddRange(KanjiLibrary.instance.DB4);
					break;
				case 3:
					tempKanjiList.AddRange(KanjiLibrary.instance.DB3);
					break;
				case 2:
					tempKanjiList.AddRange(KanjiLibrary.instance.DB2);
					break;
				case 1:
					tempKanjiList.AddRange(KanjiLibrary.instance.DB1);
					break;
			}

			// Only scores whose KLevel matches are listed, in the order they are stored in
			// GlobalData.KanjiScores.
			tempKScore.AddRange(GlobalData.KanjiScores.FindAll(u => u.KLevel==levs));

			foreach (KanjiScore KScore in tempKScore) {
				KData = null;
				inner = 1;

				// Search kanji
				KData = tempKanjiList.Find (u => u.Kanji==KScore.Kanji);

				MainStr += count + ". " + KScore.Kanji+"\n";	

				MainStr += "[sub]Meaning Scores - (Simple) : ";
				// A score of 1 uses the singular "point". Scores of 5 or more are wrapped in an
				// NGUI green color tag that [-] closes.
				if ( KScore.SScore == 1 ){
					MainStr += KScore.SScore+" point";
				} else {
					if ( KScore.SScore >= 5 ){
						MainStr += "[00ff00]"+KScore.SScore+" points[-]";
					} else {
						MainStr += KScore.SScore+" points";
					}
				}
				MainStr += " / (Multiple) : ";
				if ( KScore.Score == 1 ){
					MainStr += KScore.Score+" point";
				} else {
					if ( KScore.Score >= 5 ){
						MainStr += "[00ff00]"+KScore.Score+" points[-]";
					} else {
						MainStr += KScore.Score+" points";
					}
				}
				MainStr += "\n[/sub]";

				MainStr += "[sub]Reading Scores - (Onyomi) : ";
				if ( KScore.ROScore == 1 ){
					MainStr += KScore.ROScore+" point";
				} else {
					if ( KScore.ROScore >= 5 ){
						MainStr += "[00ff00]"+KScore.ROScore+" points[-]";
					} else {
						MainStr += KScore.ROScore+" points";
					}
				}

				MainStr += " / (Kunyomi) : ";
				if ( KScore.RKScore == 1 ){
					MainStr += KScore.RKScore+" point";
				} else {
					if ( KScore.RKScore >= 5 ){
						MainStr += "[00ff00]"+KScore.RKScore+" points[-]";
					} else {
						MainStr += KScore.RKScore+" points";
					}
				}
				MainStr += " / (Multiple) : ";
				if ( KScore.RScore == 1 ){
					MainStr += KScore.RScore+" point";
				} else {
					if ( KScore.RScore >= 5 ){
						MainStr += "[00ff00]"+KScore.RScore+" points[-]";
					} else {
						MainStr += KScore.RScore+" points";
					}
				}

				MainStr += "\n[/sub]";


				MainStr += "[sub]Kanji Definition(s): ";

				// Without matching data, no definition or reading is appended and count is not
				// advanced. The score text built so far stays in MainStr, closed and ended.
				if ( KData == null ){
					MainStr += "[/sub]\n\r";
					continue;
				} else {
					// Meanings are split on ';' and trimmed. An empty Meaning yields one empty
					// entry.
					string[] Meaning = KData.Meaning.Split(new char[] {';'});
					List<string> MeaningList = new List<string>();

					for(int m=0; m<Meaning.Length;m++){ 
						MeaningList.Add( Meaning[m].Trim() ); 
					}

					// Meanings are colored one by one only when Concise is set. Otherwise the raw
					// Meaning string is shown.
					if (!string.IsNullOrEmpty(KData.Concise)){
						for(int m=0; m<MeaningList.Count; m++){
							string SingleMeaning = MeaningList[m];
							// Every meaning but the one in the last place gets "; " after it.
							if (m != MeaningList.Count - 1)
							{
								MainStr += KanjiLibrary.EncolorBB(KData,SingleMeaning,true) +"; ";
							} else {
								MainStr += KanjiLibrary.EncolorBB(KData,SingleMeaning,true);
							}
						}
					}else{
						MainStr += KData.Meaning;
					}

					MainStr += "[/sub]\n\r[sub][008888]Readings: ";

					// Readings are split on '・' and at most three are shown. "a・b・c・d" shows a, b
					// and c. A single reading goes straight to the final branch with no comma.
					Reading = KData.Reading.Split(new char[] {'・'});
					foreach(string singleReading in Reading){
						if (inner < 3 && inner < Reading.Length){
							// Readings are converted to romaji only when isBlind is 0. Otherwise
							// the kana is kept as it is.
							if (GlobalData.isBlind == 0){
								MainStr += KanjiLibrary.instance.ConvertToRomaji(singleReading)+", ";
							} else {
								MainStr += singleReading+",";
							}
						} else { 
							if (GlobalData.isBlind == 0){
								MainStr += KanjiLibrary.instance.ConvertToRomaji(singleReading); break;
							} else {
								MainStr += singleReading; break;
							}
						}
						inner++;}
				}
				MainStr += "[-][/sub]";

				// Split the list into pages
				if ( pageCount < 100 ){ MainStr += "\n\r"; }
				count+=1;
				pageCount+=1;

				if ( pageCount==100 ){ 
					pageCount=1; 
					switch( levs ){
						case 5:
							UITextListInstance5.Add(MainStr);
							break;
						case 4:
							UITextListInstance4.Add(MainStr);
							break;
						case 3:
							UITextListInstance3.Add(MainStr);
							break;
						case 2:
							UITextListInstance2.Add(MainStr);
							break;
						case 1:
							UITextListInstance.Add(MainStr);
							break;
					}
					MainStr = string.Empty;

				}
			}
			if ( pageCount < 100 ){ 
				switch( levs ){
				case 5:
					UITextListInstance5.Add(MainStr);
					break;
				case 4:
					UITextListInstance4.Add(MainStr);
					break;
				case 3:
					UITextListInstance3.Add(MainStr);
					break;
				case 2:
					UITextListInstance2.Add(MainStr);
					break;
				case 1:
					UITextListInstance.Add(MainStr);
					break;
				}
				MainStr = string.Empty;}
		}

		// Default view is whatever tab the player left off at.
		if (PlayerPrefs.HasKey ("CurrentTab")) {
			switch (PlayerPrefs.GetInt ("CurrentTab")) {
			case 5:
				OpenJLPT5List ();
				break;
			case 4:
				OpenJLPT4List ();
				break;
			case 3:
				OpenJLPT3List ();
				break;
			case 2:
				OpenJLPT2List ();
				break;
			case 1:
				OpenJLPT1List ();
				break;
			}
		} 
	}
	// Script - This method allows us to drag the scroll bar when our mouse is clicked on it.
	public void StartDragScroll(){
		StartScroll = true;
	}
	// Script - Updates the drag scroll and uses the mouses position to calculate how fast to move the slider and where to move it.
	public void UpdateDragScroll(){
		if (StartScroll) {
			float MouseVal = Input.GetAxis("Mouse Y");
			// The factors give -MouseVal * deltaTime, so moving the mouse up lowers the slider
			// value, and the speed is scaled by frame time.
			SliderInstance.value += (MouseVal*Time.deltaTime)*10f* -0.1f;
		}
	}
	// Script - This method stops us from dragging the scroll bar after we let go of the click
	public void EndDragScroll(){
		StartScroll = false;
	}
	// Script - These group of methods enables the different JLPT level tabs.
	#region Tabs
	// Script - This method closes all Kanji - List Tabs and enables their buttons
	public void CloseAllTabs(){
		KanjiList5.gameObject.SetActive (false);
		KanjiList4.gameObject.SetActive (false);
		KanjiList3.gameObject.SetActive (false);
		KanjiList2.gameObject.SetActive (false);
		KanjiList.gameObject.SetActive (false);

		Btn5.isEnabled = true;
		Btn4.isEnabled = true;
		Btn3.isEnabled = true;
		Btn2.isEnabled = true;
		Btn1.isEnabled = true;
	}

	// Script - This button opens the tab for Kanji - List Tab - JLPT 5 -
	public void OpenJLPT5List(){
		CloseAllTabs ();
		Btn5.isEnabled = false;
		// The chosen tab is saved so that DisplayKanji reopens it next time.
		PlayerPrefs.SetInt ("CurrentTab",5);
		KanjiList5.gameObject.SetActive(true);
	}
	// Script - This button opens the tab for Kanji - List Tab - JLPT 4 -
	public void OpenJLPT4List(){
		CloseAllTabs ();
		Btn4.isEnabled = false;
		PlayerPrefs.SetInt ("CurrentTab",4);
		KanjiList4.gameObject.SetActive(true);
	}
	// Script - This button opens the tab for Kanji - List Tab - JLPT 3 -
	public void OpenJLPT3List(){
		CloseAllTabs ();
		Btn3.isEnabled = false;
		PlayerPrefs.SetInt ("CurrentTab",3);
		KanjiList3.gameObject.SetActive(true);
	}
	// Script - This button opens the tab for Kanji - List Tab - JLPT 2 -
	public void OpenJLPT2List(){
		CloseAllTabs ();
		Btn2.isEnabled = false;
		PlayerPrefs.SetInt ("CurrentTab",2);
		KanjiList2.gameObject.SetActive(true);
	}
	// Script - This button opens the tab for Kanji - List Tab - JLPT 1 -
	public void OpenJLPT1List(){
		CloseAllTabs ();
		Btn1.isEnabled = false;
		PlayerPrefs.SetInt ("CurrentTab",1);
		KanjiList.gameObject.SetActive(true);
	}
	#endregion
}
