using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// One clip of a NavMesh agent track: the destination the agent is sent to once the clip
/// weighs in, set only once.
/// </summary>
public class NavMeshAgentControlBehaviour : PlayableBehaviour {

	public Transform destination;

	public bool destinationSet;
}
