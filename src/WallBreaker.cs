/*
 * A MapObject with particles and a sound. When hidden, the main particles stop and clear, the
 * child particles stop emitting, and the sound plays. When shown, both particle systems restart.
 */
using UnityEngine;
using Fenrolin.EnumHelperExamples;
using UnityEngine.UI;

public class WallBreaker : MapObject
{
    public ParticleSystem mainParticle;
    public ParticleSystem childParticles;
    AudioSource playSound;
    
    void Start()
    {
        playSound = gameObject.GetComponent<AudioSource>();    
    }

    protected override void HideAfter()
    {
        mainParticle.Stop();
        mainParticle.Clear();
        childParticles.Stop();
        playSound.Play();
    }

    protected override void ShowAfter()
    {
        mainParticle.Play();
        childParticles.Play();
    }
}
