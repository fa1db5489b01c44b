/*
 * Rebuilds a scroll list from a JSON array of maps, adding one row per entry under the content
 * panel and wiring each row's button to hand its map id and name to the caller's callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScrollViewScript : MonoBehaviour
{
    public GameObject _scrollList;
    public RectTransform _contentPanel;

    private System.Action<int, string> _actionMapId;

    private List<int> _mapIds = new List<int>();

    private int _rowCount = 10;

    private void Start()
    {

    }

    public void SetList(JSONObject mapData, System.Action<int, string> returnMapId)
    {
        _actionMapId = returnMapId;

        _rowCount = _contentPanel.childCount;
        for (int i = 0; i < _rowCount; i++)
        {
            // Removing child 0 each pass clears every old row, because destroying immediately
            // shifts the remaining children down.
            DestroyImmediate(_contentPanel.GetChild(0).gameObject);
        }
        _contentPanel.DetachChildren();

        _mapIds.Clear();

        // Data that is not an array leaves the list empty.
        if (mapData.IsArray)
        {
            _rowCount = mapData.Count;
            for (int i = 0; i < _rowCount; i++)
            {
                GameObject obj = GameObject.Instantiate(_scrollList);
                ScrollListScript list = obj.GetComponent<ScrollListScript>();
                obj.transform.SetParent(_contentPanel);
                obj.transform.localScale = Vector3.one;
                list._mapId.text = mapData[i]["map_id"].str;
                list._mapName.text = mapData[i]["map_name"].str;

                var tempMapName = mapData[i]["map_name"].str;

                list._button.onClick.RemoveAllListeners();
                // Copying i gives each listener its own row index instead of the shared loop
                // variable.
                var tempRowNum = i;
                _mapIds.Add(int.Parse(mapData[i]["map_id"].str));
                list._button.onClick.AddListener(() => {
                    _actionMapId(_mapIds[tempRowNum], tempMapName);
                });

            }
        }

    }
}
