// Stand-in for UniRx's Observable.AsObservable: the source seen as a plain observable.
using System;

namespace UniRx
{
    public static class AsObservableExtensions
    {
        private sealed class AsObservableObservable<T> : IObservable<T>
        {
            private readonly IObservable<T> _source;
            public AsObservableObservable(IObservable<T> source) { _source = source; }
            public IDisposable Subscribe(IObserver<T> observer) { return _source.Subscribe(observer); }
        }

        public static IObservable<T> AsObservable<T>(this IObservable<T> source)
        {
            return new AsObservableObservable<T>(source);
        }
    }
}
