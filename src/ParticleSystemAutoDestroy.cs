/*
 * Destroys its GameObject once the attached ParticleSystem has no live particles left.
 */
using UnityEngine;

public class ParticleSystemAutoDestroy : MonoBehaviour
{
    private ParticleSystem ps;

    public void Start()
    {
        ps = GetComponent<ParticleSystem>();
    }

    public void Update()
    {
        if (ps && !ps.IsAlive())
            Destroy(gameObject);
    }
}
