using UnityEngine;
using DG.Tweening;

/// <summary>
/// The piece inside a BlockCover: its kind, colour and special power, drawn by its sprite, face and wings.
/// Init reads the kind (as the stage data set it, or the editor's brush) and sets up the piece; a None kind rolls a colour.
/// </summary>
public class Block : MonoBehaviour
{
	public BlockType _blockType;
	public HelperType _helperType;
	/// <summary>
	/// The colour, 1 to 6 (0 for pieces without one); the cover's _blockNumber holds the same.
	/// </summary>
	public int _blockNumber;
	public bool _isObstacle;
	public bool _isHelper;
	public SpriteRenderer _spriteRenderer;
	public SpriteRenderer _face;
	public Animator _animator;
	public GameObject _wings;
	public GameObject _particle;
	public GameObject _starEffect;

	BlockCover Cover
	{
		get { return GetComponentInParent<BlockCover>(); }
	}

	public void Init()
	{
		BlockCover cover = Cover;
		// In the level editor a placed piece is the chosen brush.
		if (BlockController.Instance._isMapEditor && !StaticValues._isRunning && StaticValues._selectedItemNum != BlockType.None)
			_blockType = StaticValues._selectedItemNum;
		// The pieces the rescue goal counts (the erasing brush takes them back).
		if (_blockType == BlockType.Alien1 || _blockType == BlockType.BoxObstacle2_7 || _blockType == BlockType.ChainObstacle1_7 || _blockType == BlockType.BubbleObstacle1_7)
			StaticValues._rescueCount[0]++;
		int type = (int)_blockType;
		int colour = 0;
		_isObstacle = false;
		_isHelper = false;
		_helperType = HelperType.None;

		if (_blockType == BlockType.None || StaticValues.IsBlock(_blockType))
		{
			colour = _blockType == BlockType.None ? Random.Range(1, StaticValues._blockCount + 1) : type;
			_blockType = (BlockType)colour;
		}
		else if (type >= (int)BlockType.LineWHelper && type <= (int)BlockType.ColorBHelper6)
		{
			// A special piece: its band is the helper kind, the offset in the band its colour (0 rolls one).
			int band = type / 20 * 20;
			colour = type - band;
			if (colour == 0)
				colour = Random.Range(1, StaticValues._blockCount + 1);
			_blockType = (BlockType)(band + colour);
			_helperType = (HelperType)band;
			_isHelper = true;
		}
		else if (type >= (int)BlockType.Alien1 && type <= (int)BlockType.Alien6)
		{
			colour = 0;
		}
		else if (type >= (int)BlockType.ChainObstacle1 && type < (int)BlockType.LineWHelper || type >= (int)BlockType.MBoxObstacle1)
		{
			// An obstacle; the cover sets it up from its kind and colour (OnInitBlock).
			if (type >= (int)BlockType.ChainLineWHelper)
			{
				// A special piece under a chain, ice, cloud, poison or bubble: a band of ten for each of the four kinds.
				colour = type % 10;
				_helperType = (HelperType)((int)HelperType.Width1Line + (type - (int)BlockType.ChainLineWHelper) / 10 % 4 * 20);
				_isHelper = true;
			}
			else if (StaticValues.IsBoxObstacle(_blockType))
			{
				// The box keeps its kind in the colour number: MakeBoxBlock turns it back into the kind.
				colour = type;
			}
			else if (type < (int)BlockType.LavaObstacle1 || StaticValues.IsBoxObstacle2(_blockType))
			{
				// A coloured block under a chain, bubble, cloud, poison or ice; 0 rolls the colour, 7 holds an alien.
				int offset = type % 10;
				colour = offset == 0 ? Random.Range(1, StaticValues._blockCount + 1) : offset == 7 ? 0 : offset;
			}
			SetCover(cover, colour);
			_isObstacle = true;
			ShowSprite();
			if (cover != null)
				cover.OnInitBlock();
			return;
		}

		_blockNumber = colour;
		if (cover != null)
			cover._blockNumber = colour;
		ShowSprite();
	}

	void SetCover(BlockCover cover, int colour)
	{
		_blockNumber = colour;
		if (cover != null)
			cover._blockNumber = colour;
	}

	/// <summary>
	/// Draws the piece: its colour, its special piece, an ingredient or an alien.
	/// </summary>
	void ShowSprite()
	{
		if (_spriteRenderer == null)
			return;
		int type = (int)_blockType;
		Sprite sprite = null;
		if (_helperType == HelperType.ColorBomb)
			sprite = MainResources._block_all;
		else if (_helperType == HelperType.Width1Line)
			sprite = Pick(MainResources._block_helper1, _blockNumber - 1);
		else if (_helperType == HelperType.Height1Line)
			sprite = Pick(MainResources._block_helper2, _blockNumber - 1);
		else if (_helperType == HelperType.Bomb)
			sprite = Pick(MainResources._block_helper3, _blockNumber - 1);
		else if (StaticValues.IsIngredient(_blockType))
			sprite = Pick(MainResources._ingredient, type - (int)BlockType.Ingredient1);
		else if (type >= (int)BlockType.Alien1 && type <= (int)BlockType.Alien6 || _blockNumber == 0)
			sprite = MainResources._alien1;
		else
			sprite = ColourSprite(_blockNumber);
		_spriteRenderer.sprite = sprite;
		_spriteRenderer.enabled = true;
	}

	static Sprite Pick(System.Collections.Generic.List<Sprite> sprites, int index)
	{
		return index >= 0 && index < sprites.Count ? sprites[index] : null;
	}

	static Sprite ColourSprite(int colour)
	{
		switch (colour)
		{
			case 1: return MainResources._block1;
			case 2: return MainResources._block2;
			case 3: return MainResources._block3;
			case 4: return MainResources._block4;
			case 5: return MainResources._block5;
			default: return MainResources._block6;
		}
	}

	/// <summary>
	/// Back to an empty piece for the pool: the next Init rolls a new colour.
	/// </summary>
	public void Reset()
	{
		_blockType = BlockType.None;
		_helperType = HelperType.None;
		_blockNumber = 0;
		_isObstacle = false;
		_isHelper = false;
	}

	/// <summary>
	/// Shows the piece's face again and takes off what a special state added.
	/// </summary>
	public void OnResetBlock()
	{
		if (_spriteRenderer != null)
			_spriteRenderer.enabled = true;
		if (_face != null)
			_face.gameObject.SetActive(true);
		RemoveMaterial();
		RemoveParticle();
		RemoveStarEffect();
		SetWings(false);
	}

	/// <summary>
	/// Takes the kind, colour and look of another piece (a belt passes its pieces on this way).
	/// </summary>
	public void CloneBlock(Block origin)
	{
		_blockType = origin._blockType;
		_helperType = origin._helperType;
		_blockNumber = origin._blockNumber;
		_isObstacle = origin._isObstacle;
		_isHelper = origin._isHelper;
		_spriteRenderer.sprite = origin._spriteRenderer.sprite;
		_spriteRenderer.enabled = origin._spriteRenderer.enabled;
		_face.gameObject.SetActive(origin._face.gameObject.activeSelf);
	}

	/// <summary>
	/// Turns the piece into a special piece of its colour; with isEffect it pops as it changes.
	/// </summary>
	public void OnChangeBlock(HelperType type, bool isEffect)
	{
		_helperType = type;
		_isHelper = type != HelperType.None;
		if (type == HelperType.ColorBomb)
			_blockType = BlockType.ColorBHelper;
		else if (type != HelperType.None)
			_blockType = (BlockType)((int)type / 20 * 20 + _blockNumber);
		ShowSprite();
		if (isEffect)
		{
			transform.DOKill(true);
			transform.DOPunchScale(new Vector3(0.3f, 0.3f, 0f), 0.3f, 5);
		}
	}

	public void RemoveParticle()
	{
		if (_particle != null)
			_particle.SetActive(false);
	}

	public void RemoveMaterial()
	{
		if (_spriteRenderer != null)
			_spriteRenderer.material = null;
	}

	public void RemoveStarEffect()
	{
		if (_starEffect != null)
			_starEffect.SetActive(false);
	}

	/// <summary>
	/// A glow on the piece: its brightness rises to the given level over the duration, this many times.
	/// </summary>
	public void SetMaterial(float brightness, float duration, int loops)
	{
		_spriteRenderer.material = new Material(_spriteRenderer.material) { color = new Color(1f, 1f, 1f, 1f) };
		_spriteRenderer.material.DOFade(brightness, duration).SetLoops(loops, LoopType.Yoyo);
	}

	/// <summary>
	/// The wings a piece wears while it rides a belt out of the board.
	/// </summary>
	public void SetWings(bool isOn)
	{
		if (_wings != null)
			_wings.SetActive(isOn);
	}

	public void OnStartFaceAnimation()
	{
		if (_animator != null && _blockNumber > 0)
			_animator.Play("Face" + _blockNumber);
	}

	public void OnStopFaceAnimation()
	{
		if (_animator != null)
			_animator.Play("Idle");
	}

	/// <summary>
	/// Fades the piece and its face to the alpha over the duration, after the delay.
	/// </summary>
	public void FadeBlock(float alpha, float duration, float delay)
	{
		_spriteRenderer.DOFade(alpha, duration).SetDelay(delay);
		if (_face != null)
			_face.DOFade(alpha, duration).SetDelay(delay);
	}
}
