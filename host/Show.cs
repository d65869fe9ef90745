/*
 * Renders the live scene as text: Tree picks either every active root or one object by path, and
 * Print writes each object on one indented line with its place, turn and scale where they differ,
 * plus a phrase per component from Describe, then recurses into active children. An object with a
 * MapLoader gets a 5 by 8 letter grid from Board in place of its children, unless that object was
 * asked for by path. An Image with a texture also gets its pixels as rows of hex colours.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    /// <summary>Prints the active objects as an indented tree, each with what a player could see of it.</summary>
    public static class Show
    {
        /// <summary>
        /// At most two decimals, trailing zeros dropped, invariant culture: 2f gives "2", 1.5f
        /// "1.5", 0.333f "0.33". Print compares these strings with "0" and "1", so rounding noise
        /// such as 0.9999 for 1 counts as no difference.
        /// </summary>
        static string F(float v) { return v.ToString("0.##", CultureInfo.InvariantCulture); }

        public static string Tree(string path)
        {
            StringBuilder sb = new StringBuilder();
            if (path.Length == 0)
            {
                foreach (GameObject root in Engine.Roots) if (root.activeSelf) Print(root, 0, sb, false);
                return sb.ToString();
            }
            GameObject g = Engine.Find(path);
            if (g == null || !g.activeInHierarchy) return "no active object at " + path + "\n";
            // tiles is true only here, so a map object named directly also lists its children
            // after its board.
            Print(g, 0, sb, true);
            return sb.ToString();
        }

        static void Print(GameObject g, int depth, StringBuilder sb, bool tiles)
        {
            string pad = new string(' ', depth * 2);
            List<string> parts = new List<string>();
            // The test is on local position but the world position is printed, so an object at its
            // parent's origin shows no place even when the parent has moved.
            if (g.transform.localPosition != Vector3.zero) parts.Add("at " + F(g.transform.position.x) + "," + F(g.transform.position.y));
            // Turn and scale as seen, where they differ from the parent's.
            float turn = Mathf.DeltaAngle(0f, g.transform.eulerAngles.z);
            // Parent at 90 and child at world 270: turn is -90, the difference from the parent is
            // 180, so "turned -90" prints; a child at 90 under that parent prints nothing.
            if (F(Mathf.DeltaAngle(g.transform.parent == null ? 0f : g.transform.parent.eulerAngles.z, turn)) != "0") parts.Add("turned " + F(turn));
            Vector3 scale = g.transform.lossyScale;
            // Tested on local scale, printed as lossyScale: local 2 under a parent at 3 prints
            // "scale 6,6".
            if (F(g.transform.localScale.x) != "1" || F(g.transform.localScale.y) != "1") parts.Add("scale " + F(scale.x) + "," + F(scale.y));
            foreach (Component c in g.GetComponents<Component>()) Describe(c, parts);
            sb.Append(pad).Append(g.name);
            if (parts.Count > 0) sb.Append(": ").Append(string.Join("; ", parts));
            sb.AppendLine();
            MapLoader map = g.GetComponent<MapLoader>();
            if (map != null) Board(map, pad + "  ", sb);
            // Rows start at the highest y so the picture reads top-down.
            if (g.GetComponent<Image>() is Image i && i.sprite != null && i.sprite.texture is Texture2D t)
                for (int y = t.height - 1; y >= 0; y--)
                    sb.Append(pad).Append("  | ").AppendLine(string.Join(" ", Enumerable.Range(0, t.width).Select(x => ColorUtility.ToHtmlStringRGB(t.GetShownPixel(x, y)))));
            if (map != null && !tiles) return;
            for (int n = 0; n < g.transform.childCount; n++)
            {
                GameObject child = g.transform.GetChild(n).gameObject;
                if (child.activeSelf) Print(child, depth + 1, sb, false);
            }
        }

        /// <summary>8 rows of 5 letters, top row first: the level file's letters, '.' for empty, lower case
        /// ('-' for '=', '+' for '*') where the tile object is hidden, '@' on the player's cell.</summary>
        static void Board(MapLoader map, string pad, StringBuilder sb)
        {
            // Indexed by the tile enum's integer value, so the enum's order must match this
            // string; value 0 is ' ', printed as '.'.
            const string letters = " FRPOLH=TI*";
            growtoward player = map.player;
            // Fixed 5 by 8, so map.tiles must be at least that size.
            for (int y = 7; y >= 0; y--)
            {
                sb.Append(pad).Append("| ");
                for (int x = 0; x < 5; x++)
                {
                    char c = letters[(int)map.tiles[x, y]];
                    if (c == ' ') c = '.';
                    else if (!MapLoader.IsTileActive(x, y)) c = c == '=' ? '-' : c == '*' ? '+' : char.ToLowerInvariant(c);
                    // growTo is rounded to a cell and drawn over any tile, hidden or not: (2.4,
                    // 6.6) marks x 2 in the top row; with no player nothing is marked.
                    if (player != null && Mathf.RoundToInt(player.growTo.x) == x && Mathf.RoundToInt(player.growTo.y) == y) c = '@';
                    sb.Append(c);
                }
                sb.AppendLine();
            }
        }

        static void Describe(Component c, List<string> parts)
        {
            string off = c is Behaviour b && !b.enabled ? " (off)" : "";
            // The first matching case wins; the MonoBehaviour case comes last and only for
            // disabled scripts, so an enabled script without a case of its own adds nothing.
            switch (c)
            {
                case Text t: parts.Add("text \"" + t.text.Replace("\n", "\\n").Replace("\r", "") + "\"" + off); break;
                case Button bt: parts.Add("button" + (bt.IsInteractable() ? "" : " (not interactable)") + off); break;
                case Slider s: parts.Add("slider " + F(s.value)); break;
                case Toggle tg: parts.Add("toggle " + (tg.isOn ? "on" : "off")); break;
                case InputField f: parts.Add("input \"" + f.text + "\""); break;
                case Image i: parts.Add("image" + (!i.enabled ? " hidden" : i.color == Color.white ? "" : " #" + ColorUtility.ToHtmlStringRGB(i.color) + (i.color.a < 1 ? " alpha " + F(i.color.a) : ""))); break;
                case RawImage r: parts.Add("raw image alpha " + F(r.color.a)); break;
                case CanvasGroup cg: parts.Add("group alpha " + F(cg.alpha) + (cg.interactable ? "" : " not interactable")); break;
                case SpriteRenderer sr:
                    parts.Add("sprite " + (sr.enabled ? "shown" + (sr.color.a < 1 ? " alpha " + F(sr.color.a) : "") : "hidden") + (sr.flipX ? " flipX" : "") + (sr.flipY ? " flipY" : ""));
                    break;
                case LineRenderer lr:
                    parts.Add("line " + lr.positionCount + " points" + (lr.enabled ? "" : " (hidden)") + " colours " + string.Join(" ", lr.colorGradient.colorKeys.Select(k => ColorUtility.ToHtmlStringRGB(k.color) + "@" + F(k.time))));
                    break;
                case ParticleSystem ps: parts.Add("particles " + (ps.isPlaying ? "playing " : "stopped ") + ps.particleCount); break;
                // Never-played sounds, and enabled colliders below, add nothing.
                case AudioSource a: if (a.timesPlayed > 0) parts.Add("sound played " + a.timesPlayed + "x, pitch " + F(a.pitch) + (a.isPlaying ? " (playing)" : "")); break;
                case BoxCollider2D bc: if (!bc.enabled) parts.Add("collider off"); break;
                case Animator an:
                    // False bools drop, true ones show by name alone, the rest as name=value:
                    // Run=true, Jump=false, Speed=1.5f give "Run, Speed=1.5"; a trigger left set
                    // is stored as a true bool, so it shows by name.
                    List<string> p = an.Parameters.Where(kv => !(kv.Value is bool v) || v).Select(kv => kv.Value is bool ? kv.Key : kv.Key + "=" + (kv.Value is float fl ? F(fl) : kv.Value)).ToList();
                    if (an.currentState != null || p.Count > 0)
                        parts.Add("animator " + (an.currentState ?? "-") + (an.isPlayingClip ? " (playing)" : "") + (p.Count > 0 ? " [" + string.Join(", ", p) + "]" : ""));
                    break;
                case UnityEngine.Playables.PlayableDirector d: if (d.state == UnityEngine.Playables.PlayState.Playing) parts.Add("timeline at " + F((float)d.time)); break;
                case SaveData sd when sd.AM != null:
                    sd.AM.GetFloat("Music", out float music);
                    sd.AM.GetFloat("Sound", out float sound);
                    parts.Add("mixer Music " + F(music) + " dB, Sound " + F(sound) + " dB");
                    break;
                case MonoBehaviour m when off.Length > 0: parts.Add(m.GetType().Name + off); break;
            }
        }
    }
}
