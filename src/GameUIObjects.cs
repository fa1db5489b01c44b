/*
 * Holds the game screen's panels, popups, texts, sprites and cameras, assigned in the Unity
 * Inspector, and makes them reachable through one lazily found instance so other scripts, such as
 * the item shop, need no references of their own. The accessor first searches the scene for an
 * existing component. Only when none is found does it create an empty "UILayer" object carrying
 * the component, and every field on that created instance is left unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUIObjects : MonoBehaviour
{
	/// <summary>
	/// Cached instance. Unity's overloaded bool check treats a destroyed component as missing, so a
	/// fresh lookup runs after the scene that held it unloads.
	/// </summary>
	private static GameUIObjects _instance;
	
	public static GameUIObjects Instance
    {
		get{
				if(!_instance)
				{
					_instance = FindObjectOfType(typeof(GameUIObjects)) as GameUIObjects;
					if(!_instance ){
						_instance = new GameObject("UILayer").AddComponent(typeof(GameUIObjects)) as GameUIObjects;		
					}
				}
				return _instance;
			}
		}
	
	/// <summary>
	/// Parent under which the item shop creates both its buy-items and buy-coins popups.
	/// </summary>
	public Transform _panelsParent;
	
	public GameObject _panelSuccessObject;
	public GameObject _panelGameOverObject;
	public GameObject _panelExtraMoveObject;
	public GameObject _panelTryAgainObject;
	public GameObject _panelEmptyHeartObject;
	public GameObject _panelPauseObject;
	public GameObject _panelRankChangeObject;
	public GameObject _panelSelectItemObject;
	public GameObject _panelBuyItemsObject;
	public GameObject _panelBuyCoinsObject;
	public GameObject _panelX2BonusObject;
	public GameObject _loadingImage;
	public GameObject _panelSceneFade;
	public GameObject _panelReward;
	public GameObject _panelUseItem;
	
	public Camera _mainCamera;
	
	public BlockController _blockController;
	
	public GameObject[] _tutorialImages;
	public GameObject[] _tutorialItem;
	
	public Camera _gameMainCamera;
	public GameObject _missionImage;
	public Transform _missionBlocks;
	public GameObject _lastStarImage;
	public Transform _lastParticles;
	public GameObject _starLight;
	public GameObject _starBig;
	public GameObject _panelGoal;
	public RectTransform _popupGoal;
	public GameObject _characterGameSuccess;
	public GameObject _panelShuffling;
	public Image _shuffleStuff;
	
	public GameObject _panelBonusTime;
	public GameObject _textBonusTime;
	public GameObject _particleBonus;

	public Transform _imageMove05;
	public Transform _imageMoves;
	public Transform _imageMoveBgRed;
	
	public GameObject _panelGame;
	public GameObject _panelLoading;
	public Transform _loadingProgress;

	public Image _gameBg;
	public Sprite[] _gameBgs;
	public Text _turnCountText;
	public Text _scoreText;
	public Text _stageText;
	
	public Transform _missionBg;
	public Transform _moveImage;
	public Transform _scoreImage;

	public Sprite[] _moveNums;
	public Sprite[] _move5Nums;
	public Sprite[] _scoreNums;

	public Sprite _selecteBtn;
	public GameObject[] _selectedBtns;

	public GameObject _itemDescriptBg;
	public Text _itemName;
	public Text _itemDescriptText;

	public Transform _scoreBar;
	public Transform _stars;


	
	public GameObject _friendList;
	public GameObject _gridFriendScores;
	public GameObject _fbRankList;
	
	public Image _more5Move;

	public GameObject _startItemImage;
	public Sprite[] _startItemImages;
	public GameObject[] _selectedStartItems;
	
	public TMPro.TextMeshProUGUI[] _selectedStartItemsCount;
	
	/// <summary>
	/// Indexed by the same item index as StaticValues._user.gameItemCount; the shop rewrites the
	/// matching entry here after every purchase of that item.
	/// </summary>
	public Text[] _gameItemCount;
	public GameObject _item2Btns;
	
	public Transform _comboTextParent;
	public GameObject[] _comboTexts;
}
