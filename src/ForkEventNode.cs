using System;

/// <summary>
/// One branch of a fork: its node, and an event (for example a blocked-road marker) that is
/// enabled when the branch is not chosen.
/// </summary>
[Serializable]
public class ForkEventNode
{
	public Node node;

	public NodeEvent visual;
}
