using System;
using System.Collections.Generic;

namespace Zaltanix.Core.Game.Base.Warehouses
{
    /// <summary>
    /// An id-keyed store of the game's live objects, which links its entries to each other once
    /// what they reference is registered.
    /// </summary>
    public interface IWarehouse<T> : IEnumerable<T>
    {
        void Register(string id, T model);

        void Unregister(string id);

        void RegisterAndResolve(string id, T model);

        T Find(string id);

        IEnumerable<T> Find(Func<T, bool> filter);

        void Clear();

        bool ResolveReferences(string id);

        bool ResolveReferences(T model);

        bool ResolveAllReferences();

        bool ResolvePending();

        bool ResolveFailed();
    }
}
