/*
 * On particle collision, restarts the bounce object by deactivating then reactivating it.
 */
using UnityEngine;

public class Tears : MonoBehaviour
{
    public GameObject bounceParticle;
    private void OnParticleCollision(GameObject other)
    {
        bounceParticle.SetActive(false);
        bounceParticle.SetActive(true);
    }
}
