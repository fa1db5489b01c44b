/*
 * Draws a score as up to three digit sprites taken from a shared list, one fixed child object per
 * place (hundreds, tens, ones), and shifts them so the visible digits stay centred.
 */
using UnityEngine;

public class ScoreCanvas : MonoBehaviour
{
    void Start()
    {
        
    }

    public void SetScore(int score)
    {
        // Splits into decimal digits, so 257 gives 2, 5 and 7; a score of 1000 or more yields a
        // hundreds value of 10 or more.
        int hundreds = score / 100; //100자리
        int tens = (score % 100) / 10; //10자리
        int single = score % 10; //1자리

        if (hundreds > 0 && hundreds < MainResources._scoreNums.Count)
        {
            transform.GetChild(0).gameObject.SetActive(true);
            transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = MainResources._scoreNums[hundreds];
            transform.GetChild(0).localPosition = new Vector3(-0.3f, 0f);
            // Each digit's own child renderer receives the same sprite as its parent.
            transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().sprite = MainResources._scoreNums[hundreds];
        }
        
        //10의 자리
        if(hundreds <= 0 && tens > 0 || hundreds > 0 && tens <= 0 || hundreds > 0 && tens > 0)
        {
            // The condition above reduces to hundreds or tens being nonzero, so 105 shows its zero
            // tens while 7 shows none.
            if (tens < MainResources._scoreNums.Count)
            {
                transform.GetChild(1).gameObject.SetActive(true);
                transform.GetChild(1).GetComponent<SpriteRenderer>().sprite = MainResources._scoreNums[tens];
                transform.GetChild(1).GetChild(0).GetComponent<SpriteRenderer>().sprite = MainResources._scoreNums[tens];
                if (hundreds > 0)
                {
                    transform.GetChild(1).localPosition = new Vector3(0f, 0f);
                }
                else
                {
                    transform.GetChild(1).localPosition = new Vector3(-0.15f, 0f);
                }
            }
            
        }
        
        //1의 자리
        if(single < MainResources._scoreNums.Count)
        {
            transform.GetChild(2).gameObject.SetActive(true);
            transform.GetChild(2).GetComponent<SpriteRenderer>().sprite = MainResources._scoreNums[single];
            transform.GetChild(2).GetChild(0).GetComponent<SpriteRenderer>().sprite = MainResources._scoreNums[single];

            // Ones goes to 0.3 beside hundreds at -0.3, to 0.15 beside tens at -0.15, or stays
            // centred alone; 42 puts 4 at -0.15 and 2 at 0.15.
            if (hundreds > 0)
            {
                transform.GetChild(2).localPosition = new Vector3(0.3f, 0f);
            }
            else if(tens > 0)
            {
                transform.GetChild(2).localPosition = new Vector3(0.15f, 0f);
            }
            else
            {
                transform.GetChild(2).localPosition = new Vector3(0f, 0f);
            }
        }
    }
}
