/*
 * Runs one round of a block-matching level from a scene object. On start it clears the shared
 * StaticValues flags, destroys leftover blocks, rebuilds the tiles and zeroes the mission
 * counters. After a one-second pause it animates the mission panel, and four seconds later it
 * starts the board. Each frame it copies the moves left and the score into text fields, and it
 * ends the round once the success check passes or the moves run out. Energy on Static.Instance is
 * spent when play starts and given back when a mission completes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class Game : MonoBehaviour {

	public MainScript mainScript;
	public BlockController _blockController;

	public Text txtMoveLeft;
	public Text txtScore;

	public Text _logText;
	public GameObject missionInfoPanel;
	public GameObject missionFailPanel;

	private bool _isGameFinish;

	private List<BlockCover> _tempBlocks = new List<BlockCover>();

	void Awake () {
		// As in the editor: the board's art is loaded before any block is made, and play runs on a fresh UserData.
		MainScript.Instance.SetMainResource ();
		StaticValues._user = new UserData ();
	}

	// Use this for initialization
	void Start () {
		DOTween.Init ();
		OnReset ();
		// This must run after OnReset, whose InitMapInfo sets the limit to 30, so the round begins
		// with 20 moves.
		StaticValues._turnCountLimit = 20;

		Sequence s = DOTween.Sequence ();

		s.AppendInterval (1f);
		s.AppendCallback (() => {
			ShowMissionInfo ();
		});

		// The info panel runs 0.5 + 2 + 0.5 + 0.25 = 3.25 s from t = 1 s and is hidden by 4.25 s,
		// before StartGame fires at t = 5 s.
		s.AppendInterval (4f);
		s.AppendCallback (() => {
			StartGame();
		});

		s.Play ();
	}
	
	// Update is called once per frame
	void Update () {
		
		if (Input.GetKeyDown(KeyCode.Escape))    // are we pressing Escape?
		{
			Application.Quit();               // then cause the application to quit.
		}

		// Once either outcome sets _isGameFinish, these checks stop, so MissionComplete and
		// MissionFailed each run at most once per round rather than every frame.
		if (!_isGameFinish) {
			txtMoveLeft.text = StaticValues._turnCountLimit.ToString ();
			txtScore.text = StaticValues._currentScore.ToString ();

			if (StaticValues.CheckConditionSuccess ()) {
				MissionComplete ();
			}
			else if (StaticValues._turnCountLimit <= 0) {
				// This branch is reached only when no moves are left, and the round is failed
				// unless the success check passes.
				if (StaticValues.CheckConditionSuccess ()) {
					MissionComplete ();
				} else {
					MissionFailed ();
				}
			}
		}

	}

	void StartGame()
	{
		Static.Instance.Energy -= 1;

		// _isStart is raised only on the change from not running to running.
		if (!StaticValues._isRunning) {
			StaticValues._isStart = true;
		}
		StaticValues._isRunning = true;
		StaticValues._selectedItemNum = BlockType.None;
		_blockController.StartGame ();
	}

	void Shuffle()
	{
		// A shuffle is requested by flag only while none is in progress.
		if (!StaticValues._isShuffling) {
			StaticValues._isShuffle = true;
		}
	}

	void MissionComplete()
	{
		_isGameFinish = true;
		Static.Instance.Energy += 1;
	}

	void MissionFailed()
	{
		_isGameFinish = true;
		// The background starts with zero height and grows to full size in 0.5 s. The panel is
		// activated first so that the growth can be seen.
		RectTransform rt = missionFailPanel.transform.FindChild ("Image - Background").GetComponent <RectTransform>();

		rt.localScale = new Vector3 (1, 0, 1);

		Sequence s = DOTween.Sequence ();

		s.AppendCallback (() => {
			missionFailPanel.SetActive (true);
		});

		s.Append(rt.DOScale (Vector3.one, 0.5f));

		s.Play ();
	}

	public void BuyMoves()
	{
	}

	public void EndGame()
	{
	}

	void ShowMissionInfo()
	{
		RectTransform rt = missionInfoPanel.transform.FindChild ("Image - Background").GetComponent <RectTransform>();

		rt.localScale = new Vector3 (1, 0, 1);

		Sequence s = DOTween.Sequence ();

		s.AppendCallback (() => {
			missionInfoPanel.SetActive (true);
		});

		s.Append(rt.DOScale (Vector3.one, 0.5f));

		s.AppendInterval (2f);

		// The background shrinks back to zero height and the panel is deactivated 0.25 s later.
		s.Append (rt.DOScale (new Vector3(1, 0, 1), 0.5f))
		.AppendInterval(0.25f);

		s.AppendCallback (() => {
			missionInfoPanel.SetActive (false);
		});


		s.Play ();
	}

	public void OnChangeGravity(int type)
	{
		// Codes map as 1 to Bottom, 2 to Left and 3 to Right. Any other value, such as 0 or 7,
		// gives Top.
		if (type == 1) {
			mainScript._gravityType = GravityType.Bottom;
		}
		else if(type == 2)
		{
			mainScript._gravityType = GravityType.Left;
		}
		else if (type == 3)
		{
			mainScript._gravityType = GravityType.Right;
		}
		else
		{
			mainScript._gravityType = GravityType.Top;
		}
	}

	public void OnReset()
	{
		StaticValues._isStart = false;
		StaticValues._isRunning = false;
		StaticValues._isSwapping = false;

		StaticValues._isShuffle = false;
		StaticValues._isShuffling = false;

		StaticValues._isRemoving = false;
		StaticValues._isCheckingMatch = false;
		StaticValues._isBreakTime = false;

		StaticValues._isAllStop = false;
		StaticValues._moveTurn = 0;

		StaticValues._isSpreadTime = false;

		// Leftover blocks from both this list and the shared StaticValues list are destroyed, and
		// null entries are skipped.
		for (int iTemp = 0; iTemp < _tempBlocks.Count; ++iTemp) {
			if (_tempBlocks [iTemp] != null) {
				GameObject.DestroyImmediate (_tempBlocks [iTemp].gameObject);
			}
		}
		for (int jTemp = 0; jTemp < StaticValues._tempBlocks.Count; ++jTemp) {
			if (StaticValues._tempBlocks [jTemp] != null) {
				GameObject.DestroyImmediate (StaticValues._tempBlocks [jTemp].gameObject);
			}
		}
		_tempBlocks.Clear ();

		// The tiles are rebuilt before the counters below are reset.
		_blockController.OnCreateTiles ();

		InitMapInfo ();
	}

	public void InitMapInfo()
	{
		for (int iIndex = 0; iIndex < StaticValues._rescueCount.Length; ++iIndex) {
			StaticValues._rescueCount [iIndex] = 0;
		}
		for (int iIndex = 0; iIndex < StaticValues._fillBlockCount.Length; ++iIndex) {
			StaticValues._fillBlockCount [iIndex] = 0;
		}
		for (int iIndex = 0; iIndex < StaticValues._breakObsCount.Length; ++iIndex) {
			StaticValues._breakObsCount [iIndex] = 0;
		}
		for (int iIndex = 0; iIndex < StaticValues._ingredientCount.Length; ++iIndex) {
			StaticValues._ingredientCount [iIndex] = 0;
		}
		for (int iIndex = 0; iIndex < StaticValues._saveBreakObsCount.Length; ++iIndex) {
			StaticValues._saveBreakObsCount [iIndex] = false;
		}

		// Start overrides this value with 20 right after OnReset returns.
		StaticValues._turnCountLimit = 30;

		StaticValues._makeScore = 0;
		StaticValues._currentScore = 0;
		StaticValues._tileCount = 0;
		StaticValues._blockCount = 6;
		StaticValues._blockLineCount = 9;

		StaticValues._mapCount = 1;
		StaticValues._isScore = false;
		StaticValues._isDelivery = false;
		StaticValues._isBreakObs = false;
		StaticValues._isFillBlock = false;
		StaticValues._isRescue = false;

		StaticValues._isMoveRoom = false;
	}
}
