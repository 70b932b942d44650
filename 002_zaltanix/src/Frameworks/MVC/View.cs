using UnityEngine;

namespace Zaltanix.Frameworks.MVC
{
    /// <summary>
    /// Each view is a mono behaviour that corresponds to a game element
    /// The class is generic to support editor references.
    /// </summary>
    /// <typeparam name="T">Which model type it requires</typeparam>
    public abstract class View<T> : MonoBehaviour, IModelRelated, IUpdatableView, IObjectRelated, IUpdatableView<T>
        where T : class, IModel
    {
        public delegate void ViewEvent(View<T> view);

        public T Model { get; private set; }

        protected abstract void Show(T model);

        public IModel BaseModel
        {
            get { return Model; }
            set { Model = value as T; }
        }

        public GameObject GameObject => gameObject;

        /// <summary>
        /// Starts as a no-op handler, so raising it when no controller is subscribed does not fail
        /// on null.
        /// </summary>
        public ViewEvent OnDestroy = DefaultAction;
        
        /// <summary>
        /// The object is turned on and Model is set before Show, so a subclass's Show can read
        /// Model and an active hierarchy.
        /// </summary>
        public void UpdateView(T model)
        {
            gameObject.SetActive(true);
            Model = model;
            Show(model);
        }

        public void UpdateView(IModel model)
        {
            UpdateView(model as T);
        }

        public static void DefaultAction(View<T> view)
        {
        }

        public virtual void Clean()
        {
            Model = default;
            BaseModel = null;
        }
    }
}
