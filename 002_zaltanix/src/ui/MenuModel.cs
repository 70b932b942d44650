using System;

namespace zaltanix.ui {
    /// <summary>
    /// A menu the UI settings know: its name and the resource path of its prefab.
    /// </summary>
    [Serializable]
    public class MenuModel {
        public string menuName;
        public string prefabPath;

        public MenuModel() {
        }

        public MenuModel(string menuName, string prefabPath) {
            this.menuName = menuName;
            this.prefabPath = prefabPath;
        }
    }
}
