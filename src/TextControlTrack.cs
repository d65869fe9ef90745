/*
 * Timeline track whose clips are TextControlAsset, bound to a UI Text.
 */
using UnityEngine.UI;
using UnityEngine.Timeline;

[TrackClipType(typeof(TextControlAsset))]
[TrackBindingType(typeof(Text))]
public class TextControlTrack : TrackAsset
{

}
