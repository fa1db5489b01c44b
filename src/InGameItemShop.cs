/*
 * Builds the in-game shop popups and wires their buttons either to spend coins or to run a store
 * purchase for a game item or for coins. showItemPopup creates the buy-items panel, finds its
 * images, buttons and coin label by fixed child positions, fills them for the chosen item and
 * attaches purchase handlers; when the player lacks coins those handlers open OnShowCoinShop.
 * Store purchases go through UnityIap, the receipt is then sent with user details to
 * WebManager.SetPayLog, and the goods are granted only when the reply's status is 0. Every grant
 * updates StaticValues._user, refreshes the matching GameUIObjects counter where an item is
 * bought, and saves the user data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InGameItemShop : MonoBehaviour 
{
	/// <summary>
	/// One sprite per item index; showItemPopup puts _itemSprites[index] on all four item images.
	/// </summary>
	public Sprite[] _itemSprites;
	/// <summary>
	/// Coin label of the most recently opened item popup; the coin-button handlers read this field
	/// at click time, so they animate whichever popup set it last.
	/// </summary>
	private TextMeshProUGUI _userCoin;

	private static InGameItemShop _instance;

	/// <summary>
	/// Reused across calls; showItemPopup overwrites every slot from the newly created panel before
	/// using it.
	/// </summary>
	private Image[] _itemImages = new Image[4];
	private Button[] _coinButtons = new Button[3];
	private Button[] _payButtons = new Button[2];
	
	public static InGameItemShop Instance
	{
		get
		{
			if(!_instance)
			{
				_instance = FindObjectOfType(typeof(InGameItemShop)) as InGameItemShop;
				if(!_instance )
				{
					_instance = new GameObject("InGameItemShop").AddComponent(typeof(InGameItemShop)) as InGameItemShop;
					// Only a newly created instance is passed to DontDestroyOnLoad, so that one
					// persists across scene loads.
					DontDestroyOnLoad(_instance);
				}
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// index picks both the sprite and the offer list, with 0 to 4 mapping to SHOP_GAME_ITEM1_IDS
	/// through SHOP_GAME_ITEM5_IDS, and it also addresses gameItemCount and the UI counter; each
	/// list is read at entries 0, 1 and 2, one per offer row.
	/// </summary>
	public void showItemPopup(int index)
	{
		DGPopup panel = DGPopup.Create<DGPopup>(GameUIObjects.Instance._panelBuyItemsObject, GameUIObjects.Instance._panelsParent, false);
		// A zero sizeDelta and zero position make the popup match its parent's rect when its
		// anchors stretch to the parent's edges.
		panel.transform.rectTransform().sizeDelta = Vector2.zero;
		panel.transform.rectTransform().anchoredPosition = Vector2.zero;

		Transform _itemShop = panel.transform.GetChild(0);

		// The close button hides the loading image, clears StaticValues._isPause and closes this
		// popup.
		_itemShop.GetChild(1).GetComponent<Button>().onClick.AddListener(() => {
			GameUIEvent.Instance.OnButtonClick();
			GameUIEvent.Instance.OnCloseLoadingImage();
			StaticValues._isPause = false;
			panel.Close();
		});
		
		// The prefab must keep this layout: child 2 holds the header image; children 3 to 5 are
		// offer rows with the item image at child 1 and the coin button at child 3; rows 4 and 5
		// also have a paid button at child 4.
		_itemImages[0] = _itemShop.GetChild(2).GetChild(0).GetComponent<Image>();
		_itemImages[1] = _itemShop.GetChild(3).GetChild(1).GetComponent<Image>();
		_itemImages[2] = _itemShop.GetChild(4).GetChild(1).GetComponent<Image>();
		_itemImages[3] = _itemShop.GetChild(5).GetChild(1).GetComponent<Image>();
		
		_coinButtons[0] =  _itemShop.GetChild(3).GetChild(3).GetComponent<Button>();
		_coinButtons[1] =  _itemShop.GetChild(4).GetChild(3).GetComponent<Button>();
		_coinButtons[2] =  _itemShop.GetChild(5).GetChild(3).GetComponent<Button>();
		
		_payButtons[0] =  _itemShop.GetChild(4).GetChild(4).GetComponent<Button>();
		_payButtons[1] =  _itemShop.GetChild(5).GetChild(4).GetComponent<Button>();

		// The coin label sits under the panel's second child, next to the shop body at child 0.
		_userCoin = panel.transform.GetChild(1).GetChild(1).GetComponent<TextMeshProUGUI>();

		for(int i = 0; i < _itemImages.Length; i++)
		{
            _itemImages[i].sprite = _itemSprites[index];
        }
        // N0 formats with group separators and no decimals, so 12345 shows as 12,345 under an
        // English culture.
        _userCoin.text = StaticValues._user.coinCount.ToString("N0");
        List<ShopItem> items = new List<ShopItem>();
		if( index == 0) {
			items = Define.SHOP_GAME_ITEM1_IDS;
		}
		else if( index == 1) {
			items = Define.SHOP_GAME_ITEM2_IDS;
		}
		else if( index == 2) {
			items = Define.SHOP_GAME_ITEM3_IDS;
		}
		else if( index == 3) {
			items = Define.SHOP_GAME_ITEM4_IDS;
		}
		else if( index == 4) {
			items = Define.SHOP_GAME_ITEM5_IDS;
		}

		// RemoveAllListeners clears handlers from an earlier call, so one click cannot charge
		// twice if the same button object is reused.
		_coinButtons[0].onClick.RemoveAllListeners();
		_coinButtons[0].onClick.AddListener(() => {
			// Buying with coins, traced: with 1,000 coins and needCoin 300, the item count rises
			// by quantity and coins drop to 700. The label then animates from 700 + 300 = 1,000
			// down to 700 over 0.5 seconds, rebuilding the start value by adding the price back
			// because the balance is already reduced.
			if(StaticValues._user.coinCount >= items[0].needCoin)
			{
				StaticValues._user.gameItemCount[index] += items[0].quantity;								
				StaticValues._user.coinCount -= items[0].needCoin;

				if(StaticValues._user.coinCount < 0)
				{
					StaticValues._user.coinCount = 0;
				}

				GameUIObjects.Instance._gameItemCount[index].text = StaticValues._user.gameItemCount[index].ToString();
				GameUIObjects.Instance._gameItemCount[index].fontSize = 25;

				// Data is saved only after both the count and the balance have changed, so the
				// saved data holds the whole purchase.
				StaticValues.SaveUserData();
				
				DGSingleton<DGAnimation>.Instance.AnimateNumberTMPro(_userCoin, StaticValues._user.coinCount + items[0].needCoin,
				                                                StaticValues._user.coinCount, 0.5f, "N0");
			}
			else
			{
				// Without enough coins, no purchase happens and the coin shop popup opens instead.
				OnShowCoinShop();
			}
		});
		// Each coin button's first child shows the price from the same list entry its handler
		// charges.
		_coinButtons[0].transform.GetChild(0).GetComponent<Text>().text = items[0].needCoin.ToString("N0");
		

		_coinButtons[1].onClick.RemoveAllListeners();
		_coinButtons[1].onClick.AddListener(() => {
			if(StaticValues._user.coinCount >= items[1].needCoin)
			{
				StaticValues._user.gameItemCount[index] += items[1].quantity;								
				StaticValues._user.coinCount -= items[1].needCoin;

				if(StaticValues._user.coinCount < 0)
				{
					StaticValues._user.coinCount = 0;
				}

				GameUIObjects.Instance._gameItemCount[index].text = StaticValues._user.gameItemCount[index].ToString();
				GameUIObjects.Instance._gameItemCount[index].fontSize = 25;

				StaticValues.SaveUserData();
				
				DGSingleton<DGAnimation>.Instance.AnimateNumberTMPro(_userCoin, StaticValues._user.coinCount + items[1].needCoin,
				                                                StaticValues._user.coinCount, 0.5f, "N0");
			}
			else
			{
				OnShowCoinShop();
			}
		});
		_coinButtons[1].transform.GetChild(0).GetComponent<Text>().text = items[1].needCoin.ToString("N0");
		
		_payButtons[0].onClick.RemoveAllListeners();
		// Paid offer on row 4, buying list entry 1. It does nothing without a connection;
		// otherwise the loading image stays up until the store or the server replies.
		_payButtons[0].onClick.AddListener(() => {
			if(StaticValues.InternetStatus()) {

				GameUIEvent.Instance.OnStartLoadingImage();

				// On a receipt, the server gets the receipt, user id, login id (or an empty string
				// when there is no login user), bundle id, app version and a fixed platform value.
				// The item count grows only when result_packet.status is 0, and every other reply,
				// error or failed purchase just hides the loading image.
				UnityIap.Instance.BuyProductID(items[1].productID, receipt => {
					if (receipt != null) {
						JSONObject data = new JSONObject(JSONObject.Type.OBJECT);
						data.AddField("receipt", receipt);
						data.AddField("user_id", StaticValues._user.userId);
						if (StaticValues._loginUser != null)
							data.AddField("facebook_id", StaticValues._loginUser.facebookId);
						else
							data.AddField("facebook_id", string.Empty);
						data.AddField("bundle_id", Application.bundleIdentifier);
						data.AddField("app_version", Application.version);
						data.AddField("platform", "Google");
				
						WebManager.Instance.SetPayLog(data,
							(result) => {
								if(result != null && result["result_packet"]["status"].n == 0) {
									GameUIEvent.Instance.OnCloseLoadingImage();
									// Unlike the coin path, no coins change here and no animation
									// runs.
									StaticValues._user.gameItemCount[index] += items[1].quantity;								
									GameUIObjects.Instance._gameItemCount[index].text = StaticValues._user.gameItemCount[index].ToString();
									GameUIObjects.Instance._gameItemCount[index].fontSize = 25;
									StaticValues.SaveUserData();
								}
								else {
									GameUIEvent.Instance.OnCloseLoadingImage();
								}
							},
							() => {
								GameUIEvent.Instance.OnCloseLoadingImage();
							});
					} 
					else {
						GameUIEvent.Instance.OnCloseLoadingImage();
					}
				}, 
				() => {
					GameUIEvent.Instance.OnCloseLoadingImage();
				});
			}
		});
		
		// The store price replaces the button text only when UnityIap returns a non-empty string;
		// otherwise the prefab's text stays.
		string price = UnityIap.Instance.GetProductPrice(items[1].productID);
        if (!string.IsNullOrEmpty(price))
		{
			_payButtons[0].transform.GetChild(0).GetComponent<Text>().text = price;
		}
            
		_coinButtons[2].onClick.RemoveAllListeners();
		// Same flow as the first two coin buttons, for list entry 2.
		_coinButtons[2].onClick.AddListener(() => {
			if(StaticValues._user.coinCount >= items[2].needCoin)
			{
				StaticValues._user.gameItemCount[index] += items[2].quantity;								
				StaticValues._user.coinCount -= items[2].needCoin;

				GameUIObjects.Instance._gameItemCount[index].text = StaticValues._user.gameItemCount[index].ToString();
				GameUIObjects.Instance._gameItemCount[index].fontSize = 25;

				if(StaticValues._user.coinCount < 0)
				{
					StaticValues._user.coinCount = 0;
				}

				StaticValues.SaveUserData();
				
				DGSingleton<DGAnimation>.Instance.AnimateNumberTMPro(_userCoin, StaticValues._user.coinCount + items[2].needCoin,
				                                                     StaticValues._user.coinCount, 0.5f, "N0");
			}
			else
			{
				OnShowCoinShop();
			}
		});
		_coinButtons[2].transform.GetChild(0).GetComponent<Text>().text = items[2].needCoin.ToString("N0");
		
		_payButtons[1].onClick.RemoveAllListeners();
		// Mirrors the first paid button, but buys list entry 2's productID.
		_payButtons[1].onClick.AddListener(() => {
			if(StaticValues.InternetStatus()) {

				GameUIEvent.Instance.OnStartLoadingImage();

				UnityIap.Instance.BuyProductID(items[2].productID, receipt => {
					if (receipt != null) {
						JSONObject data = new JSONObject(JSONObject.Type.OBJECT);
						data.AddField("receipt", receipt);
						data.AddField("user_id", StaticValues._user.userId);
						if (StaticValues._loginUser != null)
							data.AddField("facebook_id", StaticValues._loginUser.facebookId);
						else
							data.AddField("facebook_id", string.Empty);
						data.AddField("bundle_id", Application.bundleIdentifier);
						data.AddField("app_version", Application.version);
						data.AddField("platform", "Google");
				
						WebManager.Instance.SetPayLog(data,
							(result) => {
								if(result != null && result["result_packet"]["status"].n == 0) {
									GameUIEvent.Instance.OnCloseLoadingImage();
									StaticValues._user.gameItemCount[index] += items[2].quantity;								
									GameUIObjects.Instance._gameItemCount[index].text = StaticValues._user.gameItemCount[index].ToString();
									GameUIObjects.Instance._gameItemCount[index].fontSize = 25;
									StaticValues.SaveUserData();
								}
								else {
									GameUIEvent.Instance.OnCloseLoadingImage();
								}
							},
							() => {
								GameUIEvent.Instance.OnCloseLoadingImage();
							});
					} 
					else {
						GameUIEvent.Instance.OnCloseLoadingImage();
					}
				}, 
				() => {
					GameUIEvent.Instance.OnCloseLoadingImage();
				});
			}
		});
		
		price = UnityIap.Instance.GetProductPrice(items[2].productID);
        if (!string.IsNullOrEmpty(price))
		{
			_payButtons[1].transform.GetChild(0).GetComponent<Text>().text = price;
		}
	}

	/// <summary>
	/// Opens the coin shop, prices each scroll entry from the store and wires it to buy a coin
	/// pack. Entry i uses Define.SHOP_COIN_IDS[i], so that list needs at least as many entries as
	/// the scroll has children.
	/// </summary>
	public void OnShowCoinShop() 
	{
		DGPopup panel = DGPopup.Create<DGPopup>(GameUIObjects.Instance._panelBuyCoinsObject, GameUIObjects.Instance._panelsParent, false);
		panel.transform.rectTransform().sizeDelta = Vector2.zero;
		panel.transform.rectTransform().anchoredPosition = Vector2.zero;

		Transform _coinShop = panel.transform.GetChild(0);
		Transform _topBg = panel.transform.GetChild(1);

		// This close button behaves the same way as the one on the item popup.
		_coinShop.GetChild(1).GetComponent<Button>().onClick.AddListener(() => {
			GameUIEvent.Instance.OnButtonClick();
			GameUIEvent.Instance.OnCloseLoadingImage();
			StaticValues._isPause = false;
			panel.Close();
		});

		TextMeshProUGUI userCoin = _topBg.GetChild(1).GetComponent<TextMeshProUGUI>();

		userCoin.text = StaticValues._user.coinCount.ToString("N0");

		// Scroll content path inside the shop body: child 2, then its first child, then that
		// child's first child.
		Transform _scroll = _coinShop.GetChild(2).GetChild(0).GetChild(0);

		for (int i = 0; i < _scroll.childCount; i++)
		{
			// Copied on each pass so every click handler keeps its own entry index instead of
			// sharing the loop variable, which a C# for loop reuses.
			int id_index = i;
			
			string price = UnityIap.Instance.GetProductPrice(Define.SHOP_COIN_IDS[id_index].productID);
            
			if (!string.IsNullOrEmpty(price))
			{
				_scroll.GetChild(i).GetChild(0).GetChild(0).GetComponent<Text>().text = price;
			}
			
			_scroll.GetChild(i).GetChild(0).GetComponent<Button>().onClick.AddListener(() => {
				
				if(StaticValues.InternetStatus()) {

					GameUIEvent.Instance.OnStartLoadingImage();

					UnityIap.Instance.BuyProductID(Define.SHOP_COIN_IDS[id_index].productID, receipt => {
						if (receipt != null) {
							JSONObject data = new JSONObject(JSONObject.Type.OBJECT);
							data.AddField("receipt", receipt);
							data.AddField("user_id", StaticValues._user.userId);
							if (StaticValues._loginUser != null)
								data.AddField("facebook_id", StaticValues._loginUser.facebookId);
							else
								data.AddField("facebook_id", string.Empty);
							data.AddField("bundle_id", Application.bundleIdentifier);
							data.AddField("app_version", Application.version);
							data.AddField("platform", "Google");
					
							Debug.Log("receipt : " + receipt);
							WebManager.Instance.SetPayLog(data,
								(result) => {
									if(result != null && result["result_packet"]["status"].n == 0) {
										GameUIEvent.Instance.OnCloseLoadingImage();
										// Coins are added only after the server reports status 0.
										// The animation starts from the new balance minus the pack
										// size, so 700 coins plus a 500 pack counts up from 700 to
										// 1,200.
										StaticValues._user.coinCount += Define.SHOP_COIN_IDS[id_index].quantity;
										StaticValues.SaveUserData();

										DGSingleton<DGAnimation>.Instance.AnimateNumberTMPro( userCoin, StaticValues._user.coinCount - Define.SHOP_COIN_IDS[id_index].quantity,
										                                                     	StaticValues._user.coinCount, 0.5f, "N0");
									}
									else {
										GameUIEvent.Instance.OnCloseLoadingImage();
									}
								},
								() => {
									GameUIEvent.Instance.OnCloseLoadingImage();
								});
						} 
						else {
							GameUIEvent.Instance.OnCloseLoadingImage();
						}
					}, 
					() => {
						GameUIEvent.Instance.OnCloseLoadingImage();
						Debug.Log("purchase error");
					});
				}
			});
		}
	}
}
