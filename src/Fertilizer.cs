using UnityEngine;


[RequireComponent(typeof(AudioSource))]
public class Fertilizer : MapObject
{
    [SerializeField]
    SpriteRenderer fertilizer;
    [SerializeField]
    AudioSource gotFertilizer;
    [SerializeField]
    GameObject bitsPrefab;
    [SerializeField]
    float[] pitches = new float[4];

    GameObject currentbitPrefab;

    private void Start()
    {
        //assumed to be rotated around for 360 movement variation
        transform.Rotate(Vector3.forward, Random.Range(0f, 360f));
    }

    protected override void HideAfter()
    {
        int pitchIndex = 0;

        // Counts past the pitch table reuse the first pitch, not the last.
        if(growtoward.fertilizerStepCount < pitches.Length)
        {
            pitchIndex = growtoward.fertilizerStepCount;
        }
        gotFertilizer.pitch = pitches[pitchIndex];
        //crunchy sound
        gotFertilizer.Play();


        //visual
        fertilizer.enabled = false;
        //animate bits flying out of it
        if (bitsPrefab != null)
        {
            // Bits are parented here so ShowAfter can remove any that remain.
            currentbitPrefab = Instantiate(bitsPrefab, transform);
            currentbitPrefab.transform.localPosition = Vector3.zero;
        }
    }

    protected override void ShowAfter()
    {
        //set the graphic visual back on
        fertilizer.enabled = true;

        //get rid of any temp bits
        if (currentbitPrefab != null)
        {
            Destroy(currentbitPrefab);
        }
    }

}
