/*
 * Places the player's car marker and a stage arrow on a vertically scrolled map, and keeps the
 * scroll panel centred on the current stage. The map is a set of theme pages under _mapRoad, and
 * each page keeps 30 stage buttons under its first child. Stage n maps to page (n-1)/30 and slot
 * (n-1)%30, so stage 31 is page 1, slot 0. Start and InitCar snap the car and arrow into place,
 * while MoveCar and MoveNextTheme compare the user's preStageNum with stageNum and pass the move
 * to MoveToNextMap, which animates the car and then opens a panel. Progress is shared through
 * StaticValues, and each mover writes stageNum into preStageNum and saves before its animation
 * ends, so a repeated call finds nothing left to move.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Facebook.Unity;

public class CarObject : MonoBehaviour
{
    #region Variables - Structure

    /// <summary>
    /// Cached instance handed out by Instance and filled on first access.
    /// </summary>
    private static CarObject _instance = null;
    /// <summary>
    /// Parent of the theme pages, laid out by its GridLayoutGroup, whose cell height is added once
    /// per page when a stage's local position is turned into a scroll offset. On each page, the
    /// first child's last child holds the Locker pieces.
    /// </summary>
    public Transform _mapRoad = null;
    /// <summary>
    /// Arrow marker that is reparented to whichever page holds its target and placed 75 units above
    /// that stage.
    /// </summary>
    public Transform _mapArrow = null;

    /// <summary>
    /// Last scroll target computed by any positioning method: the page index times the cell height,
    /// plus the stage's y, minus half the visible height. The scroll panel is always given its
    /// negation.
    /// </summary>
    private float _stagePos = 0;
    #endregion Variables

    #region Unity Event - Structure

    // Use this for initialization
    void Start()
    {
        // Current Stage Setting ( 시작 할 지역 설정 )
        int theme = 0;
        int index = 0;
        // Without a loaded user the defaults stay at page 0, slot 0, which is stage 1.
        if (StaticValues._user != null)
        {
            // Because stageNum is 1-based, subtracting one keeps stage 30 on page 0 at slot 29,
            // and stage 45 gives page 1, slot 14.
            theme = (StaticValues._user.stageNum - 1) / 30;
            index = (StaticValues._user.stageNum - 1) % 30;
        }

        Vector3 stageAnchoredPos = _mapRoad.GetChild(theme).GetChild(0).GetChild(index).rectTransform().anchoredPosition;
        // Visible height in a 768-wide reference space. On a 1536x2048 screen the factor is 0.5
        // and scale is 1024, so 512 is subtracted to centre the stage vertically.
        float height = ( 768f / Screen.width );
        float scale = Screen.height * height;
        // The page offset plus the stage's local y gives its place along the whole map. With a
        // 2000-unit cell, page 1, y 300 and scale 1024, the result is 2000 + 300 - 512 = 1788.
        _stagePos = theme * _mapRoad.GetComponent<GridLayoutGroup>().cellSize.y + stageAnchoredPos.y - scale / 2;

        float movePos = _stagePos;
        ScrollPanel.Instance.OnInitScrollPosY(-movePos);

        // The car's own DGPicture loads the logged-in player's profile picture only when Facebook
        // reports a login and the network check passes. The completion callback is empty.
        if( FB.IsLoggedIn && StaticValues.InternetStatus() )
        {
            transform.GetComponent<DGPicture>().SetPicture(ImageType.UIImage, StaticValues._loginUser.facebookPicUrl, delegate
            {
            });
        }
    }
    #endregion OverRide Func

    #region Public Function - Structure

    public void UnloadResource()
    {
        // Disables every page's stage container and calls SetImage(false) on its MapImage. The car
        // and arrow are left where they are.
        for(int i = 0; i < _mapRoad.childCount; i++ )
        {
            _mapRoad.GetChild(i).GetChild(0).gameObject.SetActive(false);
            _mapRoad.GetChild(i).GetChild(0).GetComponent<MapImage>().SetImage(false);
        }
    }
    public void MoveCar()
    {
        if (GoogleAnalyticsV4.getInstance() != null)
            GoogleAnalyticsV4.getInstance().LogScreen("Map Scene");

        // "N0" formats with group separators and no decimals, for example 12345 becomes "12,345"
        // under an English culture.
        MapUIObjects.Instance._textCoinCount.text = StaticValues._user.coinCount.ToString("N0");
        MapUIObjects.Instance._panelSceneFade.SetActive(false);

        MapUIEvent.Instance.OnCheckButtonDots();

        // Unity's bool conversion skips this when the reference is null or destroyed. The previous
        // button's stars are refreshed before the selection moves.
        if (StaticValues._selectedMapButton)
            StaticValues._selectedMapButton.SettingStar();

        float height = ( 768f / Screen.width );
        float scale = Screen.height * height;

        // _selectedStageNum is 1-based, so this branch runs only when the selected stage is below
        // the last listed stage. A stage equal to Count, or past it, takes the progress branch.
        if ( StaticValues._selectedStageNum < StaticValues._stages.Count )
        {
            int theme1 = ( StaticValues._selectedStageNum - 1 ) / 30;
            int index1 = ( StaticValues._selectedStageNum - 1 ) % 30;
            Vector3 stageAnchoredPos = _mapRoad.GetChild(theme1).GetChild(0).GetChild(index1).rectTransform().anchoredPosition;

            for( int i = 0; i < _mapRoad.childCount; i++ )
            {
                // Only the target page and its two neighbours stay enabled with their images set.
                // For page 3 that is pages 2, 3 and 4, so the number of live pages stays at three
                // or fewer.
                if( theme1 - 1 <= i && theme1 + 1 >= i )
                {
                    _mapRoad.GetChild(i).GetChild(0).gameObject.SetActive(true);
                    _mapRoad.GetChild(i).GetChild(0).GetComponent<MapImage>().SetImage(true);
                    // Re-enables the 30 stage slots one by one. The trailing Locker child is not
                    // touched here.
                    for (int j = 0; j < 30; j++)
                    {
                        _mapRoad.GetChild(i).GetChild(0).GetChild(j).gameObject.SetActive(true);
                    }
                }
                else
                {
                    _mapRoad.GetChild(i).GetChild(0).gameObject.SetActive(false);
                    _mapRoad.GetChild(i).GetChild(0).GetComponent<MapImage>().SetImage(false);
                }
            }

            _stagePos = theme1 * _mapRoad.GetComponent<GridLayoutGroup>().cellSize.y + stageAnchoredPos.y - scale / 2;
            float movePos = _stagePos;
            ScrollPanel.Instance.OnChangeScrollPosY(-movePos);

            // Refreshes the new button's stars and makes it the selection that the next call
            // refreshes first.
            _mapRoad.GetChild(theme1).GetChild(0).GetChild(index1).GetComponent<MapButton>().SettingStar();
            StaticValues._selectedMapButton = _mapRoad.GetChild(theme1).GetChild(0).GetChild(index1).GetComponent<MapButton>();

            if (StaticValues._endGameType == EndGameType.Continue)
            {
                // The next stage's start panel opens only when no start panel is showing and
                // _panelsParent is empty. Otherwise the selection is not advanced.
                if (!StaticValues._isOnStartPanel && MapUIObjects.Instance._panelsParent.childCount <= 0)
                {
                    // The stage advances before its best score is read. Stage n sits at list index
                    // n-1, and the bound check leaves bestScore at 0 when n is past the list.
                    StaticValues._selectedStageNum++;
                    int levelNum = StaticValues._selectedStageNum;
                    int bestScore = 0;

                    if (StaticValues._stages.Count >= StaticValues._selectedStageNum)
                        bestScore = StaticValues._stages[StaticValues._selectedStageNum - 1].bestScore;

                    // A 0.7 s DOTween sequence delays the panel. levelNum and bestScore are
                    // captured locals, so later changes to StaticValues do not alter what the
                    // panel receives.
                    Sequence sequence = DOTween.Sequence();
                    sequence.AppendInterval(0.7f);
                    sequence.AppendCallback(
                        delegate
                        {

                            MapUIEvent.Instance.OnShowPanelStart(bestScore, levelNum);
                        });
                }

                // Recomputes the page, slot and position so the arrow below points at the selected
                // stage, including one that was just advanced.
                theme1 = ( StaticValues._selectedStageNum - 1 ) / 30;
                index1 = ( StaticValues._selectedStageNum - 1 ) % 30;
                stageAnchoredPos = _mapRoad.GetChild(theme1).GetChild(0).GetChild(index1).rectTransform().anchoredPosition;
            }
            else if (StaticValues._endGameType == EndGameType.EmptyHeart)
            {
                MapUIEvent.Instance.OnShowPanelShop(0);
            }

            float textureSize = stageAnchoredPos.y;
            int posGenerator = theme1;
            // The arrow normally stays on the stage's own page. For the last slot of a page
            // (stages 30, 60 and so on) it moves to the next page, clamped to page _maxMapIndex/30
            // - 1.
            if( ( StaticValues._selectedStageNum - 1 ) % 30 == 29 )
            {
                posGenerator++;
                if( posGenerator > StaticValues._maxMapIndex / 30 - 1 )
                    posGenerator = StaticValues._maxMapIndex / 30 - 1;

                if( posGenerator > theme1 )
                {
                    // When the arrow really changes page, its y is shifted by one cell height to
                    // suit the new parent. For example, y 1900 with a 2000-unit cell becomes -100,
                    // and then 75 is added.
                    textureSize = stageAnchoredPos.y - _mapRoad.GetComponent<GridLayoutGroup>().cellSize.y;
                }
            }

            // Whatever SetParent keeps, anchoredPosition is then overwritten in the new parent's
            // space.
            _mapArrow.SetParent(_mapRoad.GetChild(posGenerator));
            _mapArrow.rectTransform().anchoredPosition = new Vector2(stageAnchoredPos.x, textureSize + 75);
        }
        else
        {
            // Progress branch. Both numbers are clamped to the slots the map holds, for example
            // 150 for 5 pages, so the page lookups below stay in range.
            if( StaticValues._user.stageNum > _mapRoad.childCount * 30 )
                StaticValues._user.stageNum = _mapRoad.childCount * 30;

            if( StaticValues._user.preStageNum > _mapRoad.childCount * 30 )
                StaticValues._user.preStageNum = _mapRoad.childCount * 30;

            // Only one guide face is kept: the previous one is destroyed before a new one is
            // created.
            if ( StaticValues._guideFaceM != null )
            {
                Destroy( StaticValues._guideFaceM );
            }

            // These copies are taken before preStageNum is overwritten, because MoveToNextMap
            // needs the old value to start the car from the stage it left.
            int prestageNum = StaticValues._user.preStageNum;
            int stageNum = StaticValues._user.stageNum;

            // theme1 and index1 locate the stage the car leaves, while theme2 and index2 locate
            // the stage it moves to.
            int theme1 = ( StaticValues._user.preStageNum - 1 ) / 30;
            int index1 = ( StaticValues._user.preStageNum - 1 ) % 30;
            Vector3 stageAnchoredPos = _mapRoad.GetChild(theme1).GetChild(0).GetChild(index1).rectTransform().anchoredPosition;

            int theme2 = ( StaticValues._user.stageNum - 1 ) / 30;
            int index2 = ( StaticValues._user.stageNum - 1 ) % 30;
            Transform mapStageTr = _mapRoad.GetChild(theme2).GetChild(0).GetChild(index2);
            Vector3 stageAnchoredPos2 = mapStageTr.rectTransform().anchoredPosition;

            // The face is placed under the second-to-last child of the guide page that matches
            // theme2.
            int guideFaceIndex = MapUIObjects.Instance._gridGuideMap.transform.GetChild( theme2 ).childCount - 2;
            Transform parentTr = MapUIObjects.Instance._gridGuideMap.transform.GetChild( theme2 ).GetChild( guideFaceIndex );
            GameObject facebookM = Instantiate(MapUIObjects.Instance._guideFaceM);
            facebookM.transform.SetParent( parentTr );
            // Local scale is set back to 1 after reparenting so the face takes its parent's scale.
            facebookM.transform.localScale = new Vector3( 1, 1, 1 );

            int mod = ( StaticValues._user.stageNum - 1 ) % 30;
            // The face moves 5 units per slot within its page, so stage 45 (slot 14) sits at y 70.
            // x is fixed at -41.
            facebookM.transform.rectTransform().anchoredPosition = new Vector3( -41, mod * 5 );

            if( FB.IsLoggedIn && StaticValues.InternetStatus() )
            {
                facebookM.transform.GetComponent<DGPicture>().SetPicture( ImageType.UIImage, StaticValues._loginUser.facebookPicUrl, delegate
                {
                } );
            }

            // Stored so the next call can destroy it.
            StaticValues._guideFaceM = facebookM;

            for ( int i = 0; i < _mapRoad.childCount; i++ )
            {
                if ( theme2 - 1 <= i && theme2 + 1 >= i )
                {
                    _mapRoad.GetChild(i).GetChild(0).gameObject.SetActive( true );
                    _mapRoad.GetChild( i ).GetChild( 0 ).GetComponent<MapImage>().SetImage( true );
                    for ( int j = 0; j < 30; j++ )
                    {
                        _mapRoad.GetChild( i ).GetChild( 0 ).GetChild( j ).gameObject.SetActive( true );
                    }
                }
                else
                {
                    _mapRoad.GetChild( i ).GetChild( 0 ).gameObject.SetActive( false );
                    _mapRoad.GetChild( i ).GetChild( 0 ).GetComponent<MapImage>().SetImage( false );
                }
            }


            _stagePos = theme2 * _mapRoad.GetComponent<GridLayoutGroup>().cellSize.y + stageAnchoredPos2.y - scale / 2;
            float movePos = _stagePos;
            ScrollPanel.Instance.OnChangeScrollPosY(-movePos);

            _mapRoad.GetChild(theme2).GetChild(0).GetChild(index2).GetComponent<MapButton>().SettingStar();
            StaticValues._selectedMapButton = _mapRoad.GetChild(theme2).GetChild(0).GetChild(index2).GetComponent<MapButton>();

            // Saved before any animation runs. The locals prestageNum and stageNum still describe
            // the move.
            StaticValues._user.preStageNum = StaticValues._user.stageNum;
            StaticValues.SaveUserData();

            // After crossing into a new page, the Locker holder (last child) is disabled on pages
            // 1 to theme2-1, leaving theme2's for the Disappear animation below. Otherwise it is
            // disabled through theme2 itself. Page 0 is never touched because the loops start at
            // 1. For example, theme1 1 and theme2 2 disables only page 1.
            if( theme2 > theme1 )
            {
                for( int i = 1; i < theme2; i++ )
                {
                    _mapRoad.GetChild(i).GetChild(0).GetChild(_mapRoad.GetChild(i).GetChild(0).childCount - 1).gameObject.SetActive(false);
                }
            }
            else
            {
                for( int i = 1; i < theme2 + 1; i++ )
                {
                    _mapRoad.GetChild(i).GetChild(0).GetChild(_mapRoad.GetChild(i).GetChild(0).childCount - 1).gameObject.SetActive(false);
                }
            }

            // Keeps the selected stage in step with progress, so the arrow and later calls agree.
            StaticValues._selectedStageNum = StaticValues._user.stageNum;

            float textureSize = stageAnchoredPos2.y;
            int posGenerator = theme2;

            if( ( StaticValues._user.stageNum - 1 ) % 30 == 29 )
            {
                posGenerator++;
                if( posGenerator > StaticValues._maxMapIndex / 30 - 1 )
                    posGenerator = StaticValues._maxMapIndex / 30 - 1;

                if( posGenerator > theme2 )
                {
                    textureSize = stageAnchoredPos2.y - _mapRoad.GetComponent<GridLayoutGroup>().cellSize.y;
                }
            }

            _mapArrow.SetParent( _mapRoad.GetChild( posGenerator ) );
            _mapArrow.rectTransform().anchoredPosition = new Vector2( stageAnchoredPos2.x, textureSize + 75 );

            // On a page crossing, the last Locker under theme2's holder plays Disappear. Every
            // image under that holder then fades to transparent over 1 s. MoveToNextMap's own
            // delay leaves room for this.
            if( StaticValues._endGameType == EndGameType.Continue )
            {
                float fadeTime = 0.0f;
                Transform parent = _mapRoad.GetChild(theme2);
                if (theme2 > theme1)
                {
                    fadeTime = 1.0f;

                    // This child count picks the last grandchild, whose Locker is the one that
                    // plays Disappear.
                    int locker = parent.GetChild(0).GetChild(parent.GetChild(0).childCount - 1).childCount;
                    parent.GetChild(0).GetChild(parent.GetChild(0).childCount - 1).GetChild(locker - 1).GetComponent<Locker>().Disappear(delegate
                    {
                        for (int i = 0; i < parent.GetChild(0).GetChild(parent.GetChild(0).childCount - 1).childCount; i++)
                        {
                            parent.GetChild(0).GetChild(parent.GetChild(0).childCount - 1).GetChild(i).GetComponent<UnityEngine.UI.Image>().DOFade(0.0f, fadeTime);
                        }
                    });
                }
                MoveToNextMap( prestageNum, stageNum );
            }
            else if( StaticValues._endGameType == EndGameType.EmptyHeart )
            {
                // Out of hearts: the car snaps onto the new stage instead of animating. The +73,
                // +30 offset is the same one used wherever the car sits on a stage.
                transform.SetParent( _mapRoad.GetChild(theme2) );
                transform.rectTransform().anchoredPosition = new Vector3( stageAnchoredPos2.x + 73f, stageAnchoredPos2.y + 30f, 0 );

                MapUIEvent.Instance.OnShowPanelShop(0);
            }
            else
            {
                // Any other result hides theme2's Locker holder at once and snaps the car into
                // place.
                _mapRoad.GetChild(theme2).GetChild(0).GetChild(_mapRoad.GetChild(theme2).GetChild(0).childCount - 1).gameObject.SetActive(false);

                transform.SetParent( _mapRoad.GetChild(theme2) );
                transform.rectTransform().anchoredPosition = new Vector3( stageAnchoredPos2.x + 73f, stageAnchoredPos2.y + 30f, 0 );
            }
        }
        // On the iPad mini flag, Unity is asked to unload assets that are no longer referenced
        // after pages were disabled.
        if (StaticValues._isIpadMini)
            Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Progress path that always animates through MoveToNextMap, whatever the end-game result. It
    /// does not check _stages.Count or change which pages are enabled.
    /// </summary>
    public void MoveNextTheme()
    {
        MapUIObjects.Instance._textCoinCount.text = StaticValues._user.coinCount.ToString("N0");
        MapUIObjects.Instance._panelSceneFade.SetActive(false);

        if (StaticValues._selectedMapButton)
            StaticValues._selectedMapButton.SettingStar();

        float height = ( 768f / Screen.width );
        float scale = Screen.height * height;

        if( StaticValues._user.stageNum > _mapRoad.childCount * 30 )
            StaticValues._user.stageNum = _mapRoad.childCount * 30;

        if( StaticValues._user.preStageNum > _mapRoad.childCount * 30 )
            StaticValues._user.preStageNum = _mapRoad.childCount * 30;

        if ( StaticValues._guideFaceM != null )
        {
            Destroy( StaticValues._guideFaceM );
        }

        int prestageNum = StaticValues._user.preStageNum;
        int stageNum = StaticValues._user.stageNum;

        int theme1 = ( StaticValues._user.preStageNum - 1 ) / 30;
        int index1 = ( StaticValues._user.preStageNum - 1 ) % 30;
        Vector3 stageAnchoredPos = _mapRoad.GetChild(theme1).GetChild(0).GetChild(index1).rectTransform().anchoredPosition;

        int theme2 = ( StaticValues._user.stageNum - 1 ) / 30;
        int index2 = ( StaticValues._user.stageNum - 1 ) % 30;
        Transform mapStageTr = _mapRoad.GetChild(theme2).GetChild(0).GetChild(index2);
        Vector3 stageAnchoredPos2 = mapStageTr.rectTransform().anchoredPosition;

        int guideFaceIndex = MapUIObjects.Instance._gridGuideMap.transform.GetChild( theme2 ).childCount - 2;
        Transform parentTr = MapUIObjects.Instance._gridGuideMap.transform.GetChild( theme2 ).GetChild( guideFaceIndex );
        GameObject facebookM = Instantiate(MapUIObjects.Instance._guideFaceM);
        facebookM.transform.SetParent( parentTr );
        facebookM.transform.localScale = new Vector3( 1, 1, 1 );

        int mod = ( StaticValues._user.stageNum - 1 ) % 30;
        facebookM.transform.rectTransform().anchoredPosition = new Vector3( -41, mod * 5 );

        if( FB.IsLoggedIn && StaticValues.InternetStatus() )
        {
            facebookM.transform.GetComponent<DGPicture>().SetPicture( ImageType.UIImage, StaticValues._loginUser.facebookPicUrl, delegate
            {
            } );
        }

        StaticValues._guideFaceM = facebookM;

        // The offset is computed now but applied only when the arrow is placed below.
        _stagePos = theme2 * _mapRoad.GetComponent<GridLayoutGroup>().cellSize.y + stageAnchoredPos2.y - scale / 2;
        float movePos = _stagePos;
        _mapRoad.GetChild(theme2).GetChild(0).GetChild(index2).GetComponent<MapButton>().SettingStar();
        StaticValues._selectedMapButton = _mapRoad.GetChild(theme2).GetChild(0).GetChild(index2).GetComponent<MapButton>();

        StaticValues._user.preStageNum = StaticValues._user.stageNum;
        StaticValues.SaveUserData();

        if( theme2 > theme1 )
        {
            for( int i = 1; i < theme2; i++ )
            {
                _mapRoad.GetChild(i).GetChild(0).GetChild(_mapRoad.GetChild(i).GetChild(0).childCount - 1).gameObject.SetActive(false);
            }
        }
        else
        {
            for( int i = 1; i < theme2 + 1; i++ )
            {
                _mapRoad.GetChild(i).GetChild(0).GetChild(_mapRoad.GetChild(i).GetChild(0).childCount - 1).gameObject.SetActive(false);
            }
        }

        StaticValues._selectedStageNum = StaticValues._user.stageNum;

        float textureSize = stageAnchoredPos2.y;
        int posGenerator = theme2;
        if( ( StaticValues._user.stageNum - 1 ) % 30 == 29 )
        {
            posGenerator++;
            if( posGenerator > StaticValues._maxMapIndex / 30 - 1 )
                posGenerator = StaticValues._maxMapIndex / 30 - 1;

            if( posGenerator > theme2 )
            {
                textureSize = stageAnchoredPos2.y - _mapRoad.GetComponent<GridLayoutGroup>().cellSize.y;
            }
        }

        // On a page crossing, this is a 1 s fade plus a 0.9 s extra delay, the same 1.0 + 0.9 that
        // MoveToNextMap adds to the car's tween.
        float upSideFadeTime = 0.0f, upSideFadeDelay = 0.0f;
        Transform parent = _mapRoad.GetChild(theme2);
        if( theme2 > theme1 )
        {
            upSideFadeTime = 1.0f;
            upSideFadeDelay = 0.9f;

            int locker = parent.GetChild(0).GetChild(parent.GetChild(0).childCount - 1).childCount;
            parent.GetChild(0).GetChild(parent.GetChild(0).childCount - 1).GetChild(locker - 1).GetComponent<Locker>().Disappear(delegate
            {
                for (int i = 0; i < parent.GetChild(0).GetChild(parent.GetChild(0).childCount - 1).childCount; i++)
                {
                    parent.GetChild(0).GetChild(parent.GetChild(0).childCount - 1).GetChild(i).GetComponent<UnityEngine.UI.Image>().DOFade(0.0f, upSideFadeTime);
                }
            });

            MoveToNextMap( prestageNum, stageNum );
        }
        else
        {
            MoveToNextMap( prestageNum, stageNum);
        }

        _mapArrow.SetParent( _mapRoad.GetChild(posGenerator) );

        // A zero-length DOAnchorPos acts as a timed jump. After 0.3 + 1.0 + 0.9 = 2.2 s the arrow
        // appears and the scroll follows, which is the moment the car's tween starts moving.
        if( theme2 > theme1 )
        {
            _mapArrow.rectTransform().DOAnchorPos(new Vector2(stageAnchoredPos2.x, textureSize + 75), 0).SetDelay(.3f + upSideFadeTime + upSideFadeDelay).OnComplete( delegate
            {
                ScrollPanel.Instance.OnChangeScrollPosY(-movePos);
            } );
        }
        else
        {
            // On the same page, the arrow and scroll update immediately.
            _mapArrow.rectTransform().anchoredPosition = new Vector2(stageAnchoredPos2.x, textureSize + 75);
            ScrollPanel.Instance.OnChangeScrollPosY(-movePos);
        }
    }

    /// <summary>
    /// Parameters are the stage numbers before and after the move, because _user.preStageNum has
    /// already been overwritten by the callers. The car starts at the old stage inside the new
    /// stage's page and is tweened to the new stage, after which a panel opens.
    /// </summary>
    public void MoveToNextMap(int preStageNum, int stageNum)
    {
        float preUpSideFadeTime = 0.0f, preUpSideFadeDelay = 0.0f;

        int tempTheme = ( preStageNum - 1 ) / 30;
        int tempStage = ( preStageNum - 1 ) % 30;
        Vector3 stageAnchoredPos = _mapRoad.GetChild(tempTheme).GetChild(0).GetChild(tempStage).rectTransform().anchoredPosition;

        int theme = ( stageNum - 1 ) / 30;
        int index = ( stageNum - 1 ) % 30;
        Transform mapButton = _mapRoad.GetChild(theme).GetChild(0).GetChild(index);

        Vector3 stageAnchoredPos2 = mapButton.rectTransform().anchoredPosition;
        float moveX = 0.0f;
        float moveY = 0.0f;

        // Reparenting first means both the start and end positions are in the target page's space.
        transform.SetParent(_mapRoad.GetChild(theme));

        moveX = stageAnchoredPos.x + 73f;
        moveY = stageAnchoredPos.y + 30f;

        // On a page crossing the start is moved down by one cell height. For example, stage 30 to
        // 31 gives tempTheme 0 and theme 1, so the start y is y(30) + 30 - cellSize.y, and the
        // tween waits an extra 1.9 s for the Locker fade.
        if( theme > tempTheme )
        {
            moveY -= _mapRoad.GetComponent<GridLayoutGroup>().cellSize.y;
            preUpSideFadeTime = 1.0f;
            preUpSideFadeDelay = 0.9f;
        }

        transform.rectTransform().anchoredPosition = new Vector3(moveX, moveY, 0);
        // Exact float comparison, true when there is nothing to move, such as when preStageNum
        // equals stageNum. Both sides come from the same anchored values.
        if ( transform.rectTransform().anchoredPosition.x == stageAnchoredPos2.x + 73f && transform.rectTransform().anchoredPosition.y == stageAnchoredPos2.y + 30f )
        {
            if( !StaticValues._isOnStartPanel && MapUIObjects.Instance._panelsParent.childCount <= 0 )
            {
                int levelNum = StaticValues._user.stageNum;
                int bestScore = 0;

                if( StaticValues._stages.Count >= StaticValues._user.stageNum )
                    bestScore = StaticValues._stages[StaticValues._user.stageNum - 1].bestScore;

                // When the stage is the last slot of a page and also the last listed stage (for
                // example stage 60 with 60 stages), the unlock-map panel for the next page opens
                // after 0.7 s. Otherwise the start panel opens.
                if (( levelNum - 1 ) % 30 == 29 && StaticValues._user.stageNum == StaticValues._stages.Count )
                {
                    Sequence sequence = DOTween.Sequence();
                    sequence.AppendInterval( 0.7f );
                    sequence.AppendCallback(
                        delegate
                        {

                            MapUIEvent.Instance.OnShowPanelUnlockMap( theme + 1 );
                        } );
                }
                else
                {
                    Sequence sequence = DOTween.Sequence();
                    sequence.AppendInterval( 0.7f );
                    sequence.AppendCallback(
                        delegate
                        {

                            MapUIEvent.Instance.OnShowPanelStart( bestScore, levelNum );
                        } );
                }
            }
        }
        else
        {
            // The car moves for 2 s after a 0.3 s delay, or after 2.2 s on a page crossing. When
            // it arrives, the button effect plays and the start panel follows 1 s later, using the
            // level and best score read at arrival time, not at call time.
            transform.rectTransform().DOAnchorPos(new Vector3(stageAnchoredPos2.x + 73f, stageAnchoredPos2.y + 30f, 0), 2f).SetDelay(0.3f + preUpSideFadeTime + preUpSideFadeDelay).OnComplete(
                delegate
                {
                    mapButton.GetComponent<MapButton>().OnShowEffect();
                    if (!StaticValues._isOnStartPanel && MapUIObjects.Instance._panelsParent.childCount <= 0)
                    {
                        int levelNum = StaticValues._user.stageNum;
                        int bestScore = 0;

                        if (StaticValues._stages.Count >= StaticValues._user.stageNum)
                            bestScore = StaticValues._stages[StaticValues._user.stageNum - 1].bestScore;

                        Sequence sequence = DOTween.Sequence();
                        sequence.AppendInterval(1.0f);
                        sequence.AppendCallback(
                            delegate
                            {

                                MapUIEvent.Instance.OnShowPanelStart(bestScore, levelNum);
                            });
                    }
                });
        }
    }
    /// <summary>
    /// Snaps the car and arrow to the user's stage without animation. With no user it uses stage 1
    /// for both positions and skips the clamp, the save and the selection update.
    /// </summary>
    public void InitCar()
    {
        MapUIObjects.Instance._panelSceneFade.SetActive(false);

        if (StaticValues._selectedMapButton)
            StaticValues._selectedMapButton.SettingStar();

        float height = ( 768f / Screen.width );
        float scale = Screen.height * height;

        if (StaticValues._user != null)
        {
            if (StaticValues._user.stageNum > _mapRoad.childCount * 30)
                StaticValues._user.stageNum = _mapRoad.childCount * 30;

            if (StaticValues._user.preStageNum > _mapRoad.childCount * 30)
                StaticValues._user.preStageNum = _mapRoad.childCount * 30;
        }

        int tempTheme = 0, tempIndex = 0;

        if (StaticValues._user != null)
        {
            tempTheme = ( StaticValues._user.preStageNum - 1 ) / 30;
            tempIndex = ( StaticValues._user.preStageNum - 1 ) % 30;
        }

        Vector3 stageAnchoredPos = _mapRoad.GetChild(tempTheme).GetChild(0).GetChild(tempIndex).rectTransform().anchoredPosition;

        int theme = 0, index = 0;
        if (StaticValues._user != null)
        {
            theme = ( StaticValues._user.stageNum - 1 ) / 30;
            index = ( StaticValues._user.stageNum - 1 ) % 30;
        }
        Vector3 stageAnchoredPos2 = _mapRoad.GetChild(theme).GetChild(0).GetChild(index).rectTransform().anchoredPosition;

        _stagePos = theme * _mapRoad.GetComponent<GridLayoutGroup>().cellSize.y + stageAnchoredPos2.y - scale / 2;
        float movePos = _stagePos;
        // The scroll is set 0.1 s later through DOVirtual.DelayedCall. movePos is a captured
        // local.
        DOVirtual.DelayedCall(0.1f, delegate
        {
            ScrollPanel.Instance.OnInitScrollPosY(-movePos);
        } );

        _mapRoad.GetChild(theme).GetChild(0).GetChild(index).GetComponent<MapButton>().SettingStar();
        StaticValues._selectedMapButton = _mapRoad.GetChild(theme).GetChild(0).GetChild(index).GetComponent<MapButton>();

        if (StaticValues._user != null)
        {
            StaticValues._user.preStageNum = StaticValues._user.stageNum;
            StaticValues.SaveUserData();
        }

        if( theme > tempTheme )
        {
            for( int i = 1; i < theme; i++ )
            {
                _mapRoad.GetChild(i).GetChild(0).GetChild(_mapRoad.GetChild(i).GetChild(0).childCount - 1).gameObject.SetActive(false);
            }
        }
        else
        {
            for( int i = 1; i < theme + 1; i++ )
            {
                _mapRoad.GetChild(i).GetChild(0).GetChild(_mapRoad.GetChild(i).GetChild(0).childCount - 1).gameObject.SetActive(false);
            }
        }

        if (StaticValues._user != null)
        {
            StaticValues._selectedStageNum = StaticValues._user.stageNum;
        }

        // Together with the loops above, this leaves the Locker holder disabled on every page from
        // 1 through theme.
        if (theme > 0)
            _mapRoad.GetChild(theme).GetChild(0).GetChild(_mapRoad.GetChild(theme).GetChild(0).childCount - 1).gameObject.SetActive(false);

        for ( int i = 0; i < _mapRoad.childCount; i++ )
        {
            if (theme - 1 <= i && theme + 1 >= i)
            {
                _mapRoad.GetChild(i).GetChild(0).gameObject.SetActive(true);
                _mapRoad.GetChild(i).GetChild(0).GetComponent<MapImage>().SetImage(true);
                for (int j = 0; j < 30; j++)
                {
                    _mapRoad.GetChild(i).GetChild(0).GetChild(j).gameObject.SetActive(true);
                }
            }
            else
            {
                _mapRoad.GetChild(i).GetChild(0).gameObject.SetActive(false);
                _mapRoad.GetChild(i).GetChild(0).GetComponent<MapImage>().SetImage(false);
            }
        }

        float textureSize = stageAnchoredPos2.y;
        int posGenerator = theme;
        // Uses _selectedStageNum, which was set to stageNum above only when a user exists.
        if( ( StaticValues._selectedStageNum - 1 ) % 30 == 29 )
        {
            posGenerator++;
            if( posGenerator > StaticValues._maxMapIndex / 30 - 1 )
                posGenerator = StaticValues._maxMapIndex / 30 - 1;

            if( posGenerator > theme )
            {
                textureSize = stageAnchoredPos2.y - _mapRoad.GetComponent<GridLayoutGroup>().cellSize.y;
            }
        }

        _mapArrow.SetParent( _mapRoad.GetChild(posGenerator) );
        _mapArrow.rectTransform().anchoredPosition = new Vector2(stageAnchoredPos2.x, textureSize + 75);

        transform.SetParent( _mapRoad.GetChild(theme) );
        // Same +73, +30 car offset used everywhere else.
        transform.rectTransform().anchoredPosition = new Vector3( stageAnchoredPos2.x + 73f, stageAnchoredPos2.y + 30f, 0 );

        if (StaticValues._isIpadMini)
            Resources.UnloadUnusedAssets();
    }
    #endregion Public Func

    #region GetCurrentInstance - Structure

    public static CarObject Instance
    {
        get
        {
            // Unity's bool conversion treats a destroyed cached instance as missing, which
            // triggers a new scene search. Only when none is found is a new GameObject with the
            // component created and kept across scene loads.
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(CarObject)) as CarObject;
                if (!_instance)
                {
                    var obj = new GameObject("CarObject");
                    _instance = obj.AddComponent(typeof(CarObject)) as CarObject;

                    DontDestroyOnLoad(_instance);
                }
            }

            return _instance;
        }
    }
    #endregion Getter
}
