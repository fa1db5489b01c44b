/*
 * Animates a loading label by setting the Text on the third child to "Loading" followed by zero to
 * three dots, 0.2 seconds apart, in an endlessly looping DOTween sequence. The sequence is kept in
 * a field so that OnDestroy can kill it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class LoadingScript : MonoBehaviour
{
    Sequence _globalSeq;
    // Use this for initialization
    void Start()
    {
        var seq = DOTween.Sequence();
        seq.AppendCallback(()=>{
            transform.GetChild(2).GetComponent<Text>().text = "Loading";
        });
        seq.AppendInterval(.2f);
        seq.AppendCallback(()=>{
            transform.GetChild(2).GetComponent<Text>().text = "Loading.";
        });
        seq.AppendInterval(.2f);
        seq.AppendCallback(()=>{
            transform.GetChild(2).GetComponent<Text>().text = "Loading..";
        });
        seq.AppendInterval(.2f);
        seq.AppendCallback(()=>{
            transform.GetChild(2).GetComponent<Text>().text = "Loading...";
        });
        seq.AppendInterval(.2f);

        // A loop count of -1 repeats without end, and each cycle lasts 0.8 seconds.
        seq.SetLoops(-1);

        _globalSeq = seq;
    }
	
    void OnDestroy(){
        // Killing the sequence stops the endless loop from outliving this object.
        _globalSeq.Kill();
    }

}
