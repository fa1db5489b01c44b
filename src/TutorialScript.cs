/*
 * Holds Inspector references for a tutorial, with no behaviour of its own: four canvases, three
 * hand images, a description text, three circle buttons and item sprites.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class TutorialScript : MonoBehaviour
{
	public GameObject _canvas1;
	public GameObject _canvas2;
	public GameObject _canvas3;
	public GameObject _canvas4;

	public GameObject _handImage1;
	public GameObject _handImage2;
	public GameObject _handImage3;

	public Text _description;

	public Button _circle1;
	public Button _circle2;
	public Button _circle3;

	public Sprite[] _itemImages;
}
