// Stand-in for DOTween (DG.Tweening): a new game (the engine loop's reset, which clears its frame
// hooks) starts with no tweens, and the next tween hooks the frame loop again.
namespace DG.Tweening
{
    public static partial class DOTween
    {
        internal static void Reset()
        {
            active.Clear();
            _hooked = false;
        }
    }
}
