/*
 * Wraps a ProgressDynamicModel given at construction and reads and writes its Id through that
 * data.
 */
using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Core.Game.Base.Model.Progress
{
    public class Progress : IModel
    {
        public string Id
        {
            get { return Data.id; }
            set { Data.id = value; }
        }

        public ProgressDynamicModel Data { get; private set; }

        public Progress(ProgressDynamicModel data)
        {
            Data = data;
        }
    }
}
