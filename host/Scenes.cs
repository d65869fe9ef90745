/*
 * Chooses a scene builder by index and supplies the shared creation helpers that both builders
 * use: placing GameObjects, adding components, labels and buttons, and setting fields by
 * reflection.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>Builds the scenes in code, as their scene files would hold them (the scene files are
    /// not written): 0 Main, 1 Demo, 2 Prototype. Art is blank.</summary>
    public static partial class Scenes
    {
        public static void Build(int index)
        {
            switch (index)
            {
                case 0: BuildMain(false); break;
                case 1: BuildMain(true); break;
                case 2: BuildPrototype(); break;
                // Any index other than 0, 1 or 2 throws before anything is built.
                default: throw new ArgumentOutOfRangeException(nameof(index), "no scene " + index);
            }
        }

        static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0)
        {
            GameObject g = new GameObject(name);
            // Passing false keeps local values, so the localPosition set next is relative to the
            // parent; its z is always 0.
            if (parent != null) g.transform.SetParent(parent, false);
            g.transform.localPosition = new Vector3(x, y);
            return g;
        }

        static T Make<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component
        {
            return Make(name, parent, x, y).AddComponent<T>();
        }

        /// <summary>Sets a field the inspector would set, private or not.</summary>
        static void Set(object target, string field, object value)
        {
            Type t = target.GetType();
            System.Reflection.FieldInfo f = null;
            // Walks up the base types, because a private field declared in a base class is not
            // returned when asking the derived type.
            for (; f == null && t != null; t = t.BaseType)
                f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            // The exception names the target's runtime type, not the class where the search ended.
            if (f == null) throw new MissingFieldException(target.GetType().Name, field);
            f.SetValue(target, value);
        }

        static Text Label(string name, Transform parent, string text)
        {
            Text t = Make<Text>(name, parent);
            t.text = text;
            return t;
        }

        static Button Button(string name, Transform parent, string label = null)
        {
            // The Image is added before the Button, on the same GameObject, and the label child is
            // always named "Label".
            Button b = Make(name, parent).AddComponent<Image>().gameObject.AddComponent<Button>();
            if (label != null) Label("Label", b.transform, label);
            return b;
        }

        /// <summary>Scene 2: the first prototype, a texture board and a mover, both on arrow keys.</summary>
        static void BuildPrototype()
        {
            Camera camera = Make<Camera>("Main Camera");
            camera.transform.localPosition = new Vector3(2, 3.5f, -10);
            Make<EventSystem>("EventSystem");
            GameObject canvas = Make("Canvas");
            Make<Image>("Board", canvas.transform).gameObject.AddComponent<gameState>();
            Make<movearoundTEMP>("Mover", null, 2, 7);
        }
    }
}
