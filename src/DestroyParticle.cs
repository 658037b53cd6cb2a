/*
 * Removes its GameObject once the attached ParticleSystem reports it is no longer alive; without a
 * ParticleSystem it never does.
 */
using UnityEngine;

public class DestroyParticle : MonoBehaviour
{
    ParticleSystem ps;

    // Start is called before the first frame update
    void Start()
    {
        ps = GetComponent<ParticleSystem>();
    }

    // Update is called once per frame
    void Update()
    {
        if (ps != null && ps.IsAlive() == false)
        {
            Destroy(gameObject);
        }
    }
}
