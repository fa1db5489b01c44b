/*
 * Spins the object endlessly around local Z, one full turn each second.
 */
using UnityEngine;
using DG.Tweening;

public class Indicate : MonoBehaviour
{
    void Start()
    {
        transform.DOLocalRotate(new Vector3(0f, 0f, 360f), 1f, RotateMode.Fast).SetRelative(true).SetEase(Ease.Linear).SetLoops(-1);
    }
}
