/*
 * Holds one list row's button plus its map id and name labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollListScript : MonoBehaviour
{
    public Button _button;
    public Text _mapId;
    public Text _mapName;
}
