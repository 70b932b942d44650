/*
 * Session-bound request storing the level reached in a chapter, sent as the chapter and
 * currentLevel parameters.
 */
using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.progress
{
    /// <summary>
    /// Stores the level reached in a progress chapter.
    /// </summary>
    public class CallProgressSet : CallSessionBinded
    {
        /// <summary>
        /// JsonIgnore keeps Json.NET from mapping reply members onto these setters.
        /// </summary>
        [JsonIgnore] public string chapter { set => AddParameter("chapter", value); }
        [JsonIgnore] public int currentLevel { set => AddParameter("currentLevel", value); }

        [Inject]
        public void OnInject()
        {
            command = "/Progress/Set";
        }
    }
}
