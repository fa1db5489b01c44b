/*
 * Drives one numbered stage button on the map. The GameObject name gives the stage number.
 * SettingStar compares that number with the cleared stages in StaticValues to choose stars,
 * sprites and the current-level markers, and enables only cleared stages and the next one. A click
 * plays a punch, then records the selected stage and its failed-play count in StaticValues and
 * asks MapUIEvent to show the start panel. OnShowEffect turns on the particle inside the marker
 * that SettingStar created.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class MapButton : MonoBehaviour
{
    public TextMeshProUGUI _buttonTextMesh;
    public GameObject _currentParticle;
    public GameObject _currentLevel;
    int _stageNum;
    public Sprite[] _topButtons;
    public Sprite[] _bottomButtons;
    public Image _topImage;
    public Image _bottomImage;
    public GameObject [] _stars;

    // Use this for initialization
    void Start()
    {
        SettingStar();
        GetComponent<Button>().onClick.AddListener(() =>
        {

            // Passing true completes a running punch before a new one starts, so rapid clicks
            // return to the resting scale.
            transform.DOKill(true);
            transform.DOPunchScale(new Vector3(.15f, .15f), 0.5f, 8, 1f);
            // The relative move of zero only acts as a 0.1 s delay before the selection logic
            // runs.
            transform.DOMoveX(0, .1f, false).SetRelative().OnComplete(()=>{
                if(StaticValues._isOnStartPanel || MapUIObjects.Instance._panelsParent.childCount>0) return;
                StaticValues._selectedStageNum = _stageNum;
                StaticValues._selectedMapButton = this;
                int totalStage = _stageNum;
                if(_stageNum <= StaticValues._stages.Count){
                    // _stageFailedCount is indexed by stage number minus one, and stages past its
                    // end get zero.
                    if(StaticValues._stageFailedCount.Count >= _stageNum)
                        StaticValues._playCount = StaticValues._stageFailedCount[_stageNum-1];
                    else
                        StaticValues._playCount = 0;
                    MapUIEvent.Instance.OnShowPanelStart((StaticValues._stages[_stageNum-1]).bestScore, totalStage);

                } else {
                    MapUIEvent.Instance.OnShowPanelStart(0, totalStage);
                    StaticValues._playCount = 0;
                }
            });
        });
    }

    public void SettingStar(){
        if(StaticValues._stages == null) return;
        int count = StaticValues._stages.Count;

		// A last stage that opens a block of thirty but has no stars does not count as cleared.
		// For example, 31 entries whose last has zero stars give a count of 30, so button 31
		// becomes current and button 32 is disabled.
		if (StaticValues._stages.Count > 0 && (StaticValues._stages.Count - 1) % 30 == 0 && StaticValues._stages [StaticValues._stages.Count-1].getStars == 0)
			count--;

		// The object's name must be the stage number's digits, or int.Parse throws.
		_stageNum = int.Parse(gameObject.name);
		_buttonTextMesh.SetText(gameObject.name);

		if(count>= _stageNum){
			for (int i = 0; i < 3; i++) {
				if (StaticValues._stages[_stageNum - 1].getStars >= i + 1) 
					_stars [i].gameObject.SetActive (true);
			}
			// The sprite index is the star count plus one, so _topButtons needs four entries for
			// three stars.
			_topImage.sprite = _topButtons[(StaticValues._stages[_stageNum-1]).getStars + 1];
			_bottomImage.sprite = _bottomButtons[1];
		}

        // Removing markers left by an earlier call lets SettingStar run again without stacking
        // copies.
        if(transform.GetChild(0).name.CompareTo("BottomCircle") == 0)
            DestroyImmediate(transform.GetChild(0).gameObject);

        if(_topImage.transform.childCount > 0)
            DestroyImmediate(_topImage.transform.GetChild(0).gameObject);

        if(count+1==_stageNum){
            var bottomCircle = Instantiate(_currentLevel);
            var topCircle = Instantiate(_currentParticle);
            bottomCircle.transform.SetParent(this.transform);
            bottomCircle.transform.SetAsFirstSibling();
            bottomCircle.transform.rectTransform().anchoredPosition = new Vector2(0, -5);
            bottomCircle.transform.localScale = new Vector3(1,1,1);
            bottomCircle.name = "BottomCircle";

            topCircle.transform.SetParent(_topImage.transform);
            topCircle.transform.rectTransform().anchoredPosition = new Vector2(0, 0);
            topCircle.transform.localScale = new Vector3(1,1,1);
            _topImage.sprite = _topButtons[1];
            _bottomImage.sprite = _bottomButtons[1];
            
            
        }
        // Only cleared stages and the next one stay clickable.
        if(count+1<_stageNum) GetComponent<Button>().enabled = false;
        else GetComponent<Button>().enabled = true;
    }

    /// <summary>
    /// This expects the marker SettingStar placed under the top image to have the effect as its
    /// first child.
    /// </summary>
    public void OnShowEffect(){
        if(_topImage.transform.childCount > 0){
            _topImage.transform.GetChild(0).GetChild(0).gameObject.SetActive(true); //In particle
        }
    }
}
