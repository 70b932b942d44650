/*
 * Plain model carrying a level's Id and a free text field.
 */
using UnityEngine;
using Zaltanix.Frameworks.MVC;

namespace zaltanix.game
{
    public class LevelData : IModel
    {
        public string Id { get; set; }
        public string text;
    }
}
