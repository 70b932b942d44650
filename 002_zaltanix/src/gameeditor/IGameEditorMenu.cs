namespace zaltanix.gameeditor
{
    /// <summary>
    /// A menu of the debug game editor: registered by name, shown in the menu bar or reached by
    /// PushMenu; Enable and Disable come in pairs around the frames it is drawn.
    /// </summary>
    public interface IGameEditorMenu
    {
        string name { get; }

        bool showInMenuBar { get; }

        void Enable();

        void Disable();

        void DrawEditor();

        void DrawGizmos();
    }
}
