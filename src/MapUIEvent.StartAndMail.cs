/*
 * Builds the map screen's pre-level start popup and its mailbox popup from prefabs and wires their
 * buttons. For the start popup, CheckMission unpacks the selected stage's map data to set the star
 * images and pick one mission layout. The popup then wires its close, play and start-item buttons,
 * slides in, and only afterwards asks WebManager for the stage's friend scores to build the
 * leaderboard rows. Much of the state lives in StaticValues: the selected stage number, the
 * open-panel flag, the chosen start items, and the user's coins and hearts. The mail popup loads
 * two tabs when logged in to Facebook with internet, and otherwise shows a login prompt and the
 * guest tab.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Facebook.Unity;
using DG.Tweening;
using I2.Loc;
using TMPro;

public partial class MapUIEvent : MonoBehaviour
{
	/// <summary>
	/// Unpacks the selected stage through base64 decoding, unzipping and JSON parsing, then sets
	/// the popup's star images and mission area. The unpacked JSON text is also stored in
	/// StaticValues._selectedStageData.
	/// </summary>
	void CheckMission(Transform popup, int score){

		Debug.Log ("selecte map index : "+ StaticValues._selectedStageNum);

		// Stage numbers are 1-based and only the upper end is clamped. For example, stage 120 with
		// _maxMapIndex 100 gives index 99, so the last map is reused.
		int _selectedStageIndex = StaticValues._selectedStageNum - 1;
		if (_selectedStageIndex > StaticValues._maxMapIndex - 1) {
			_selectedStageIndex = StaticValues._maxMapIndex - 1;
		}
		string map_base64 = DGMisc.DecodeBase64 (MapData._mapData [_selectedStageIndex]);
		string map_data = Zipper.UnzipString (map_base64);
		var parsedData = SimpleJSON.JSONNode.Parse (map_data);

		/// stage data
		StaticValues._selectedStageData = map_data;
		GameType gameType = (GameType)parsedData ["gameType"].AsInt;
		int limitTurn = parsedData ["limitTurn"].AsInt;
		int needScore = parsedData ["needScore"].AsInt;
		int needScore2 = parsedData ["needScore2"].AsInt;
		int needScore3 = parsedData ["needScore3"].AsInt;
		//score image
		if (StaticValues._stages.Count >= StaticValues._selectedStageNum) {
			for (int i = 0; i < 3; i++) {
				popup.GetChild (2).GetChild (i).gameObject.SetActive (false);
				if (StaticValues._stages [StaticValues._selectedStageNum - 1].getStars >= i + 1) {
					popup.GetChild (2).GetChild (i).gameObject.SetActive (true);
				}
			}
		}

		// Only the last two values are used below: "lineCount" bounds the first grid index and
		// "childCount" the second.
		int levelRowLineCount = parsedData ["blockCount"].AsInt; 
		int levelColumnCount = parsedData ["lineCount"].AsInt; 
		int levelMapCount = parsedData ["childCount"].AsInt; 

		// Each flag marks one mission kind. The branch at 114 checks them in the order One, Three,
		// Two, Four, Five, so only the first true flag is shown.
		bool IsOneThingMission = false;
		bool IsTwoThingMission = false;
		bool IsThreeThingMission = false;
		bool IsFourThingMission = false;
		bool IsFiveThingMission = false;

		List<int> oneList = new List<int> ();
		List<int> twoList = new List<int> ();
		List<int> threeList = new List<int> ();

		// The position of each true entry is recorded, and that position later picks the icon. For
		// example, breakObsCount [false, true, true] gives oneList {1, 2}, which shows the chain
		// and cloud sprites.
		for (int i = 0; i < (int)parsedData ["breakObsCount"].AsArray.Count; i++) { 
			if (parsedData ["breakObsCount"] [i].AsBool) { 
				IsOneThingMission = true;
				oneList.Add (i);
			}
		}

		// Same scheme as above, but an entry counts when its integer is above zero.
		for (int i = 0; i < (int)parsedData ["ingredientCount"].AsArray.Count; i++) { 
			if (parsedData ["ingredientCount"] [i].AsInt > 0) { 
				IsTwoThingMission = true;
				twoList.Add (i);
			}
		}
		//fillBlock
		for (int i = 0; i < (int)parsedData ["fillBlockCount"].AsArray.Count; i++) { 
			if (parsedData ["fillBlockCount"] [i].AsInt > 0) { 
				IsThreeThingMission = true;
				threeList.Add (i);
			}
		}

		//snow alien blockcount
		int bubbleCount1 = 0;

		int alienCount1 = 0;
		for (int i = 0; i < levelColumnCount; i++) {
			for (int j = 0; j < levelMapCount; j++) {
				// Only map "m0" is scanned. Cell element 4 is summed as the bubble count, and
				// element 6 holds a block type unless it is the string "n".
				int oneBubbleC = parsedData [string.Format ("m{0}", 0)] ["m"] [i] [j] [4].AsInt;
				if (oneBubbleC > 0) {
					bubbleCount1 += oneBubbleC;
				}

				//alien
				if (parsedData [string.Format ("m{0}", 0)] ["m"] [i] [j] [6].Value.CompareTo ("n") != 0) {

					BlockType block_type = (BlockType)parsedData [string.Format ("m{0}", 0)] ["m"] [i] [j] [6].AsInt;

					// These four block types all count toward the alien mission.
					if (block_type == BlockType.BubbleObstacle1_7 || block_type == BlockType.ChainObstacle1_7 || block_type == BlockType.Alien1 || block_type == BlockType.BoxObstacle2_7) {
						alienCount1 += 1;
					}
				}
			}
		}

		if (alienCount1 > 0) {
			IsFourThingMission = true;
		}

		if (bubbleCount1 > 0) {
			IsFiveThingMission = true;
		}

		// Child n of this group (1 to 4) holds n icon slots, child 0 is the score-only layout, and
		// child 5 is the description text.
		Transform oneMissionTr = popup.GetChild (4);

		// All five layouts are hidden first so that at most one is visible afterwards.
		for (int i = 0; i < 5; i++) {
			oneMissionTr.GetChild (i).gameObject.SetActive (false);
		}

		if (IsOneThingMission) {
			// Indexed by position in breakObsCount, so only positions 0 to 7 have a sprite.
			Sprite[] oneMissionSprites = new Sprite[8] { MainResources._boxs [0], MainResources._chain, MainResources._cloud, MainResources._lavas [0], MainResources._ices [2], MainResources._poisons [2], MainResources._mboxs [4], MainResources._bubbles [0] };
			int mission1Count = oneList.Count;

			// Capped at 4 because that is the largest layout. A mission with six targets shows
			// only its first four icons.
			if (mission1Count > 4)
				mission1Count = 4;
			oneMissionTr.GetChild (mission1Count).gameObject.SetActive (true);

			for (int i = 0; i < mission1Count; i++) {
				oneMissionTr.GetChild (mission1Count).GetChild (i).GetComponent<Image> ().sprite = oneMissionSprites [oneList [i]];
			}

			oneMissionTr.GetChild (5).GetComponent<Text> ().text = LocalizationManager.GetTermTranslation ("UI_Mission_Descript1");
			// The font comes from the localized "FONT" term, so the description uses the current
			// language's font.
			oneMissionTr.GetChild (5).GetComponent<Text> ().font = LocalizationManager.FindAsset (LocalizationManager.GetTermTranslation ("FONT")) as Font;
		} else if (IsThreeThingMission) {
			Sprite[] threeMissionSprites = new Sprite[6] { MainResources._block1, MainResources._block2, MainResources._block3, MainResources._block4, MainResources._block5, MainResources._block6 };
			int mission3Count = threeList.Count;
			if (mission3Count > 4)
				mission3Count = 4;

			oneMissionTr.GetChild (mission3Count).gameObject.SetActive (true);
			for (int i = 0; i < mission3Count; i++) {
				oneMissionTr.GetChild (mission3Count).GetChild (i).GetComponent<Image> ().sprite = threeMissionSprites [threeList [i]];
			}
			oneMissionTr.GetChild (5).GetComponent<Text> ().text = LocalizationManager.GetTermTranslation ("UI_Mission_Descript2");
			oneMissionTr.GetChild (5).GetComponent<Text> ().font = LocalizationManager.FindAsset (LocalizationManager.GetTermTranslation ("FONT")) as Font;
		} else if (IsTwoThingMission) {
			int mission2Count = twoList.Count;
			if (mission2Count > 4)
				mission2Count = 4;
			oneMissionTr.GetChild (mission2Count).gameObject.SetActive (true);
			for (int i = 0; i < mission2Count; i++) {
				oneMissionTr.GetChild (mission2Count).GetChild (i).GetComponent<Image> ().sprite = MainResources._ingredient [twoList [i]];
			}
			oneMissionTr.GetChild (5).GetComponent<Text> ().text = LocalizationManager.GetTermTranslation ("UI_Mission_Descript3");
			oneMissionTr.GetChild (5).GetComponent<Text> ().font = LocalizationManager.FindAsset (LocalizationManager.GetTermTranslation ("FONT")) as Font;
		} else if (IsFourThingMission) {
			oneMissionTr.GetChild (1).gameObject.SetActive (true);
			oneMissionTr.GetChild (1).GetChild (0).GetComponent<Image> ().sprite = MainResources._alienMission;
			oneMissionTr.GetChild (5).GetComponent<Text> ().text = LocalizationManager.GetTermTranslation ("UI_Mission_Descript4");
			oneMissionTr.GetChild (5).GetComponent<Text> ().font = LocalizationManager.FindAsset (LocalizationManager.GetTermTranslation ("FONT")) as Font;
		} else if (IsFiveThingMission) {
			oneMissionTr.GetChild (1).gameObject.SetActive (true);
			oneMissionTr.GetChild (1).GetChild (0).GetComponent<Image> ().sprite = MainResources._tileSnow1;
			oneMissionTr.GetChild (5).GetComponent<Text> ().text = LocalizationManager.GetTermTranslation ("UI_Mission_Descript5");
			oneMissionTr.GetChild (5).GetComponent<Text> ().font = LocalizationManager.FindAsset (LocalizationManager.GetTermTranslation ("FONT")) as Font;
		} else {
			// With no target missions, the score-only layout is shown with the stage's needScore.
			oneMissionTr.GetChild (0).gameObject.SetActive (true);
			oneMissionTr.GetChild (5).GetComponent<Text> ().text = "Make " + needScore + " Scores.";
		}
	}
	/// <summary>
	/// Opens the start popup for a level, unless the rate-us panel is shown instead. Levels 16–49
	/// and 51 and above can be redirected when the matching rate check passes and the last game
	/// ended with Continue; level 50 never is. For example, level 30 with IsOpenRateUse1 true opens
	/// rate-us and returns without building the popup.
	/// </summary>
	public void OnShowPanelStart(int score, int level){
		if (level > 15 && StaticValues.IsOpenRateUse()) {

			if (level < 50 && StaticValues.IsOpenRateUse1 () &&  StaticValues._endGameType == EndGameType.Continue) {
				Instance.OnShowPanelRateUs (level);
				return;
			}

			if (level > 50 && StaticValues.IsOpenRateUse2 () &&  StaticValues._endGameType == EndGameType.Continue) {
				Instance.OnShowPanelRateUs (level);
				return;
			}
		}

		// Stays true while the popup is open; the close and play handlers clear it.
		StaticValues._isOnStartPanel = true;	

		StaticValues._beforeScore = score;
			
		GameObject panel = GameObject.Instantiate(MapUIObjects.Instance._panelStartObject) as GameObject;
		panel.name = "Panel-Start";
		panel.transform.SetParent(MapUIObjects.Instance._panelsParent);
		panel.transform.localPosition = new Vector3(0, 0, 0);
		panel.transform.rectTransform().sizeDelta = new Vector2(0, 0);
		panel.transform.localScale = new Vector3(1, 1, 1);

		// Child 0 is the popup body and child 1 the friend leaderboard area; the body's child 5
		// holds one button per start item.
		Transform popup = panel.transform.GetChild(0);

		Transform friends = panel.transform.GetChild(1);
		Transform equipitems = popup.GetChild(5);

		popup.GetChild(7).GetChild(0).GetComponent<Text>().text = "LEVEL " + level;

		CheckMission(popup, score);

		// Close handler. Each start item whose marker (child 0) is active has its price added back
		// to coinCount, and the coin text moves from the old total to the new one. For example,
		// selected items priced 300 and 500 with 1000 coins end at 1800, shown from 1000 to 1800.
		popup.GetChild(1).GetComponent<Button>().onClick.AddListener(()=>
		{
			StaticValues._isOnStartPanel = false;
			OnButtonClick();
			int itemCost = 0;
			// Loops over _startItems.Length, so equipitems needs at least that many children.
			for(int i = 0; i < StaticValues._startItems.Length; i++)
			{								
				StaticValues._startItems[i] = false;

				if(equipitems.GetChild(i).GetChild(0).gameObject.activeSelf) {
					StaticValues._user.coinCount += Define.START_ITEM_PRICE[i];
					itemCost += Define.START_ITEM_PRICE[i];
				}

				equipitems.GetChild(i).GetChild(0).gameObject.SetActive(false);
			}
			OnSetCoinText (StaticValues._user.coinCount-itemCost , StaticValues._user.coinCount);
			GameObject.DestroyImmediate (panel);
		});

		// Play handler. It enters the game when unlimited time is still running or at least one
		// heart is left, and otherwise opens the send-or-ask panel. Both game branches run the
		// same steps; the chosen start items stay in StaticValues._startItems.
		popup.GetChild(3).GetComponent<Button>().onClick.AddListener(()=>
		{
			OnButtonClick();
			StaticValues._isOnStartPanel = false;
			if (StaticValues._user.unlimitedTime > StaticValues.nowTime()) {
				for (int i = 0; i < equipitems.childCount; i++) {
					equipitems.GetChild (i).gameObject.SetActive (false);
				}

				StaticValues._endGameType = EndGameType.None;
				GameObject.DestroyImmediate(panel);
				if(StaticValues._user.isSound){
					MapUIObjects.Instance._lobbyBg.Pause ();
				}
				// Passing true completes the camera tweens instead of leaving them halfway, so the
				// camera is settled before the scene change.
				Camera.main.transform.DOKill(true);
				StaticValues.SaveUserData();
				MapUIObjects.Instance._panelSceneFade.SetActive(true);
				// GameScene is loaded additively only after the fade animation finishes, and the
				// car resources are unloaded just before it.
				MapUIObjects.Instance._panelSceneFade.GetComponent<AnimatorCallback>().Play("FadeInOunt", () =>
					{
						CarObject.Instance.UnloadResource();
						SceneManager.LoadScene("GameScene", LoadSceneMode.Additive);
					});
				
			}else if (StaticValues._user.heartCount > 0 ){
				for (int i = 0; i < equipitems.childCount; i++) {
					equipitems.GetChild (i).gameObject.SetActive (false);
				}

				StaticValues._endGameType = EndGameType.None;
				GameObject.DestroyImmediate(panel);
				if(StaticValues._user.isSound){
					MapUIObjects.Instance._lobbyBg.Pause ();
				}
				Camera.main.transform.DOKill(true);
				StaticValues.SaveUserData();
				MapUIObjects.Instance._panelSceneFade.SetActive(true);
				MapUIObjects.Instance._panelSceneFade.GetComponent<AnimatorCallback>().Play("FadeInOunt", () =>
					{
						CarObject.Instance.UnloadResource();
						SceneManager.LoadScene("GameScene", LoadSceneMode.Additive);
					});
			}else{
				OnShowPanelSendOrAsk();
			}
		});

		for(int i = 0; i < equipitems.childCount; i++)
		{
			// Copies the loop variable so that each listener keeps its own item index. Capturing i
			// directly would give every button the final value of i.
			int index = i;

			equipitems.GetChild(i).GetComponent<Button>().onClick.AddListener(()=>
				{
					OnSelectStartItem(equipitems.GetChild(index).GetChild(0), index);
				});
		}

		PlayStartBook();

		// The Facebook login button inside the leaderboard area is shown when not logged in.
		if (!FB.IsLoggedIn) {
			friends.GetChild (0).GetChild (1).gameObject.SetActive (true);
		}

		Transform gridFriendScores = friends.GetChild (0).GetChild (0);
		Transform buttonInvite = friends.GetChild (1);
		Transform buttonFacebook = friends.GetChild (0).GetChild (1);

		buttonInvite.GetComponent<Button>().onClick.AddListener(()=>{
			OnButtonClick();
			OnShowPanelFriend (() => {});
		});
			
		buttonFacebook.GetComponent<Button>().onClick.AddListener(()=>{
			OnButtonClick();
			var perms = new List<string>(){
				"public_profile", "email", "user_friends" 
			};
			// LoadScene is reloaded whatever the login result is.
			FB.LogInWithReadPermissions(perms, (ILoginResult result) => {
				SceneManager.LoadScene ("LoadScene");
			});
		});
			
		// The popup slides to x = 0 over 0.3 s after a 0.15 s delay. The score request starts only
		// when the slide completes.
		popup.DOMoveX(0, 0.3f).SetDelay(0.15f).OnComplete(() =>
			{
				WebManager.Instance.GetStageData (StaticValues._selectedStageNum, (result) => {

					// A destroyed Unity object tests as false. If the popup was closed before the
					// reply arrived, these checks stop the callback before it touches the removed
					// UI.
					if(!gridFriendScores) {
						return;
					}

					gridFriendScores.gameObject.SetActive(true);

					if(!buttonInvite) {
						return;
					}	
				
					buttonInvite.gameObject.SetActive(true);

					if(!buttonFacebook) {
						return;
					}

					buttonFacebook.gameObject.SetActive(false);

					// Rows are removed from the last to the first because DestroyImmediate
					// detaches each child at once, which would shift the indices of a forward
					// loop.
					for(int i = gridFriendScores.childCount-1; i >= 0; i--) {
						gridFriendScores.GetChild(i).gameObject.SetActive(false);
						GameObject.DestroyImmediate(gridFriendScores.GetChild(i).gameObject);
					}

					if(result == null ) {
						return;
					}
					
					bool isLoginUserIn = false;
					for(int i = 0; i < result.Count; i++) {
						bool isLoginUser = false;
						
						GameObject rankList = GameObject.Instantiate(MapUIObjects.Instance._fbRankList, new Vector3(0f, 0f, 0f), Quaternion.identity)as GameObject;
						rankList.transform.SetParent(gridFriendScores);
						rankList.transform.localPosition = new Vector3(0, 0, 0);
						rankList.transform.localScale = new Vector3(1, 1, 1);

						int index = -1;

						// Rows whose Facebook id matches the logged-in user are filled from the
						// login data. Names longer than 10 characters become their first 8 plus
						// "..", so a 12-character name shows as 10 characters.
						if(StaticValues._loginUser.facebookId.CompareTo(result[i]["facebook_id"].str) == 0) {
							string name = DGMisc.DecodeEncodedNonAsciiCharacters(StaticValues._loginUser.facebookName);				
							if(name.Length > 10) {
								name = name.Substring(0, 8)+"..";
							}


							isLoginUser = true;
							isLoginUserIn = true;


							rankList.transform.GetChild(0).GetChild(0).GetComponent<DGPicture>().SetPicture(ImageType.UIImage, StaticValues._loginUser.facebookPicUrl);
							rankList.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = name;
							rankList.transform.GetChild(1).GetChild(3).GetComponent<TextMeshProUGUI>().text = ((int)result[i]["score"].n).ToString("N0");
						}else{
							// Finds the friend with this id and stores the returned score as that
							// friend's score for the selected stage, replacing any earlier value.
							for(int j = 0; j < StaticValues._friends.Count; j++) {
								if(StaticValues._friends[j].facebookId.CompareTo(result[i]["facebook_id"].str) == 0) {

									index = j;

									if(StaticValues._friends[j].stageScores.ContainsKey(StaticValues._selectedStageNum)) {
										StaticValues._friends[j].stageScores[StaticValues._selectedStageNum] = (int)result[i]["score"].n;
									} else {
										StaticValues._friends[j].stageScores.Add(StaticValues._selectedStageNum, (int)result[i]["score"].n);
									}
									break;
								}
							}

							// A row whose id matches neither the user nor a known friend keeps the
							// prefab's default picture, name and score.
							if(index >= 0) {


								rankList.transform.GetChild(0).GetChild(0).GetComponent<DGPicture>().SetPicture(ImageType.UIImage, StaticValues._friends[index].picUrl);

								string name = DGMisc.DecodeEncodedNonAsciiCharacters(StaticValues._friends[index].friendName);				
								if(name.Length > 10) {
									name = name.Substring(0, 8)+"..";
								}
								rankList.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = name;
								rankList.transform.GetChild(1).GetChild(3).GetComponent<TextMeshProUGUI>().text = ((int)result[i]["score"].n).ToString("N0");
							}
						}

						// The medal sprite index is capped at 3. Rows 1 to 3 get medals 0 to 2,
						// and from the fourth row on the medal image is disabled while its label
						// still shows the position, such as "5".
						int rank = i;
						if(rank > 3) {
							rank = 3;
						}

						if(rank == 3) {
							rankList.transform.GetChild(2).GetComponent<Image>().enabled = false;
						}

						rankList.transform.GetChild(2).GetComponent<Image>().sprite = MapUIObjects.Instance._medals[rank];
						rankList.transform.GetChild(2).GetChild(0).GetComponent<TextMeshProUGUI>().text = (i+1).ToString();

						string facebookId = result[i]["facebook_id"].str;

						// Child 3 is the send-heart button and child 4 the sent marker. The user's
						// own row has neither action, and friends already sent a heart show the
						// marker.
						if(isLoginUser) {
							rankList.transform.GetChild(3).gameObject.SetActive(false);
						} else if(index >= 0 && StaticValues._friends[index].isSendHeart){
							rankList.transform.GetChild(3).gameObject.SetActive(false);
							rankList.transform.GetChild(4).gameObject.SetActive(true);
						} else {
							rankList.transform.GetChild(3).gameObject.SetActive(true);
							rankList.transform.GetChild(4).gameObject.SetActive(false);

							// facebookId and index are per-row locals, so each button sends to its
							// own friend. Only a successful send swaps the button for the marker
							// and flags the friend; the failure callback does nothing.
							rankList.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(delegate() {
								JSONObject ids = new JSONObject(JSONObject.Type.OBJECT);
								ids.Add(facebookId);

								WebManager.Instance.SendHeartToFriends(ids, (sendResult) => {
									
									rankList.transform.GetChild(3).gameObject.SetActive(false);
									rankList.transform.GetChild(4).gameObject.SetActive(true);

									if(index >= 0) {
										StaticValues._friends[index].isSendHeart = true;
									}
									
								}, () => {
								});
							});
						}
					}

					// When the user is missing from the results, a row with score 0 and no medal
					// or heart button is added after all others.
					if(!isLoginUserIn) {
						GameObject rankList = GameObject.Instantiate(MapUIObjects.Instance._fbRankList, new Vector3(0f, 0f, 0f), Quaternion.identity)as GameObject;
						rankList.transform.SetParent(gridFriendScores);
						rankList.transform.localPosition = new Vector3(0, 0, 0);
						rankList.transform.localScale = new Vector3(1, 1, 1);
						isLoginUserIn = true;
						
						string name = DGMisc.DecodeEncodedNonAsciiCharacters(StaticValues._loginUser.facebookName);				
						if(name.Length > 10) {
							name = name.Substring(0, 8)+"..";
						}

						rankList.transform.GetChild(0).GetChild(0).GetComponent<DGPicture>().SetPicture(ImageType.UIImage, StaticValues._loginUser.facebookPicUrl);
						rankList.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = name;
						rankList.transform.GetChild(1).GetChild(3).GetComponent<TextMeshProUGUI>().text = "0";

						rankList.transform.GetChild(2).gameObject.SetActive(false);
						rankList.transform.GetChild(3).gameObject.SetActive(false);
					}
				}, ()=>{

				// On request failure the leaderboard and invite are hidden and the login button
				// shown, unless the panel was closed meanwhile.
				if(!gridFriendScores || !buttonInvite || !buttonFacebook) {
					return;
				}
				gridFriendScores.gameObject.SetActive(false);
				buttonInvite.gameObject.SetActive(false);
				buttonFacebook.gameObject.SetActive(true);
			});
		});
	}
	/// <summary>
	/// Opens the mailbox popup. Its close button stops the loading image and destroys the popup, so
	/// a load still running when it closes leaves no spinner behind.
	/// </summary>
	public void OnShowPanelMail(){

		PlayBook();

		GameObject panel = GameObject.Instantiate(MapUIObjects.Instance._panelMailObject) as GameObject;
		panel.transform.SetParent(MapUIObjects.Instance._panelsParent);
		panel.transform.localPosition = new Vector3(0, 0, 0);
		panel.transform.rectTransform().sizeDelta = new Vector2(0, 0);
		panel.transform.localScale = new Vector3(1, 1, 1);

		Transform popup = panel.transform.GetChild(0);

		popup.GetChild(1).GetComponent<Button>().onClick.AddListener(()=>{
			OnButtonClick();

			OnCloseLoadingImage();
			GameObject.DestroyImmediate(panel);
		});

		// Both mail tabs are loaded only with a Facebook login and an internet connection;
		// otherwise the guest view is used.
		if (FB.IsLoggedIn && StaticValues.InternetStatus()) {

			//on loading menu
			OnStartLoadingImage();

			popup.GetChild (2).GetChild (4).gameObject.SetActive (false);

			OnLoadMailTab1(popup);
			OnLoadMailTab2 (popup);

			// The first tab is switched on before any listener is added, so no handler runs here;
			// OnMailTab1 is then called directly at the end of this branch.
			popup.GetChild (2).GetChild (0).GetChild (0).GetComponent<Toggle> ().isOn = true;

			popup.GetChild(2).GetChild(0).GetChild(0).GetComponent<Toggle>().onValueChanged.AddListener((isOn) => 
			{
				OnButtonClick();
				// Each toggle shows or hides its own content panel to match its state and reruns
				// its tab handler, whether it was switched on or off.
				popup.GetChild(2).GetChild(1).gameObject.SetActive(isOn);

				OnMailTab1(popup);
			});
			popup.GetChild(2).GetChild(0).GetChild(1).GetComponent<Toggle>().onValueChanged.AddListener((isOn) => 
			{
				OnButtonClick();
				popup.GetChild(2).GetChild(2).gameObject.SetActive(isOn);

				OnMailTab2 (popup);
			});
			OnMailTab1(popup);
		} else {
			// Guest view: the tab area is hidden and the login panel shown, and a login of any
			// result reloads LoadScene.
			popup.GetChild (2).gameObject.SetActive (false);
			popup.GetChild (3).gameObject.SetActive (true);

			popup.GetChild (3).GetChild (2).GetComponent<Button> ().onClick.AddListener(() => {
				OnButtonClick();
				var perms = new List<string>(){
					"public_profile", "email", "user_friends"
				};
				FB.LogInWithReadPermissions(perms, (ILoginResult result) => {
					SceneManager.LoadScene ("LoadScene");
				});
			});
			OnLoadGuestMailTab (popup);
		}
	}
}
