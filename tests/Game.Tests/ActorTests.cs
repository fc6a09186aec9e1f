using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

/// <summary>
/// In-mission actors run by frames: the squad's guns killing what they shoot, characters steered
/// along their way points and following one another, the osprey landing with what it carries, and
/// the squad's controls and close combat.
/// </summary>
public class ActorTests
{
	public ActorTests()
	{
		Engine.Reset();
	}

	/// <summary>
	/// A zombie pod: it can be shot, and its death is counted by the pod controller.
	/// </summary>
	private static Health MakePod(Vector3 position)
	{
		GameObject pod = new GameObject("ZomPod");
		pod.transform.position = position;
		Health health = pod.AddComponent<Health>();
		pod.AddComponent<CanBeShotByPlayer>();
		pod.AddComponent<ZomPod>();
		return health;
	}

	/// <summary>
	/// A character as the escort prefab has it: body, health, steering, follower and escortee.
	/// </summary>
	private static Escortee MakeEscortee(string name, Vector3 position)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		go.SetActive(false);
		go.AddComponent<Rigidbody>();
		go.AddComponent<Health>();
		go.AddComponent<CanPerformAction>();
		CharacterSteering steering = go.AddComponent<CharacterSteering>();
		steering.m_runSpeed = 3.0f;
		go.AddComponent<CharacterFollowObject>();
		Escortee escortee = go.AddComponent<Escortee>();
		go.SetActive(true);
		return escortee;
	}

	[Fact]
	public void SentryGunShootsThePodsUntilNoneRemain()
	{
		Health near = MakePod(new Vector3(0.0f, 0.0f, 8.0f));
		Health far = MakePod(new Vector3(-12.0f, 0.0f, 0.0f));
		GameObject podsGO = new GameObject("ZomPodController");
		podsGO.AddComponent<ZomPodController>();

		GameObject sentryGO = new GameObject("Sentry");
		sentryGO.transform.rotation = Quaternion.Euler(0.0f, 90.0f, 0.0f);
		sentryGO.SetActive(false);
		SentryGun sentry = sentryGO.AddComponent<SentryGun>();
		sentry.m_damage = 0.25f;
		sentry.m_recoilTime = 0.1f;
		sentry.m_turnSpeed = 90.0f;
		GameObject muzzle = new GameObject("Muzzle");
		muzzle.transform.parent = sentryGO.transform;
		muzzle.AddComponent<Muzzle>();
		sentryGO.SetActive(true);

		// Facing away at first, the gun turns before it fires at the nearer pod.
		Engine.Run(10);
		Assert.Equal(1.0f, near.GetHealth());
		Assert.Equal(2, ZomPodController.Instance().GetNumZomPodsRemaining());

		Engine.Run(50);
		Assert.True(near.IsDead());
		Assert.False(far.IsDead());
		Assert.Equal(1, ZomPodController.Instance().GetNumZomPodsRemaining());

		// The next pod is taken on once the first is dead.
		Engine.Run(120);
		Assert.True(far.IsDead());
		Assert.Equal(0, ZomPodController.Instance().GetNumZomPodsRemaining());
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void LeaderWalksTheRouteAndTheFollowerKeepsBehind()
	{
		Escortee leader = MakeEscortee("Leader", Vector3.zero);
		Escortee follower = MakeEscortee("Follower", new Vector3(0.0f, 0.0f, -2.0f));
		follower.Follow(leader.transform);
		leader.SetState(Escortee.eState.MOVING_ON);
		follower.SetState(Escortee.eState.MOVING_ON);

		List<Vector3> route = new List<Vector3>();
		route.Add(new Vector3(0.0f, 0.0f, 6.0f));
		route.Add(new Vector3(6.0f, 0.0f, 6.0f));
		leader.Lead(route);

		float closestToCorner = float.MaxValue;
		for (int frame = 0; frame < 240; ++frame)
		{
			Engine.Step();
			closestToCorner = Mathf.Min(closestToCorner, (leader.transform.position - route[0]).magnitude);
		}

		// The route goes round the corner (cutting across would pass over 4 units from it) and ends
		// on its last point.
		Assert.True(closestToCorner < 1.0f, "closest " + closestToCorner);
		Assert.True((leader.transform.position - route[1]).magnitude < 0.01f);
		Assert.False(leader.GetComponent<CharacterSteering>().HasTarget());
		Assert.True(leader.GetComponent<CanPerformAction>().m_wantingAction);

		// The follower came along and stopped close behind, and does not ask to leave.
		float gap = (follower.transform.position - leader.transform.position).magnitude;
		Assert.True(gap <= 2.5f, "gap " + gap);
		Assert.True(follower.transform.position.x < leader.transform.position.x);
		Assert.False(follower.GetComponent<CanPerformAction>().m_wantingAction);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void IdleEscorteeStaysAndFightsOnlyWhenTold()
	{
		Escortee escortee = MakeEscortee("Escortee", Vector3.zero);
		escortee.Lead(new Vector3(0.0f, 0.0f, 10.0f));
		escortee.SetState(Escortee.eState.IDLE);
		Health enemy = MakePod(new Vector3(5.0f, 0.0f, 0.0f));

		Engine.Run(30);
		Assert.Equal(Vector3.zero, escortee.transform.position);
		Assert.Equal(enemy.gameObject, escortee.GetTarget());
		Assert.Equal(Escortee.eState.FIGHTING_STILL, escortee.GetDesiredState());
		Assert.Equal(1.0f, enemy.GetHealth());

		escortee.SetState(Escortee.eState.FIGHTING_STILL);
		Engine.Run(120);
		Assert.True(enemy.IsDead());
		Assert.Null(escortee.GetTarget());
		Assert.Equal(Escortee.eState.MOVING_ON, escortee.GetDesiredState());
		Assert.Equal(Vector3.zero, escortee.transform.position);

		escortee.SetState(Escortee.eState.MOVING_ON);
		Engine.Run(150);
		Assert.True((escortee.transform.position - new Vector3(0.0f, 0.0f, 10.0f)).magnitude < 0.01f);
	}

	[Fact]
	public void OspreyCarriesObjectsInUntilItHasLanded()
	{
		GameObject osprey = new GameObject("LandingOsprey");
		osprey.transform.position = new Vector3(10.0f, 0.0f, 0.0f);
		GameObject rampGO = new GameObject("Ramp");
		rampGO.transform.parent = osprey.transform;
		rampGO.transform.localPosition = Vector3.zero;
		rampGO.SetActive(false);
		OspreyDropOff dropOff = rampGO.AddComponent<OspreyDropOff>();
		dropOff.m_landingTime = 2.0f;
		dropOff.m_departTime = 1.0f;
		rampGO.SetActive(true);

		GameObject passenger = new GameObject("Passenger");
		dropOff.AddObjectToDropOff(passenger);
		Assert.False(passenger.activeSelf);

		Engine.Run(30);
		Assert.False(dropOff.HasLanded());
		Assert.False(passenger.activeSelf);

		Engine.Run(31);
		Assert.True(dropOff.HasLanded());
		Assert.True(passenger.activeSelf);
		Assert.Equal(new Vector3(10.0f, 0.0f, 0.0f), passenger.transform.position);

		// Soon after the drop the osprey leaves; the squad may still ask whether it landed.
		Engine.Run(31);
		Assert.False(osprey.activeSelf);
		Assert.True(dropOff.HasLanded());
	}

	private class DroidStandIn
	{
		public List<string> m_calls = new List<string>();
		public Vector2 m_spot;

		public float Bid(Vector2 screenPosition)
		{
			return (screenPosition - m_spot).magnitude < 10.0f ? 1.0f : -1.0f;
		}

		public void Begin(Vector2 screenPosition) { m_calls.Add("begin"); }
		public void Update(Vector2 screenPosition) { m_calls.Add("update"); }
		public void End(Vector2 screenPosition) { m_calls.Add("end"); }
	}

	[Fact]
	public void TouchClaimedByAnActorNeitherMovesNorAimsTheSquad()
	{
		GameObject squad = new GameObject("LocalPlayerController");
		PlayerControls controls = squad.AddComponent<PlayerControls>();
		DroidStandIn droid = new DroidStandIn();
		droid.m_spot = new Vector2(100.0f, 100.0f);
		controls.AddActor(droid.Bid, droid.Begin, droid.Update, droid.End);
		controls.m_moveTarget = new Vector3(1.0f, 0.0f, 1.0f);

		// A touch on the actor's spot is its; what the input code sets meanwhile is undone.
		controls.BeginTouch(0, new Vector2(102.0f, 100.0f));
		controls.UpdateTouch(0, new Vector2(150.0f, 100.0f));
		controls.m_wantsToShoot = true;
		controls.EndTouch(0, new Vector2(200.0f, 100.0f));
		controls.m_moveTarget = new Vector3(9.0f, 0.0f, 9.0f);
		Engine.Step();
		Assert.Equal(new List<string> { "begin", "update", "end" }, droid.m_calls);
		Assert.Equal(new Vector3(1.0f, 0.0f, 1.0f), controls.m_moveTarget);
		Assert.False(controls.m_wantsToShoot);

		// A touch elsewhere is the squad's.
		controls.BeginTouch(0, new Vector2(400.0f, 100.0f));
		controls.EndTouch(0, new Vector2(400.0f, 100.0f));
		controls.m_moveTarget = new Vector3(9.0f, 0.0f, 9.0f);
		Engine.Step();
		Assert.Equal(3, droid.m_calls.Count);
		Assert.Equal(new Vector3(9.0f, 0.0f, 9.0f), controls.m_moveTarget);

		// A removed actor is not asked again.
		controls.RemoveActor(droid.Bid, droid.Begin, droid.Update, droid.End);
		controls.BeginTouch(0, new Vector2(100.0f, 100.0f));
		Assert.Equal(3, droid.m_calls.Count);
	}

	[Fact]
	public void SoldierStrikesAnEnemyWithinReach()
	{
		GameObject soldier = new GameObject("Soldier");
		soldier.AddComponent<Health>();
		PlayerState state = soldier.AddComponent<PlayerState>();
		GameObject meleeGO = new GameObject("Melee");
		meleeGO.transform.parent = soldier.transform;
		meleeGO.SetActive(false);
		LocalPlayerMelee melee = meleeGO.AddComponent<LocalPlayerMelee>();
		melee.m_damage = 0.3f;
		meleeGO.SetActive(true);

		Health close = MakePod(new Vector3(1.0f, 0.0f, 0.0f));
		Health away = MakePod(new Vector3(4.0f, 0.0f, 0.0f));

		Engine.Step();
		Engine.Step();
		Assert.True(state.m_isActuallyPerformingMelee);
		Assert.Equal(new Vector3(1.0f, 0.0f, 0.0f), state.m_actualMeleeDirection);
		Assert.Equal(0.7f, close.GetHealth(), 4);

		// Strikes come 0.75 s apart; the one out of reach is never hit.
		Engine.Run(30);
		Assert.Equal(0.4f, close.GetHealth(), 4);
		Engine.Run(60);
		Assert.True(close.IsDead());
		Assert.Equal(1.0f, away.GetHealth());
		Assert.False(state.m_isActuallyPerformingMelee);
	}

	[Fact]
	public void HitsAreScaledByThePartShot()
	{
		GameObject body = new GameObject("Zombie");
		Health health = body.AddComponent<Health>();
		CanBeShotByPlayer bodyPart = body.AddComponent<CanBeShotByPlayer>();
		GameObject headGO = new GameObject("Head");
		headGO.transform.parent = body.transform;
		headGO.SetActive(false);
		CanBeShotByPlayer head = headGO.AddComponent<CanBeShotByPlayer>();
		head.m_damageScale = 2.0f;
		headGO.SetActive(true);

		Assert.Equal(0.2f, bodyPart.Damage(null, 0.2f, true), 4);
		Assert.Equal(0.4f, head.Damage(null, 0.2f, true), 4);
		Assert.Equal(0.4f, health.GetHealth(), 4);
		Assert.False(head.IsDead());

		head.Damage(null, 0.2f, true);
		Assert.True(head.IsDead());
		Assert.True(bodyPart.IsDead());
		// Nothing more is dealt to the dead.
		Assert.Equal(0.0f, bodyPart.Damage(null, 0.2f, true));
	}
}
