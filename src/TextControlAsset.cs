using UnityEngine;
using UnityEngine.Playables;

[System.Serializable]
public class TextControlAsset : PlayableAsset
{
    //message to type
    public TextControlBehavior template;

    //create the playable but its scripted with message and timing variables
    public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
    {
        // The template's fields are copied into each clip's behaviour, so every clip gets its own
        // message and timing.
        var playable = ScriptPlayable<TextControlBehavior>.Create(graph, template);
        return playable;
    }
}
