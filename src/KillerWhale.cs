/*
 * Plays splash effects at this object's position: each public method restarts its particle system
 * and plays a named sound through SoundManager. Start finds both particle systems by child name,
 * overwriting any inspector assignment.
 */
using UnityEngine;

public class KillerWhale : MonoBehaviour {

    public string bigSplashSound;
    public string splashSound;

    public ParticleSystem bigSplashParticles;
    public ParticleSystem splashParticles;

    void Start()
    {
        bigSplashParticles = transform.Find("BigSplashParticles").GetComponent<ParticleSystem>();
        splashParticles = transform.Find("SplashParticles").GetComponent<ParticleSystem>();
    }


    public void BigSplash()
    {
        // Stopping a running system first lets a new splash begin emitting even while the previous
        // one is still playing.
        if (bigSplashParticles.isPlaying)
        {
            bigSplashParticles.Stop();
        }

        bigSplashParticles.Play();
        SoundManager.Instance.PlaySfxAtPosition(bigSplashSound, transform.position);
    }

    public void Splash()
    {
        if (splashParticles.isPlaying)
        {
            splashParticles.Stop();
        }

        splashParticles.Play();
        SoundManager.Instance.PlaySfxAtPosition(splashSound, transform.position);
    }

}
