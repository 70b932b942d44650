using System;
using UnityEngine;
using Zenject;

namespace Zaltanix.Frameworks.MVC
{
    /// <summary>
    /// The MonoController is a specialized controller that is not made to be pooled, that means its views exist in memory all the time.
    /// This controller is ideal for elements that are visible always or most of the time, like the HUD for example.
    /// When switching models, the MonoController reuses its single view and updates it with the new model.
    /// </summary>
    public class MonoController<T, R> : Controller<T, R>
        where T : class, IModel
        where R : View<T>
    {
        [Inject]
        private DiContainer _container;
        [Header("References")] public R ViewPrefab;
        public Transform ViewParent;
        public R InitialView;

        [SerializeField] private Vector3 _pooledPosition;

        public R View { get; private set; }

        /// <summary>
        /// An InitialView already placed in the scene is adopted as the single view, so no prefab
        /// is instantiated.
        /// </summary>
        public override void Initialize()
        {
            if (InitialView != null)
            {
                View = InitialView;
            }
        }

        public override void Dispose()
        {
            if (View != null)
            {
                Destroy(View.gameObject);
            }
            View = default;
        }

        /// <summary>
        /// Stores the view returned by Show so later Show, Find and FreeView calls reach it.
        /// </summary>
        public override R Show(T model)
        {
            return View = base.Show(model);
        }

        protected override R ProvideView()
        {
            if (View == null)
            {
                // Instantiated through the container so that the view's [Inject] members are
                // filled.
                View = _container.InstantiatePrefabForComponent<R>(ViewPrefab);

                View.transform.SetParent(ViewParent);
                View.transform.position = _pooledPosition;
                View.gameObject.SetActive(true);
                View.gameObject.transform.SetParent(ViewParent);
            }

            return View;
        }

        /// <summary>
        /// Does not destroy the view. It detaches it, hides it and moves it to _pooledPosition, and
        /// ProvideView reuses it because View stays set.
        /// </summary>
        public override bool FreeView(IUpdatableView view)
        {
            view.Clean();
            view.GameObject.transform.SetParent(null);
            view.GameObject.SetActive(false);
            view.GameObject.transform.position = _pooledPosition;
            return true;
        }

        public override bool FreeView(IModel model)
        {
            if (View == null)
            {
                return false;
            }

            if (View.Model != model)
            {
                return false;
            }

            return FreeView(View);

        }

        public bool FreeView()
        {
            return FreeView(View);
        }

        /// <summary>
        /// The criteria is ignored, since the single view is always returned.
        /// </summary>
        public override R Find(Func<T,bool> criteria)
        {
            return View;
        }
    }
}
