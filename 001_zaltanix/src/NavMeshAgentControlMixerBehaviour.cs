/*
 * Each frame, sends the NavMesh agent bound to the track toward the destination of any input clip
 * weighted above 0.5. The clip's destinationSet flag makes this happen only once per clip.
 */
using UnityEngine.Playables ;
using UnityEngine.AI ;

public class NavMeshAgentControlMixerBehaviour : PlayableBehaviour {

	public override void ProcessFrame(Playable playable, FrameData info, object playerData) 
	{	
		NavMeshAgent navMeshAgent = playerData as NavMeshAgent;

		if (!navMeshAgent)
			return;

		int inputCount = playable.GetInputCount ();

		for (int i = 0; i < inputCount; i++) 
		{
			float inputWeight = playable.GetInputWeight(i);
		
			ScriptPlayable<NavMeshAgentControlBehaviour> inputPlayable = (ScriptPlayable<NavMeshAgentControlBehaviour>)playable.GetInput(i);
			NavMeshAgentControlBehaviour input = inputPlayable.GetBehaviour ();
		
			if (inputWeight > 0.5f && !input.destinationSet)
			{
				// If the agent is off the NavMesh, the flag stays false, so the call is retried on
				// later frames.
				if (input.destination && navMeshAgent.isOnNavMesh) 
				{
					navMeshAgent.SetDestination(input.destination.position);
					input.destinationSet = true;
				}
			}
		}
	}
}
