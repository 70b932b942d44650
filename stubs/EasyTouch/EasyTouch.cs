// Stand-in for EasyTouch (HedgehogTeam.EasyTouch): the swipe and pinch events the game listens to,
// raised by Swipe and Pinch in place of the touch screen.
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        public Vector2 position;
        public Vector2 startPosition;
        public float deltaPinch;
    }

    public static class EasyTouch
    {
        public delegate void SwipeStartHandler(Gesture gesture);
        public delegate void SwipeHandler(Gesture gesture);
        public delegate void SwipeEndHandler(Gesture gesture);
        public delegate void PinchHandler(Gesture gesture);
        public delegate void PinchInHandler(Gesture gesture);
        public delegate void PinchOutHandler(Gesture gesture);
        public delegate void PinchEndHandler(Gesture gesture);

        public static event SwipeStartHandler On_SwipeStart;
        public static event SwipeHandler On_Swipe;
        public static event SwipeEndHandler On_SwipeEnd;
        public static event PinchHandler On_Pinch;
        public static event PinchInHandler On_PinchIn;
        public static event PinchOutHandler On_PinchOut;
        public static event PinchEndHandler On_PinchEnd;

        /// <summary>A finger moving from one screen point to another: start, move, end.</summary>
        public static void Swipe(Vector2 from, Vector2 to)
        {
            On_SwipeStart?.Invoke(new Gesture { position = from, startPosition = from });
            On_Swipe?.Invoke(new Gesture { position = to, startPosition = from });
            On_SwipeEnd?.Invoke(new Gesture { position = to, startPosition = from });
        }

        /// <summary>Two fingers closing (delta below 0: pinch in) or opening (above 0: pinch out).</summary>
        public static void Pinch(float delta)
        {
            var gesture = new Gesture { deltaPinch = Mathf.Abs(delta) };
            On_Pinch?.Invoke(gesture);
            if (delta < 0) On_PinchIn?.Invoke(gesture); else On_PinchOut?.Invoke(gesture);
            On_PinchEnd?.Invoke(gesture);
        }
    }
}
