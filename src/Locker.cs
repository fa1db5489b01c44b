/*
 * Plays a one-shot unlock effect. Disappear first halts the Animator. The lock then switches to
 * the unlocked sprite, and the chain steps through the MapUIObjects chain frames and fades.
 * Finally the particle appears, every image fades out, and the object deactivates once the lock
 * has faded.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using System;

public class Locker : MonoBehaviour
{

    public Image[] _imageMagicCircles;
    public Image _book;
    public Image _chain;
    public Image _lock;
    public GameObject _particle;

    public void Disappear(Action complete)
    {
        GetComponent<Animator>().Stop();
        GetComponent<Animator>().enabled = false;

        var seq = DOTween.Sequence();

        seq.AppendInterval(.3f);
        seq.AppendCallback(()=>{
            _lock.sprite = MapUIObjects.Instance._lockerUnLock;
        });

        // Each chain frame adds 0.1 s after the 0.3 s opening wait. With three frames, for
        // example, the chain fade starts at 0.6 s.
        for(int i =0; i<MapUIObjects.Instance._lockerChains.Length; i ++){
            int index = i;
            seq.AppendCallback(()=>{
                _chain.sprite = MapUIObjects.Instance._lockerChains[index];
            });
            seq.AppendInterval(.1f);
        }
        // This tween sits outside the sequence, so it starts with the unlock at 0.3 s and lasts
        // 0.6 s whatever the frame count.
        _lock.transform.DOScale(new Vector3(1.5f,1.5f), .6f).SetDelay(.3f);
        seq.AppendCallback(()=>{
            _chain.DOFade(0f,.3f);
        });
        seq.AppendInterval(.3f);
        seq.OnComplete(()=>{
            _particle.SetActive(true);
            for(int i=0; i<_imageMagicCircles.Length; i++){
                _imageMagicCircles[i].DOFade(0f, .3f);
            }
            _book.DOFade(0f, .3f);
            for(int i=0; i<_book.transform.childCount; i++){
                // Each child of the book must itself have a first child carrying an Image.
                _book.transform.GetChild(i).GetChild(0).GetComponent<Image>().DOFade(0f, .3f);
            }

            _lock.DOFade(0f, .3f).OnComplete(()=>gameObject.SetActive(false));

            // The callback is invoked as soon as the fades begin, not when they finish.
            complete();
        });
    }
}
