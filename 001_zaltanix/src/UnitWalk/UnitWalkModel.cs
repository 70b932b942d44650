/*
 * Ring buffer of up to 250 walk segments: the read index is the segment being walked, and the
 * writer index is the next slot to fill.
 */
using zaltanix.corebase;

namespace Zaltanix.UnitWalk
{
    public class UnitWalkModel
    {
        public const int MAX_SEGMENTS = 250;
        public readonly UnitWalkSegment[] Segments = new UnitWalkSegment[MAX_SEGMENTS];
        public int CurrentReadSegment;
        public int CurrentWriterSegment;
        public bool useCurves;
    }
}
