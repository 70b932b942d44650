/*
 * A single lazily created game editor tab named "TestUI" is listed in the menu bar. Each draw
 * passes the stored fields into the GameEditorUI controls and writes back what they return. Enable
 * and Disable do nothing, so the values also last across switching tabs.
 */
using zaltanix.gameeditor;
using UnityEngine;

namespace zaltanix.game.ui
{

    /// <summary>
    /// Game-editor tab that shows each GameEditorUI control with a value it keeps, and opens
    /// TestUIGameEditorMenu2 on the menu stack.
    /// </summary>
    public class TestUIGameEditorMenu : IGameEditorMenu {

        private static TestUIGameEditorMenu _instance;
        public static TestUIGameEditorMenu instance
        {
            get
            {
                if (_instance == null)
                    _instance = new TestUIGameEditorMenu();

                return _instance;
            }
        }

        public string name
        {
            get => "TestUI";
        }

        public bool showInMenuBar
        {
            get => true;
        }

        private string _text = "";
        private int _int;
        private float _float;
        private bool _toggle;
        private bool _collapseOpen;
        private bool _pickerOpen;
        private string _pick = "A";
        private float _slider;

        public void Enable()
        {
        }

        public void Disable()
        {
        }

        public void DrawEditor()
        {
            _text = GameEditorUI.TextField("Text", _text);
            _int = GameEditorUI.IntField("Int", _int);
            _float = GameEditorUI.FloatField("Float", _float);
            _toggle = GameEditorUI.Toggle("Toggle", _toggle);
            GameEditorUI.SeparatorThin();
            // StartCollapse returns the open state, which is stored so the section stays open or
            // shut across draws. The picker and slider are drawn only while it is open, but
            // EndCollapse is called either way to close the section.
            _collapseOpen = GameEditorUI.StartCollapse("Collapse", _collapseOpen);
            if (_collapseOpen)
            {
                // The picker's open flag goes by ref so the control can change it. The option
                // array is built anew on each draw.
                _pick = GameEditorUI.ListPicker("Pick", _pick, new[] { "A", "B", "C" }, ref _pickerOpen);
                // The slider's range is 0 to 1.
                _slider = GameEditorUI.Slider("Slider", _slider, 0f, 1f);
            }
            GameEditorUI.EndCollapse();
            if (GUILayout.Button("TestUI2"))
            {
                // The menu is pushed by name, so this must match TestUIGameEditorMenu2.name,
                // "TestUI2".
                GameEditor.instance.PushMenu(TestUIGameEditorMenu2.instance.name);
            }
        }

        public void DrawGizmos()
        {
        }
    }

}
