/*
 * Holds the inspector-assigned prefabs and sprites for the board, and keeps
 * StaticValues._gravityType equal to its own field, writing it in Awake and again every Update.
 * SetMainResource copies each reference into static fields and lists on MainResources, so other
 * code can reach the assets without a scene reference to this component. The copy runs once,
 * because MainResources._isLoaded stays set after the first call. Instance returns a scene copy if
 * one exists, or else builds a new one that survives scene loads but has none of the inspector
 * assignments.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainScript : MonoBehaviour {
	// gravity
	public GravityType _gravityType;

	// resources
	public GameObject _blockImage;

	public GameObject _tileImage;

	public GameObject _easyTouch;

	public GameObject _scorePrefab;

	public GameObject _lineBombEffectPrefab;

	public GameObject _crossBombEffectPrefab;

	public GameObject _doubleCrossBombEffectPrefab;

	public GameObject _normalEffectPrefab;

	public GameObject _lavaEffectPrefab;

	public GameObject _snowEffectPrefab;

	/// <summary>
	/// Null entries in this list and the two below are skipped during the copy, so indices can
	/// shift, e.g. [A, null, B] becomes [A, B] in MainResources.
	/// </summary>
	public List<GameObject> _tileEffectPrefab;

	public List<GameObject> _boxEffectPrefab;

	public List<GameObject> _webEffectPrefab;

	/// <summary>
	/// Each single prefab from here to _bombAnimPrefab is copied only when set; a null one leaves
	/// the existing MainResources value untouched.
	/// </summary>
	public GameObject _poisonEffectPrefab;

	public GameObject _iceEffectPrefab;

	public GameObject _bubbleEffectPrefab;

	public GameObject _chainEffectPrefab;

	public GameObject _cloudEffectPrefab;

	public GameObject _hammerAnimPrefab;

	public GameObject _lineHAnimPrefab;

	public GameObject _lineWAnimPrefab;

	public GameObject _bombAnimPrefab;

	/// <summary>
	/// Sprites and sprite lists below are copied unconditionally, so a null field overwrites the
	/// MainResources value with null.
	/// </summary>
	public Sprite _tile1;

	public Sprite _tile2;

	public Sprite _block1;

	public Sprite _block2;

	public Sprite _block3;

	public Sprite _block4;

	public Sprite _block5;

	public Sprite _block6;

	/// <summary>
	/// Sprite lists are copied entry by entry, nulls included, so each index keeps its inspector
	/// position, e.g. the third face stays at index 2.
	/// </summary>
	public List<Sprite> _blockFaces;

	public List<Sprite> _block1Breaks;

	public List<Sprite> _block2Breaks;

	public List<Sprite> _block3Breaks;

	public List<Sprite> _block4Breaks;

	public List<Sprite> _block5Breaks;

	public List<Sprite> _block6Breaks;

	public List<Sprite> _block1FaceAni;

	public List<Sprite> _block2FaceAni;

	public List<Sprite> _block3FaceAni;

	public List<Sprite> _block4FaceAni;

	public List<Sprite> _block5FaceAni;

	public List<Sprite> _block6FaceAni;

	public Sprite _alien1;

	public Sprite _alien2;

	public Sprite _alienMission;

	public Sprite _tileSnow1;

	public Sprite _tileSnow2;

	public Sprite _tileSnow3;

	public Sprite _tileWarp1;

	public Sprite _tileWarp2;
	
	public Sprite _tileAddUp ;

	public Sprite _tileAddDown ;
	
	public Sprite _tileArrowDown ;

	public Sprite _tileArrowUp ;
	
	public Sprite _tileBlackHole ;

	public Sprite _tileWhiteHole;

	public Sprite _tileWhiteHoleCircle;

	public Sprite _tileGoalDown;

	public Sprite _tileGoalUp;
	
	public Sprite _tileBeltUp;

	public Sprite _tileBeltDown;
	
	public Sprite _tileBeltLeft;

	public Sprite _tileBeltRight;

	public Sprite _tileBeltCross;

	public Sprite _tileWeb1;

	public Sprite _tileWeb2;

	public Sprite _tileWeb3;

	public Sprite _railBox;

	public Sprite _selectedBlock1;

	public Sprite _selectedBlock2;
	
	public Sprite _borderLine;

	public Sprite _borderInCorner;

	public Sprite _borderOutCorner;

	public List<Sprite> _webBreaks1;

	public List<Sprite> _webBreaks2;

	public List<Sprite> _webBreaks3;
	
	public Sprite _block_all;

	public Sprite _block_all_border;

	public List<Sprite> _block_helper1;

	public List<Sprite> _block_helper2;

	public List<Sprite> _block_helper3;
	
	public Sprite _chain;

	public List<Sprite> _chains;

	public List<Sprite> _chainBreaks;

	public Sprite _cloud;

	public List<Sprite> _clouds;

	public List<Sprite> _cloudBreaks;

	public List<Sprite> _lavas;

	public List<Sprite> _poisons;
	
	public List<Sprite> _poisonBreaks1;

	public List<Sprite> _bubbles;

	public List<Sprite> _bubbleBreaks1;

	public List<Sprite> _boxs;

	public List<Sprite> _boxBreaks1;

	public List<Sprite> _boxBreaks2;

	public List<Sprite> _boxBreaks3;

	public List<Sprite> _ices;

	public List<Sprite> _iceBreaks1;

	public List<Sprite> _iceBreaks2;

	public List<Sprite> _iceBreaks3;

	public List<Sprite> _mboxs;

	public List<Sprite> _mboxBreaks;
	
	public List<Sprite> _scoreNums;
	
	public List<Sprite> _tileObstacleBreaks1;
	
	public List<Sprite> _tileObstacleBreaks2;
	
	public List<Sprite> _tileObstacleBreaks3;
	
	public List<Sprite> _ingredient;

	// singetone
	private static MainScript _instance;
	/// <summary>
	/// Uses Unity's overloaded bool test on Object, so a destroyed instance counts as missing and
	/// triggers a fresh scene search.
	/// </summary>
	public static MainScript Instance {
		get {
			if( !_instance ) {
				// A component already placed in the scene, with its inspector references, is
				// preferred over creating one.
				_instance = FindObjectOfType( typeof( MainScript ) ) as MainScript;
				if( !_instance ) {
					// A created component has no inspector-assigned prefabs or sprites, so
					// SetMainResource called on it copies unset references.
					_instance = ( new GameObject( "PreLoadPrefab" ) ).AddComponent( typeof( MainScript ) ) as MainScript;
					// Only a created instance is kept across scene loads; a scene-found one goes
					// away with its scene, and the next access searches again.
					DontDestroyOnLoad( _instance );
				}
			}
			return _instance;
		}
	}
	void Awake() {
		// Copies gravity before any Start runs, so code that reads StaticValues in its own Start
		// sees the inspector value.
		StaticValues._gravityType = _gravityType;
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Runs every frame, so any other code that writes StaticValues._gravityType is overwritten
		// by this component's field one frame later.
		StaticValues._gravityType = _gravityType;
	}

	/// <summary>
	/// One-shot copy. The first caller's references win, and later calls from any instance do
	/// nothing while MainResources._isLoaded is true.
	/// </summary>
	public void SetMainResource() {
		if( !MainResources._isLoaded ) {
			// Plain assignments need no guard against repeat runs; only the list copies further
			// down depend on the _isLoaded check.
			MainResources._blockImage = _blockImage;
			MainResources._tileImage = _tileImage;
			MainResources._easyTouch = _easyTouch;
			MainResources._scorePrefab = _scorePrefab;
			MainResources._lineBombEffectPrefab = _lineBombEffectPrefab;
			MainResources._crossBombEffectPrefab = _crossBombEffectPrefab;
			MainResources._doubleCrossBombEffectPrefab = _doubleCrossBombEffectPrefab;
			MainResources._normalEffectPrefab = _normalEffectPrefab;
			MainResources._lavaEffectPrefab = _lavaEffectPrefab;
			MainResources._snowEffectPrefab = _snowEffectPrefab;
			
			// An empty list adds nothing; the loop copies only the non-null entries.
			if (_tileEffectPrefab.Count > 0) {
				for( int i=0; i<_tileEffectPrefab.Count; i++ ) {
					if( _tileEffectPrefab[i] != null )
						MainResources._tileEffectPrefab.Add( _tileEffectPrefab[i] );
				}
			}
			if (_boxEffectPrefab.Count > 0) {
				for( int i=0; i<_boxEffectPrefab.Count; i++ ) {
					if( _boxEffectPrefab[i] != null )
						MainResources._boxEffectPrefab.Add( _boxEffectPrefab[i] );
				}
			}
			if (_webEffectPrefab.Count > 0) {
				for( int i=0; i<_webEffectPrefab.Count; i++ ) {
					if( _webEffectPrefab[i] != null )
						MainResources._webEffectPrefab.Add( _webEffectPrefab[i] );
				}
			}

			// The guard keeps an earlier value in MainResources when this instance leaves the
			// field empty.
			if( _poisonEffectPrefab != null )
				MainResources._poisonEffectPrefab = _poisonEffectPrefab;
			if( _iceEffectPrefab != null )
				MainResources._iceEffectPrefab = _iceEffectPrefab;
			if( _bubbleEffectPrefab != null )
				MainResources._bubbleEffectPrefab = _bubbleEffectPrefab;
			if( _chainEffectPrefab != null )
				MainResources._chainEffectPrefab = _chainEffectPrefab;
			if( _cloudEffectPrefab != null )
				MainResources._cloudEffectPrefab = _cloudEffectPrefab;

			// Animation prefabs follow the same rule: an empty field leaves the existing
			// MainResources reference in place.
			if( _hammerAnimPrefab != null )
				MainResources._hammerAnimPrefab = _hammerAnimPrefab;
			if( _lineHAnimPrefab != null )
				MainResources._lineHAnimPrefab = _lineHAnimPrefab;
			if( _lineWAnimPrefab != null )
				MainResources._lineWAnimPrefab = _lineWAnimPrefab;
			if( _bombAnimPrefab != null )
				MainResources._bombAnimPrefab = _bombAnimPrefab;
						
			// Block sprites are set by direct assignment, so a second run would only overwrite
			// them, unlike the list copies.
			MainResources._tile1 = _tile1;
			MainResources._tile2 = _tile2;
			MainResources._block1 = _block1;
			MainResources._block2 = _block2;
			MainResources._block3 = _block3;
			MainResources._block4 = _block4;
			MainResources._block5 = _block5;
			MainResources._block6 = _block6;
			// Add appends to the static list without clearing it first, so the list must be empty
			// beforehand or entries would appear twice.
			for( int i=0; i<_blockFaces.Count; i++ ) {
				MainResources._blockFaces.Add( _blockFaces[i] );
			}
			for( int i=0; i<_block1Breaks.Count; i++ ) {
				MainResources._block1Breaks.Add( _block1Breaks[i] );
			}
			for( int i=0; i<_block2Breaks.Count; i++ ) {
				MainResources._block2Breaks.Add( _block2Breaks[i] );
			}
			for( int i=0; i<_block3Breaks.Count; i++ ) {
				MainResources._block3Breaks.Add( _block3Breaks[i] );
			}
			for( int i=0; i<_block4Breaks.Count; i++ ) {
				MainResources._block4Breaks.Add( _block4Breaks[i] );
			}
			for( int i=0; i<_block5Breaks.Count; i++ ) {
				MainResources._block5Breaks.Add( _block5Breaks[i] );
			}
			for( int i=0; i<_block6Breaks.Count; i++ ) {
				MainResources._block6Breaks.Add( _block6Breaks[i] );
			}
			for( int i=0; i<_block1FaceAni.Count; i++ ) {
				MainResources._block1FaceAni.Add( _block1FaceAni[i] );
			}
			for( int i=0; i<_block2FaceAni.Count; i++ ) {
				MainResources._block2FaceAni.Add( _block2FaceAni[i] );
			}
			for( int i=0; i<_block3FaceAni.Count; i++ ) {
				MainResources._block3FaceAni.Add( _block3FaceAni[i] );
			}
			for( int i=0; i<_block4FaceAni.Count; i++ ) {
				MainResources._block4FaceAni.Add( _block4FaceAni[i] );
			}
			for( int i=0; i<_block5FaceAni.Count; i++ ) {
				MainResources._block5FaceAni.Add( _block5FaceAni[i] );
			}
			for( int i=0; i<_block6FaceAni.Count; i++ ) {
				MainResources._block6FaceAni.Add( _block6FaceAni[i] );
			}

			// The remaining single sprites are assigned directly, with the same null-overwrite
			// behaviour as the block sprites.
			MainResources._alien1 = _alien1;
			MainResources._alien2 = _alien2;
			MainResources._alienMission = _alienMission;

			MainResources._tileSnow1 = _tileSnow1;
			MainResources._tileSnow2 = _tileSnow2;
			MainResources._tileSnow3 = _tileSnow3;

			MainResources._tileWarp1 = _tileWarp1;
			MainResources._tileWarp2 = _tileWarp2;

			MainResources._tileAddUp =  _tileAddUp;
			MainResources._tileAddDown =  _tileAddDown;
			MainResources._tileArrowUp =  _tileArrowUp;
			MainResources._tileArrowDown =  _tileArrowDown;
			MainResources._tileBlackHole =  _tileBlackHole;
			MainResources._tileWhiteHole =  _tileWhiteHole;
			MainResources._tileWhiteHoleCircle =  _tileWhiteHoleCircle;
			MainResources._tileGoalDown =  _tileGoalDown;
			MainResources._tileGoalUp =  _tileGoalUp;
			MainResources._tileBeltUp =  _tileBeltUp;
			MainResources._tileBeltDown =  _tileBeltDown;
			MainResources._tileBeltLeft =  _tileBeltLeft;
			MainResources._tileBeltRight =  _tileBeltRight;
			MainResources._tileBeltCross =  _tileBeltCross;

			MainResources._tileWeb1 = _tileWeb1;
			MainResources._tileWeb2 = _tileWeb2;
			MainResources._tileWeb3 = _tileWeb3;

			MainResources._railBox = _railBox;
			
			MainResources._selectedBlock1 = _selectedBlock1;
			MainResources._selectedBlock2 = _selectedBlock2;

			MainResources._borderLine = _borderLine;
			MainResources._borderInCorner = _borderInCorner;
			MainResources._borderOutCorner = _borderOutCorner;

			// The three web break lists are copied separately, each keeping its own order and
			// length.
			for( int i=0; i<_webBreaks1.Count; i++ ) {
				MainResources._webBreaks1.Add( _webBreaks1[i] );
			}
			for( int i=0; i<_webBreaks2.Count; i++ ) {
				MainResources._webBreaks2.Add( _webBreaks2[i] );
			}
			for( int i=0; i<_webBreaks3.Count; i++ ) {
				MainResources._webBreaks3.Add( _webBreaks3[i] );
			}
			// Both sprites are assigned directly; only the helper lists after them are appended.
			MainResources._block_all = _block_all;
			MainResources._block_all_border = _block_all_border;

			for( int i=0; i<_block_helper1.Count; i++ ) {
				MainResources._block_helper1.Add( _block_helper1[i] );
			}
			for( int i=0; i<_block_helper2.Count; i++ ) {
				MainResources._block_helper2.Add( _block_helper2[i] );
			}
			for( int i=0; i<_block_helper3.Count; i++ ) {
				MainResources._block_helper3.Add( _block_helper3[i] );
			}

			// The single chain sprite is assigned directly; the chain and break lists are appended
			// in inspector order.
			MainResources._chain = _chain;
			for( int i=0; i<_chains.Count; i++ ) {
				MainResources._chains.Add( _chains[i] );
			}			
			for( int i=0; i<_chainBreaks.Count; i++ ) {
				MainResources._chainBreaks.Add( _chainBreaks[i] );
			}

			// Cloud follows the same pattern as chain: one sprite assigned, two lists appended.
			MainResources._cloud = _cloud;
			for( int i=0; i<_clouds.Count; i++ ) {
				MainResources._clouds.Add( _clouds[i] );
			}			
			for( int i=0; i<_cloudBreaks.Count; i++ ) {
				MainResources._cloudBreaks.Add( _cloudBreaks[i] );
			}

			for( int i=0; i<_lavas.Count; i++ ) {
				MainResources._lavas.Add( _lavas[i] );
			}			

			for( int i=0; i<_poisons.Count; i++ ) {
				MainResources._poisons.Add( _poisons[i] );
			}			
			for( int i=0; i<_poisonBreaks1.Count; i++ ) {
				MainResources._poisonBreaks1.Add( _poisonBreaks1[i] );
			}

			for( int i=0; i<_bubbles.Count; i++ ) {
				MainResources._bubbles.Add( _bubbles[i] );
			}			
			for( int i=0; i<_bubbleBreaks1.Count; i++ ) {
				MainResources._bubbleBreaks1.Add( _bubbleBreaks1[i] );
			}

			// Each box and ice break list is appended separately, so their lengths need not match.
			for( int i=0; i<_boxs.Count; i++ ) {
				MainResources._boxs.Add( _boxs[i] );
			}			
			for( int i=0; i<_boxBreaks1.Count; i++ ) {
				MainResources._boxBreaks1.Add( _boxBreaks1[i] );
			}
			for( int i=0; i<_boxBreaks2.Count; i++ ) {
				MainResources._boxBreaks2.Add( _boxBreaks2[i] );
			}
			for( int i=0; i<_boxBreaks3.Count; i++ ) {
				MainResources._boxBreaks3.Add( _boxBreaks3[i] );
			}

			for( int i=0; i<_ices.Count; i++ ) {
				MainResources._ices.Add( _ices[i] );
			}			
			for( int i=0; i<_iceBreaks1.Count; i++ ) {
				MainResources._iceBreaks1.Add( _iceBreaks1[i] );
			}			
			for( int i=0; i<_iceBreaks2.Count; i++ ) {
				MainResources._iceBreaks2.Add( _iceBreaks2[i] );
			}			
			for( int i=0; i<_iceBreaks3.Count; i++ ) {
				MainResources._iceBreaks3.Add( _iceBreaks3[i] );
			}

			for( int i=0; i<_mboxs.Count; i++ ) {
				MainResources._mboxs.Add( _mboxs[i] );
			}			
			for( int i=0; i<_mboxBreaks.Count; i++ ) {
				MainResources._mboxBreaks.Add( _mboxBreaks[i] );
			}
			
			// Score digit sprites are appended in inspector order, so the order set there becomes
			// their index order in MainResources.
			for( int i=0; i<_scoreNums.Count; i++ ) {
				MainResources._scoreNums.Add( _scoreNums[i] );
			}
			
			for( int i=0; i<_tileObstacleBreaks1.Count; i++ ) {
				MainResources._tileObstacleBreaks1.Add( _tileObstacleBreaks1[i] );
			}
			for( int i=0; i<_tileObstacleBreaks2.Count; i++ ) {
				MainResources._tileObstacleBreaks2.Add( _tileObstacleBreaks2[i] );
			}
			for( int i=0; i<_tileObstacleBreaks3.Count; i++ ) {
				MainResources._tileObstacleBreaks3.Add( _tileObstacleBreaks3[i] );
			}
			
			// The ingredient list is the last one copied before the loaded flag is set.
			for( int i=0; i<_ingredient.Count; i++ ) {
				MainResources._ingredient.Add( _ingredient[i] );
			}
			
			
			// Set only after every copy finishes; if a step throws midway, the flag stays false
			// and a later call appends again to the lists already filled.
			MainResources._isLoaded = true;
		}
	}
}
