/*
 * Static IMGUI helpers for building debug editor menus inside OnGUI. Each field helper draws a
 * label and a control, and returns the edited value; the caller must store it and pass it back in
 * on the next frame. Numeric fields filter the typed text and keep the previous value when it
 * fails to parse. StartCollapse opens layout groups that EndCollapse closes. Slider and BackButton
 * depend on GameEditor.instance.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

namespace zaltanix.gameeditor
{
    public class GameEditorUI
    {
        /// <summary>
        /// The three separators are empty boxes that differ only in height.
        /// </summary>
        public static void SeparatorWide()
        {
            GUILayout.Box("", GUILayout.MinHeight(16), GUILayout.Height(10));
        }

        public static void SeparatorMedium()
        {
            GUILayout.Box("", GUILayout.MinHeight(10), GUILayout.Height(8));
        }

        public static void SeparatorThin()
        {
            GUILayout.Box("", GUILayout.MinHeight(6), GUILayout.Height(4));
        }

        public static string TextField(string label, string val)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(label);
            // A null value is shown as an empty field.
            if(val == null)
                val = "";
            string newVal = GUILayout.TextField(val);
            GUILayout.EndHorizontal();

            return newVal;
        }

        public static int IntField(string label, int val)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(label);

            // The filtered text is parsed again on each frame, so the field shows the cleaned
            // value once it is accepted.
            string strVal = GUILayout.TextField(val.ToString());

            int v;
            // Keeps digits and minus signs only; e.g. "12a3" becomes 123, while "1-2" fails to
            // parse and returns the old value.
            if (!int.TryParse(Regex.Replace(strVal, "[^-0-9]", ""), out v))
                v = val;

            GUILayout.EndHorizontal();

            return v;
        }

        public static float FloatField(string label, float val)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(label);

            // The format drops a zero integer part, so 0.5 shows as ".5" and 0 as ".0"; both parse
            // back unchanged.
            string strVal = GUILayout.TextField(val.ToString("#.0######", CultureInfo.InvariantCulture));

            float v;
            // Everything except digits, dots and minus signs is stripped; text with two dots fails
            // to parse and keeps the old value.
            if (!float.TryParse(Regex.Replace(strVal, "[^-0-9.]", ""), NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                v = val;

            GUILayout.EndHorizontal();

            return v;
        }

        public static bool Toggle(string label, bool val)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(label);

            bool v = GUILayout.Toggle(val, "");

            GUILayout.EndHorizontal();

            return v;
        }

        /// <summary>
        /// The groups are always opened whatever the state, so EndCollapse must follow every call,
        /// not only when the section is open.
        /// </summary>
        public static bool StartCollapse(string label, bool open)
        {
            string strCollapseButtonText = "";

            if(!open) strCollapseButtonText = ("▷ "+label); 
            else strCollapseButtonText = ("▼ "+label);

            GUILayout.BeginVertical("box");
            // Left alignment applies only to this button; the shared skin is set back to centered
            // right after.
            GUI.skin.button.alignment = TextAnchor.MiddleLeft;
            if (GUILayout.Button(strCollapseButtonText))
                open = !open;
            GUI.skin.button.alignment = TextAnchor.MiddleCenter;

            GUILayout.BeginHorizontal();
            GUILayout.Space(12);
            GUILayout.BeginVertical();

            return open;
        }

        public static void EndCollapse()
        {
            GUILayout.EndVertical();
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
        }

        /// <summary>
        /// A string that matches no entry falls back to the first entry; an empty array throws on
        /// indexing.
        /// </summary>
        public static string ListPicker(string label, string curPickString, string[] enumNames, ref bool isOpen)
        {
            int enumCount = enumNames.Length;
            int curPick = 0;

            for(int i=0; i<enumCount; ++i)
            {
                if(curPickString == enumNames[i])
                {
                    curPick = i;
                    break;
                }
            }

            curPick = ListPicker(label, curPick, enumNames, ref isOpen);

            return enumNames[curPick];
        }

        public static int ListPicker(string label, int curPick, string[] enumNames, ref bool isOpen)
        {
            int enumCount = enumNames.Length;

            // Out-of-range indices on either side become 0.
            if(curPick >= enumCount)
                curPick = 0;

            if (curPick < 0)
                curPick = 0;

            GUILayout.BeginVertical("box");
            GUILayout.BeginHorizontal();

            GUILayout.Label(label);
            // The current choice is a button that opens and closes the list.
            if (GUILayout.Button(enumNames[curPick]))
                isOpen = !isOpen;

            GUILayout.EndHorizontal();

            if (isOpen)
            {
                GUI.skin.button.alignment = TextAnchor.MiddleLeft;
                for (int i=0; i<enumCount; ++i)
                {
                    GUILayout.BeginHorizontal();
                    string strPick = " - ";
                    if (i == curPick)
                        strPick = " > ";
                    GUILayout.Label(strPick);
                    bool isButtonPressed = GUILayout.Button(enumNames[i]);
                    GUILayout.EndHorizontal();
                    // Choosing an entry closes the list in the same frame.
                    if (isButtonPressed)
                    {
                        curPick = i;
                        isOpen = false;
                    }
                }
                GUI.skin.button.alignment = TextAnchor.MiddleCenter;
            }

            GUILayout.EndVertical();

            return curPick;
        }

        public static float Slider(string label, float val, float minVal, float maxVal)
        {
            // Needs a live GameEditor with settings, or this throws.
            var settings = GameEditor.instance.settings;
            GUILayout.BeginVertical("box");
            GUILayout.BeginHorizontal();
            GUILayout.Label(label);
            // The value label takes a fifth of the menu width, e.g. 50 pixels for a 250-pixel
            // menu.
            GUILayout.Label(val.ToString("0.000"), GUILayout.Width(settings.menuWidth*0.2f));
            GUILayout.EndHorizontal();
            float returnVal = GUILayout.HorizontalSlider(val, minVal, maxVal);
            GUILayout.EndVertical();

            return returnVal;
        }

        /// <summary>
        /// Returns true on the frame it pops the menu stack, so the caller can stop drawing the old
        /// menu.
        /// </summary>
        public static bool BackButton()
        {
            if (GUILayout.Button("Back"))
            {
                GameEditor.instance.PopMenu();
                return true;
            }
            return false;
        }
    }
}
