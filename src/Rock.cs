/*
 * Hiding hides the rock sprite, replays the explosion animation from its start and plays the
 * sound; showing restores the sprite.
 */
using UnityEngine;

public class Rock : MapObject
{

    public SpriteRenderer mainRock;
    public AudioSource explodeSound;
    public Animator rockExploder;
    protected override void HideAfter()
    {
        mainRock.enabled = false;

        rockExploder.Play("rockExplosion", 0, 0f);

        explodeSound.Play();
    }

    protected override void ShowAfter()
    {
        mainRock.enabled = true;
    }
}
