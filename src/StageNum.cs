/*
 * Shows a stage number of one to four digits as sprites on four child images, taking each digit's
 * sprite from MapUIObjects.Instance._stageNums by its value. Start draws the inspector value
 * _stageNum, and setNum can be called later to redraw. Children fill from the right: the last
 * child always holds the ones digit and unused leading children are hidden.
 */
using UnityEngine;

public class StageNum : MonoBehaviour
{
    /// <summary>
    /// Kept as a string because its length decides how many digit images are shown; it must parse
    /// as an integer or int.Parse throws.
    /// </summary>
    public string _stageNum = "1";

    // Start is called before the first frame update
    void Start()
    {
        setNum(_stageNum);
    }

    public void setNum(string stageNum)
    {        
        // Length counts characters, so "07" takes the two-digit branch; lengths outside 1 to 4
        // match no branch and leave the children as they were.
        if (stageNum.Length == 1)
        {            
            transform.GetChild(0).gameObject.SetActive(false);
            transform.GetChild(1).gameObject.SetActive(false);
            transform.GetChild(2).gameObject.SetActive(false);
            transform.GetChild(3).gameObject.SetActive(true);
            // A single digit sits at x = 0; with more digits the shown children are spaced 20
            // units apart around zero, e.g. -10 and 10 for two.
            transform.GetChild(3).localPosition = new Vector3(0f, 13f, 0);
            int temp = int.Parse(stageNum);
            // The value is used straight as an index, so _stageNums must hold the sprites for
            // digits 0 to 9 in order.
            transform.GetChild(3).GetComponent<UnityEngine.UI.Image>().sprite = MapUIObjects.Instance._stageNums[temp];
        }
        else if (stageNum.Length == 2)
        {
            transform.GetChild(0).gameObject.SetActive(false);
            transform.GetChild(1).gameObject.SetActive(false);
            transform.GetChild(2).gameObject.SetActive(true);
            transform.GetChild(2).localPosition = new Vector3(-10f, 13f, 0);            
            transform.GetChild(3).gameObject.SetActive(true);
            transform.GetChild(3).localPosition = new Vector3(10f, 13f, 0);
            int temp = int.Parse(stageNum);
            
            // For "47": 47 / 10 = 4 goes to child 2 and 47 % 10 = 7 to child 3.
            int num10 = temp / 10;
            int num1 = temp % 10;            
            transform.GetChild(2).GetComponent<UnityEngine.UI.Image>().sprite = MapUIObjects.Instance._stageNums[num10];
            transform.GetChild(3).GetComponent<UnityEngine.UI.Image>().sprite = MapUIObjects.Instance._stageNums[num1];
        }
        else if (stageNum.Length == 3)
        {
            transform.GetChild(0).gameObject.SetActive(false);
            transform.GetChild(1).gameObject.SetActive(true);            
            transform.GetChild(1).localPosition = new Vector3(-20f, 13f, 0);
            transform.GetChild(2).gameObject.SetActive(true);            
            transform.GetChild(2).localPosition = new Vector3(0f, 13f, 0);
            transform.GetChild(3).gameObject.SetActive(true);
            transform.GetChild(3).localPosition = new Vector3(20f, 13f, 0);
            

            int temp = int.Parse(stageNum);
            
            int num100 = temp / 100;
            // For "305": 305 / 100 = 3, (305 % 100) / 10 = 0 and 5 % 10 = 5, placed on children 1,
            // 2 and 3.
            int num10 = (temp % 100) / 10;
            int num1 = (temp % 100) % 10;            
            transform.GetChild(1).GetComponent<UnityEngine.UI.Image>().sprite = MapUIObjects.Instance._stageNums[num100];
            transform.GetChild(2).GetComponent<UnityEngine.UI.Image>().sprite = MapUIObjects.Instance._stageNums[num10];
            transform.GetChild(3).GetComponent<UnityEngine.UI.Image>().sprite = MapUIObjects.Instance._stageNums[num1];
        }
        else if (stageNum.Length == 4)
        {
            transform.GetChild(0).gameObject.SetActive(true);
            transform.GetChild(0).localPosition = new Vector3(-30f, 13f, 0);
            transform.GetChild(1).gameObject.SetActive(true);
            transform.GetChild(1).localPosition = new Vector3(-10f, 13f, 0);
            transform.GetChild(2).gameObject.SetActive(true);
            transform.GetChild(2).localPosition = new Vector3(10f, 13f, 0);
            transform.GetChild(3).gameObject.SetActive(true);
            transform.GetChild(3).localPosition = new Vector3(30f, 13f, 0);

            int temp = int.Parse(stageNum);
            // For "1208": 1208 / 1000 = 1, 208 / 100 = 2, 8 / 10 = 0 and 8 % 10 = 8, left to right
            // on children 0 to 3.
            int num1000 = temp / 1000;
            int num100 = (temp % 1000) / 100;
            int num10 = ((temp % 1000) % 100) / 10;
            int num1 = ((temp % 1000) % 100) % 10;
            transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = MapUIObjects.Instance._stageNums[num1000];
            transform.GetChild(1).GetComponent<UnityEngine.UI.Image>().sprite = MapUIObjects.Instance._stageNums[num100];
            transform.GetChild(2).GetComponent<UnityEngine.UI.Image>().sprite = MapUIObjects.Instance._stageNums[num10];
            transform.GetChild(3).GetComponent<UnityEngine.UI.Image>().sprite = MapUIObjects.Instance._stageNums[num1];
        }        
    }
}
