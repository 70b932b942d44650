/*
 * IUpdatableView holds an untyped BaseModel and its GameObject, while IUpdatableView<T> exposes a
 * typed Model. IController shows a view for a model and frees it either by the view or by the
 * model.
 */
using UnityEngine;

namespace Zaltanix.Frameworks.MVC
{
    public interface IUpdatableView
    {
        IModel BaseModel { get; set; }

        GameObject GameObject { get; }

        void UpdateView(IModel model);

        void Clean();
    }

    public interface IUpdatableView<T> where T : class, IModel
    {
        T Model { get; }

        void UpdateView(T model);
    }

    public interface IModelRelated
    {
        IModel BaseModel { get; set; }
    }

    public interface IObjectRelated
    {
        GameObject GameObject { get; }
    }

    public interface IController
    {
        IUpdatableView Show(IModel model);

        /// <summary>
        /// Both FreeView overloads return a bool.
        /// </summary>
        bool FreeView(IUpdatableView view);

        bool FreeView(IModel model);
    }
}
