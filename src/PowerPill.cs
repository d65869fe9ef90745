/*
 * Power pill map object: hiding turns off its sprite and plays its audio, and showing turns the
 * sprite back on; both components are fetched in Start.
 */
using UnityEngine;
using UnityEngine.Events;
using PowerEffects;

public class PowerPill : MapObject
{

    SpriteRenderer sprite;
    AudioSource playSound;
    // Use this for initialization
    void Start()
    {

        sprite = this.gameObject.GetComponent<SpriteRenderer>();
        playSound = this.gameObject.GetComponent<AudioSource>();


    }

    protected override void HideAfter()
    {
        sprite.enabled = false;
        playSound.Play();
    }

    protected override void ShowAfter()
    {
        sprite.enabled = true;
    }



}
