/*
 * On start, initializes the Tile component on each child and stores every child transform in the
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlockTiles : MonoBehaviour
{
    public List<Transform> _tiles = new List<Transform>();
    void Start()
    {
        for(int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).GetComponent<Tile>().Init();
            _tiles.Add(transform.GetChild(i));
        }
    }
}
