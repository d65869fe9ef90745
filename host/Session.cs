/*
 * Drives a scene from typed commands. The constructor resets the static Engine state, installs
 * Scenes.Build as the scene builder, loads the scene and runs one frame so Start and the first
 * Update have run. Each Run then parses one command and applies it as key, mouse, pointer or UI
 * input, an ad result, a wait or a tree listing, running frames as that command needs. All Engine
 * state is static, so a second Session resets the same state the first one uses.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Monetization;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    /// <summary>A running player: the scene and the commands a player types.</summary>
    public class Session
    {
        public Session(int scene, string dataPath = null)
        {
            Engine.DataPath = dataPath;
            Engine.QuitRequested = false;
            Engine.Log.Clear();
            Engine.Errors.Clear();
            Engine.SceneBuilder = Scenes.Build;
            Engine.LoadScene(scene);
            Engine.Frame();
        }

        public bool Ended => Engine.QuitRequested;

        public string TakeLog()
        {
            StringBuilder sb = new StringBuilder();
            foreach (string l in Engine.Log) sb.AppendLine(l);
            Engine.Log.Clear();
            return sb.ToString();
        }

        /// <summary>
        /// Invariant culture, so "0.5" parses the same on any locale; a malformed number throws
        /// FormatException out of Run.
        /// </summary>
        static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        /// <summary>Runs one command and returns what it printed and the Debug.Log lines of that time.</summary>
        public string Run(string line)
        {
            // Only the first space splits the command off, then the rest is split again without
            // empty entries: "type Canvas/Name Bob  Smith" gives args [Canvas/Name, Bob, Smith].
            string[] words = line.Trim().Split(' ', 2);
            string rest = words.Length > 1 ? words[1] : "";
            string[] args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string output = "";
            GameObject target = null;
            if (new[] { "click", "hold", "type", "slide" }.Contains(words[0]))
            {
                // Start runs first so objects activated since the last frame are set up before the
                // lookup and the events; a missing or inactive target returns without running a
                // frame.
                Engine.RunStarts();
                target = Engine.Find(args.Length > 0 ? args[0] : "");
                if (target == null || !target.activeInHierarchy) return "no active object at " + (args.Length > 0 ? args[0] : "") + Environment.NewLine;
            }
            switch (words[0])
            {
                case "key":
                    // IsDefined turns down numeric strings such as "999", which TryParse accepts
                    // but which name no KeyCode.
                    if (!Enum.TryParse(rest.Trim(), out KeyCode key) || !Enum.IsDefined(key))
                    {
                        output = "unknown key: " + rest.Trim() + Environment.NewLine;
                        break;
                    }
                    Input.PressKey(key);
                    Engine.Frame();
                    break;
                case "mouse":
                    Input.PressMouse(Number(args[0]), Number(args[1]));
                    Engine.Frame();
                    break;
                case "click":
                    EventSystem.Pointer<IPointerEnterHandler>(target, (h, d) => h.OnPointerEnter(d));
                    EventSystem.Pointer<IPointerDownHandler>(target, (h, d) => h.OnPointerDown(d));
                    EventSystem.Pointer<IPointerUpHandler>(target, (h, d) => h.OnPointerUp(d));
                    // Reported only when the click dispatch returns false and the target has no
                    // IPointerDownHandler, so a control that acts on press alone is not reported.
                    if (!EventSystem.Pointer<IPointerClickHandler>(target, (h, d) => h.OnPointerClick(d)) && target.GetComponent<IPointerDownHandler>() == null)
                        output = "nothing takes a click at " + args[0] + Environment.NewLine;
                    Engine.Frame();
                    break;
                case "hold":
                    EventSystem.Pointer<IPointerDownHandler>(target, (h, d) => h.OnPointerDown(d));
                    Engine.Wait(Number(args[1]));
                    // If a quit came during the wait, Wait stopped early and no up event is sent.
                    if (!Engine.QuitRequested) EventSystem.Pointer<IPointerUpHandler>(target, (h, d) => h.OnPointerUp(d));
                    Engine.Frame();
                    break;
                case "type":
                    // Everything after the path and one space, inner spaces kept: the example
                    // above sets "Bob  Smith"; a bare path sets an empty string.
                    target.GetComponent<InputField>().text = rest.Length > args[0].Length ? rest.Substring(args[0].Length + 1) : "";
                    Engine.Frame();
                    break;
                case "slide":
                    target.GetComponent<Slider>().value = Number(args[1]);
                    Engine.Frame();
                    break;
                case "ad":
                    // Parsed ignoring case; an unknown name throws ArgumentException.
                    ShowAdPlacementContent.nextResult = (ShowResult)Enum.Parse(typeof(ShowResult), rest.Trim(), true);
                    Engine.Frame();
                    break;
                case "wait":
                    // Wait runs the frames itself, so no extra frame follows; show and quit run
                    // none.
                    Engine.Wait(Number(rest));
                    break;
                case "show":
                    output = Show.Tree(rest.Trim());
                    break;
                case "quit":
                    Engine.QuitRequested = true;
                    break;
                default:
                    output = "unknown command: " + words[0] + Environment.NewLine;
                    break;
            }
            return output + TakeLog();
        }
    }
}
