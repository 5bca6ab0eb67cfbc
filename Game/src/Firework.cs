/*
 * Enabling the firework resets it to emitting particles; PlayExplosion toggles the explosion
 * object so it restarts, stops emission, and messages the popup.
 */
using UnityEngine;

public class Firework : MonoBehaviour 
{
    public GameObject Explosion;
    public ParticleSystem Particles;
    public GameObject popup;

    public void OnEnable()
    {
        Explosion.SetActive(false);
        Particles.enableEmission = true;
    }

    public void PlayExplosion()
    {
        Explosion.SetActive(false);
        Explosion.SetActive(true);
        Particles.enableEmission = false;
        popup.SendMessage("StartNextExplosion");
    }
}
