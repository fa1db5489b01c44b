using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

/// <summary>
/// The game screen's handler: the move, score and goal counters, the goal popup, the start items,
/// and the panels that end a stage and take the player back to the map.
/// </summary>
public class GameUIEvent : MonoBehaviour
{
	private static GameUIEvent _instance;

	public static GameUIEvent Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(GameUIEvent)) as GameUIEvent;
				if (!_instance)
				{
					_instance = new GameObject("UILayer").AddComponent(typeof(GameUIEvent)) as GameUIEvent;
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// A new stage starts from nothing: the play-state flags, score, stars, moves, goals and the board's lists.
	/// </summary>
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
		StaticValues._isSpreadTime = false;
		StaticValues._currentScore = 0;
		StaticValues._currentStar = 0;
		StaticValues._moveTurn = 0;
		StaticValues._comboCount = 0;
		StaticValues._tileCount = 0;
		StaticValues._isScore = false;
		StaticValues._isBreakObs = false;
		StaticValues._isFillBlock = false;
		StaticValues._isDelivery = false;
		StaticValues._isRescue = false;
		StaticValues._isOnTile = false;
		StaticValues._isMadeIngredient = false;
		System.Array.Clear(StaticValues._saveBreakObsCount, 0, StaticValues._saveBreakObsCount.Length);
		System.Array.Clear(StaticValues._breakObsCount, 0, StaticValues._breakObsCount.Length);
		System.Array.Clear(StaticValues._fillBlockCount, 0, StaticValues._fillBlockCount.Length);
		System.Array.Clear(StaticValues._ingredientCount, 0, StaticValues._ingredientCount.Length);
		System.Array.Clear(StaticValues._madeIngredientCount, 0, StaticValues._madeIngredientCount.Length);
		System.Array.Clear(StaticValues._rescueCount, 0, StaticValues._rescueCount.Length);
		StaticValues._warpTile1.Clear();
		StaticValues._warpTile2.Clear();
		StaticValues._tempBlocks.Clear();
		GameController.Instance.breakObsIndex.Clear();
		GameController.Instance.deliveryIndex.Clear();
		GameController.Instance.fillBlockIndex.Clear();
		OnSetScoreText(0);
	}

	public void OnSetMoveText(int moves)
	{
		GameUIObjects.Instance._turnCountText.text = moves.ToString();
	}

	/// <summary>
	/// Shows the score and the stars it has reached on the score bar.
	/// </summary>
	public void OnSetScoreText(int score)
	{
		GameUIObjects.Instance._scoreText.text = score.ToString("N0");
		int[] needs = { StaticValues._makeScore, StaticValues._makeScore2, StaticValues._makeScore3 };
		for (int i = 0; i < 3; i++)
		{
			GameUIObjects.Instance._stars.GetChild(i).GetChild(0).gameObject.SetActive(needs[i] > 0 && score >= needs[i]);
		}
	}

	/// <summary>
	/// A goal piece was taken: its counter on the goal panel shows what is left.
	/// </summary>
	public void OnMissionAnimation(Sprite sprite, Vector3 position, Vector3 scale, int count)
	{
		foreach (Transform layout in GameUIObjects.Instance._missionBg)
		{
			if (!layout.gameObject.activeSelf)
				continue;
			foreach (Transform icon in layout)
			{
				Image image = icon.GetComponent<Image>();
				if (image != null && image.sprite == sprite && icon.childCount > 0)
					icon.GetChild(0).GetComponent<Text>().text = Mathf.Max(count, 0).ToString();
			}
		}
	}

	/// <summary>
	/// The obstacle counters after obstacles spread or broke, once their animation has played.
	/// </summary>
	public void OnCheckMission(float delay)
	{
		DOVirtual.DelayedCall(delay, () =>
		{
			var indexes = GameController.Instance.breakObsIndex;
			if (!StaticValues._isBreakObs || indexes.Count == 0)
				return;
			Transform layout = GameUIObjects.Instance._missionBg.GetChild(indexes.Count);
			for (int k = 0; k < indexes.Count && k < 4; k++)
				layout.GetChild(k).GetChild(0).GetComponent<Text>().text = StaticValues._breakObsCount[indexes[k]].ToString();
		}, false);
	}

	/// <summary>
	/// The goal popup, then play starts.
	/// </summary>
	public void OnShowGameGoal()
	{
		GameUIObjects.Instance._panelGoal.SetActive(true);
		GameUIObjects.Instance._popupGoal.localScale = Vector3.zero;
		Sequence seq = DOTween.Sequence();
		seq.Append(GameUIObjects.Instance._popupGoal.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack));
		seq.AppendInterval(1.2f);
		seq.AppendCallback(() =>
		{
			GameUIObjects.Instance._panelGoal.SetActive(false);
			StaticValues._isRunning = true;
		});
	}

	/// <summary>
	/// The chosen start items are used on the board one after another (the first gives 5 more moves, the others
	/// put special pieces on the board), then the goal popup shows.
	/// </summary>
	public void OnShowUseStartItem()
	{
		float delay = 0.3f;
		bool isFirst = true;
		for (int i = 0; i < StaticValues._startItems.Length; i++)
		{
			if (!StaticValues._startItems[i])
				continue;
			delay = BlockController.Instance.UseStartItem(i, delay, isFirst);
			isFirst = false;
			StaticValues._startItems[i] = false;
		}
		DOVirtual.DelayedCall(delay + 0.3f, OnShowGameGoal, false);
	}

	// The item slots, in the order of _user.gameItemCount.
	static readonly BlockType[] _items = { BlockType.ItemHammer, BlockType.ItemWLine, BlockType.ItemHLine, BlockType.ItemSwitch, BlockType.ItemCrossBomb };
	int _selectedItem = -1;

	/// <summary>
	/// An item slot is tapped: with items left it is chosen (tapped again, put back), so the next tap on the
	/// board uses it; with none left the item shop opens.
	/// </summary>
	public void OnSelectItem(int index)
	{
		if (!StaticValues._isRunning || StaticValues._isCheckingMatch || StaticValues._isUsingItem)
			return;
		OnButtonClick();
		if (StaticValues._user.gameItemCount[index] <= 0)
		{
			InGameItemShop.Instance.showItemPopup(index);
			return;
		}
		bool isSame = _selectedItem == index;
		ShowSelected(-1);
		if (!isSame)
			ShowSelected(index);
	}

	void ShowSelected(int index)
	{
		_selectedItem = index;
		StaticValues._selectedItemNum = index < 0 ? BlockType.None : _items[index];
		for (int i = 0; i < GameUIObjects.Instance._selectedBtns.Length; i++)
			GameUIObjects.Instance._selectedBtns[i].SetActive(i == index);
		GameUIObjects.Instance._itemDescriptBg.SetActive(index >= 0);
		if (index >= 0)
			GameUIObjects.Instance._itemName.text = Define.SHOP_GAME_ITEM_IDS[index].productName;
	}

	/// <summary>
	/// The chosen item was used on the board: one fewer is left, saved, and no item is chosen.
	/// </summary>
	public void OnCancelItem(int index)
	{
		StaticValues._isUsingItem = false;
		if (_selectedItem >= 0 && StaticValues._user.gameItemCount[_selectedItem] > 0)
			StaticValues._user.gameItemCount[_selectedItem]--;
		ShowSelected(-1);
		for (int i = 0; i < StaticValues._gameItemCount; i++)
		{
			int count = StaticValues._user.gameItemCount[i];
			GameUIObjects.Instance._gameItemCount[i].text = count > 0 ? count.ToString() : "+";
		}
		StaticValues.SaveUserData();
	}

	public void OnCloseTutorial()
	{
		StaticValues._isTutorial = false;
		foreach (GameObject image in GameUIObjects.Instance._tutorialImages)
			image.SetActive(false);
	}

	public void OnButtonClick()
	{
		if (StaticValues._user != null && StaticValues._user.isEffect)
			SoundResource.Instance.PlayButtonClick();
	}

	public void OnStartLoadingImage()
	{
		GameUIObjects.Instance._loadingImage.SetActive(true);
	}

	public void OnCloseLoadingImage()
	{
		GameUIObjects.Instance._loadingImage.SetActive(false);
	}

	/// <summary>
	/// The stage is cleared: the records are saved and the result panel shows; Continue goes back to the map.
	/// </summary>
	public void OnShowPanelRankChange()
	{
		StaticValues._isRunning = false;
		UserData user = StaticValues._user;
		user.preStageNum = user.stageNum;
		if (StaticValues._selectedStageNum >= user.stageNum)
		{
			// As the server's stages are read at log-in: an area's last stage stays current, in the next
			// area's theme, until that area is opened (OpenMap).
			int cleared = StaticValues._stages.Count;
			bool areaEnd = cleared % 30 == 0;
			user.stageNum = areaEnd ? cleared : Mathf.Min(cleared + 1, StaticValues._maxMapIndex);
			user.themeId = areaEnd ? user.stageNum / 30 : (user.stageNum - 1) / 30;
		}
		StaticValues.SaveUserData();
		StaticValues.SaveUserMapData();
		WebManager.Instance.SaveUserMapLevel();
		WebManager.Instance.SaveUserMapLevelData(StaticValues._selectedStageNum, StaticValues._currentScore, true);

		Transform popup = ShowPanel(GameUIObjects.Instance._panelSuccessObject);
		for (int i = 0; i < 3; i++)
			popup.GetChild(2).GetChild(i).gameObject.SetActive(StaticValues._currentStar > i);
		popup.GetChild(3).GetComponent<Text>().text = StaticValues._currentScore.ToString("N0");
		popup.GetChild(4).GetComponent<Button>().onClick.AddListener(() => EndStage(EndGameType.Continue));
	}

	/// <summary>
	/// The moves ran out: a heart is lost; retry plays again while a heart is left, else the map opens the shop.
	/// </summary>
	public void OnShowPanelGameOver()
	{
		StaticValues._isRunning = false;
		UserData user = StaticValues._user;
		long now = StaticValues.nowTime();
		if (user.unlimitedTime <= now)
		{
			// heartTime is when the hearts are full again, so a lost heart puts it one refill later.
			user.heartTime = (int)System.Math.Max(user.heartTime, now) + StaticValues._refillTime;
			user.heartCount = Mathf.Max(user.heartCount - 1, 0);
		}
		int index = StaticValues._selectedStageNum - 1;
		if (index >= 0 && index < StaticValues._stageFailedCount.Count)
			StaticValues._stageFailedCount[index]++;
		StaticValues.SaveUserData();
		WebManager.Instance.SaveUserMapLevelData(StaticValues._selectedStageNum, StaticValues._currentScore, false);

		bool hasHeart = user.heartCount > 0 || user.unlimitedTime > now;
		Transform popup = ShowPanel(GameUIObjects.Instance._panelGameOverObject);
		popup.GetChild(2).GetComponent<Text>().text = StaticValues._currentScore.ToString("N0");
		popup.GetChild(3).GetComponent<Button>().onClick.AddListener(() => EndStage(hasHeart ? EndGameType.Retry : EndGameType.EmptyHeart));
		popup.GetChild(4).GetComponent<Button>().onClick.AddListener(() => EndStage(hasHeart ? EndGameType.GoToMap : EndGameType.EmptyHeart));
	}

	Transform ShowPanel(GameObject prefab)
	{
		GameObject panel = Instantiate(prefab);
		panel.transform.SetParent(GameUIObjects.Instance._panelsParent);
		panel.transform.localPosition = Vector3.zero;
		panel.transform.localScale = Vector3.one;
		return panel.transform.GetChild(0);
	}

	/// <summary>
	/// Leaves the stage: a retry plays it again; otherwise the game scene goes and the map shows again.
	/// </summary>
	public void EndStage(EndGameType type)
	{
		OnButtonClick();
		StaticValues._endGameType = type;
		BlockController.Instance.KillAllSequence();
		if (type == EndGameType.Retry)
		{
			SceneManager.UnloadSceneAsync("GameScene").completed += op => SceneManager.LoadScene("GameScene", LoadSceneMode.Additive);
			return;
		}
		SceneManager.UnloadSceneAsync("GameScene").completed += op =>
		{
			MapUIEvent.Instance.SetActiveParent(true);
			MapUIEvent.Instance.AddEasyTouch(MapUIObjects.Instance._mainCamera);
			SceneManager.SetActiveScene(SceneManager.GetSceneByName("MapScene"));
			if (StaticValues._user.isSound)
				MapUIObjects.Instance._lobbyBg.Play();
			CarObject.Instance.MoveCar();
		};
	}
}
