// Stand-in for the racing-AI add-on's ProRacingAI: the settings the game sets, the racing line followed, and the car's share of the lap on it.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ProRacingAI
{
	[System.Serializable]
	public class InputParameters
	{
	}

	[System.Serializable]
	public class CollisionAvoidance
	{
		public bool enabled = true;
	}

	[System.Serializable]
	public class Traits
	{
		public float steeringSensibility = 1f;
	}

	[System.Serializable]
	public class AIParameters
	{
		public CollisionAvoidance collisionAvoidance = new CollisionAvoidance();
		public Traits traits = new Traits();
	}

	[System.Serializable]
	public class Respawn
	{
		public bool respawnOnStuck;
		public bool respawnOutOfLimits;
		public bool respawnOnWrongWay;
		public float timeStuckTillRespawn = 2f;
	}

	[System.Serializable]
	public class CommonParameters
	{
		public Respawn respawn = new Respawn();
	}

	public AIParameters aiParameters = new AIParameters();
	public CommonParameters commonParameters = new CommonParameters();
	public float TimeStuck;
	public int currentRacingLine;
	/// <summary>The car's place on its racing line as a share of the lap, 0 to 1; -1 while it has no line.</summary>
	public float trackPercentage = -1f;
	public Rigidbody body;

	public void Init(Rigidbody carBody)
	{
		body = carBody;
	}

	/// <summary>The index of the line among the scene's racing lines (ordered by name), or -1.</summary>
	public int IndexOfRacingLine(RacingLine line)
	{
		return Lines().IndexOf(line);
	}

	/// <summary>Places the car on its current racing line.</summary>
	public void Follow(Vector3 position)
	{
		List<RacingLine> lines = Lines();
		trackPercentage = currentRacingLine >= 0 && currentRacingLine < lines.Count ? lines[currentRacingLine].TrackPercentage(position) : -1f;
	}

	static List<RacingLine> Lines()
	{
		List<RacingLine> lines = new List<RacingLine>(Object.FindObjectsOfType<RacingLine>());
		lines.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		return lines;
	}
}
