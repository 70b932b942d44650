// Stand-in for DOTween (DG.Tweening): DOTween.KillAll, which stops every running tween.
namespace DG.Tweening
{
    public static partial class DOTween
    {
        public static int KillAll(bool complete = false)
        {
            Tween[] tweens = active.ToArray();
            foreach (Tween tween in tweens) tween.Kill(complete);
            return tweens.Length;
        }
    }
}
