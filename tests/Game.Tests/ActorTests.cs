using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

/// <summary>
/// In-mission actors run by frames: guns killing what they shoot (the exterminate objective of no
/// pods left), characters steered along their way points and following one another, the ospreys
/// bringing the squad in and taking it out with the civilians it rescued (the rescue objective),
/// and the squad's leader, controls, targets, supplies and close combat.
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

	/// <summary>
	/// The squad's object as the LocalPlayerController prefab has it, with soldiers made as the
	/// soldier creator makes them, all at the spawn point; soldier 0 leads.
	/// </summary>
	private static LocalSoldierController MakeSquad(int numSoldiers, Vector3 spawn)
	{
		GameObject squadGO = new GameObject("LocalPlayerController");
		squadGO.SetActive(false);
		squadGO.AddComponent<PlayerControls>();
		squadGO.AddComponent<SelectedTargetRotaryList>();
		LocalSoldierController squad = squadGO.AddComponent<LocalSoldierController>();
		squadGO.SetActive(true);

		for (int i = 0; i < numSoldiers; ++i)
		{
			GameObject soldier = new GameObject("PlayerSoldier " + i);
			soldier.transform.position = spawn;
			soldier.transform.parent = squadGO.transform;
			soldier.SetActive(false);
			soldier.AddComponent<Rigidbody>();
			soldier.AddComponent<Health>();
			soldier.AddComponent<PlayerState>();
			soldier.AddComponent<LocalPlayer>();
			soldier.AddComponent<LocalPlayerMovement>().m_runSpeed = 5.0f;
			soldier.SetActive(true);
			squad.AddSoldier(soldier.GetComponent<LocalPlayer>());
		}
		squad.SetLeader(0);
		return squad;
	}

	[Fact]
	public void LeaderGoesWhereToldAndTheSquadFollows()
	{
		LocalSoldierController squad = MakeSquad(3, Vector3.zero);
		PlayerControls controls = PlayerControls.Instance();
		Engine.Step();

		controls.m_moveTarget = new Vector3(0.0f, 0.0f, 10.0f);
		Engine.Run(90);
		LocalPlayer leader = LocalPlayer.Instance();
		Assert.Equal(squad.GetSoldier(0), leader);
		Assert.True((leader.transform.position - new Vector3(0.0f, 0.0f, 10.0f)).magnitude < 0.2f);
		for (int i = 1; i < 3; ++i)
		{
			float gap = (squad.GetSoldier(i).transform.position - leader.transform.position).magnitude;
			Assert.True(gap < 3.5f, "gap " + gap);
			Assert.True(squad.GetSoldier(i).transform.position.z < leader.transform.position.z);
		}

		// The leader dies: the next soldier leads and goes where the player asks next.
		squad.GetSoldierHealth(0).Damage(null, 2.0f, false);
		Engine.Step();
		Assert.Equal(squad.GetSoldier(1), LocalPlayer.Instance());
		Assert.False(squad.AreAllDeadAndNotRevivable());
		controls.m_moveTarget = new Vector3(10.0f, 0.0f, 10.0f);
		Engine.Run(90);
		Assert.True((squad.GetSoldier(1).transform.position - new Vector3(10.0f, 0.0f, 10.0f)).magnitude < 0.2f);
		Assert.True((squad.GetSoldier(0).transform.position - new Vector3(0.0f, 0.0f, 10.0f)).magnitude < 0.2f);

		squad.GetSoldierHealth(1).Damage(null, 2.0f, false);
		squad.GetSoldierHealth(2).Damage(null, 2.0f, false);
		Engine.Step();
		Assert.True(squad.AreAllDeadAndNotRevivable());
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void AimingPicksTargetsTheSoldiersShareInTurn()
	{
		LocalSoldierController squad = MakeSquad(3, Vector3.zero);
		PlayerControls controls = PlayerControls.Instance();
		Health first = MakePod(new Vector3(5.0f, 0.0f, 5.0f));
		Health second = MakePod(new Vector3(-5.0f, 0.0f, 5.0f));
		Engine.Step();
		Assert.False(squad.IsTargeting());

		controls.m_wantsToShoot = true;
		controls.m_shootTargetPosition = new Vector3(4.0f, 0.0f, 4.0f);
		Engine.Step();
		controls.m_shootTargetPosition = new Vector3(-20.0f, 0.0f, 0.0f);
		Engine.Step();
		controls.m_shootTargetPosition = new Vector3(-6.0f, 0.0f, 5.0f);
		Engine.Step();
		controls.m_wantsToShoot = false;
		Engine.Step();

		Assert.True(squad.IsTargeting());
		Assert.Equal(first.gameObject, squad.GetSoldier(0).GetComponent<PlayerState>().m_target);
		Assert.Equal(second.gameObject, squad.GetSoldier(1).GetComponent<PlayerState>().m_target);
		Assert.Equal(first.gameObject, squad.GetSoldier(2).GetComponent<PlayerState>().m_target);

		first.Damage(null, 2.0f, true);
		Engine.Step();
		for (int i = 0; i < 3; ++i)
		{
			Assert.Equal(second.gameObject, squad.GetSoldier(i).GetComponent<PlayerState>().m_target);
		}

		controls.m_cancelShooting = true;
		Engine.Step();
		Assert.False(squad.IsTargeting());
		Assert.Null(squad.GetSoldier(0).GetComponent<PlayerState>().m_target);
	}

	[Fact]
	public void RescuedCivilianIsBroughtToTheOspreyWithTheSquad()
	{
		LocalSoldierController squad = MakeSquad(2, Vector3.zero);
		PlayerControls controls = PlayerControls.Instance();

		GameObject civilianGO = new GameObject("Scientist");
		civilianGO.transform.position = new Vector3(0.0f, 0.0f, 8.0f);
		civilianGO.SetActive(false);
		civilianGO.AddComponent<Rigidbody>();
		civilianGO.AddComponent<Health>();
		civilianGO.AddComponent<CharacterSteering>().m_runSpeed = 5.0f;
		civilianGO.AddComponent<CharacterFollowObject>();
		Civilian civilian = civilianGO.AddComponent<Civilian>();
		civilianGO.SetActive(true);

		GameObject areaGO = new GameObject("ExtractionArea");
		areaGO.transform.position = new Vector3(-20.0f, 0.0f, 0.0f);
		GameObject safePoint = new GameObject("SafePoint");
		safePoint.transform.position = new Vector3(-24.0f, 0.0f, 0.0f);
		safePoint.transform.parent = areaGO.transform;
		areaGO.SetActive(false);
		ExtractionArea area = areaGO.AddComponent<ExtractionArea>();
		area.m_safePoint = safePoint.transform;
		areaGO.SetActive(true);
		area.m_takeCiviliansToSafePoint = true;

		GameObject outro = new GameObject("OutroOsprey");
		outro.transform.position = new Vector3(-22.0f, 0.0f, 0.0f);
		OspreyPickup pickup = outro.AddComponent<OspreyPickup>();
		pickup.m_landingTime = 1.0f;
		outro.SetActive(false);

		// The squad goes to the scientist, who sees the leader and follows.
		controls.m_moveTarget = new Vector3(0.0f, 0.0f, 6.0f);
		Engine.Run(45);
		Assert.True(civilian.IsFollowing());
		Assert.Equal(LocalPlayer.Instance().transform, civilian.GetFollowObject());

		// Then to the extraction area; the physics would report who enters it.
		controls.m_moveTarget = new Vector3(-20.0f, 0.0f, 0.0f);
		Engine.Run(240);
		Assert.True((civilian.transform.position - LocalPlayer.Instance().transform.position).magnitude < 2.5f);
		areaGO.SendMessage("OnTriggerEnter", LocalPlayer.Instance().gameObject.AddComponent<BoxCollider>());
		areaGO.SendMessage("OnTriggerEnter", civilianGO.AddComponent<BoxCollider>());
		Assert.True(area.IsPlayerInArea());

		// Extraction is called: the osprey lands and the squad boards; the scientist boards at the
		// safe point.
		outro.SetActive(true);
		Engine.Run(10);
		Assert.False(pickup.IsPlayerInChopper());
		Engine.Run(30);
		Assert.True(pickup.IsPlayerInChopper());
		Assert.False(squad.GetSoldier(0).gameObject.activeSelf);
		Engine.Run(60);
		Assert.Equal(1, pickup.GetNumCiviliansInChopper());
		Assert.False(civilianGO.activeSelf);
		Assert.True(pickup.IsEveryoneInChopper());
		Assert.True(pickup.IsLeaving());
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void LeadersGunKillsTheEnemyTheSquadAimsAt()
	{
		new GameObject("WorldGrid").AddComponent<WorldGrid>();
		new GameObject("ZomPodController").AddComponent<ZomPodController>();
		new GameObject("StatsData").AddComponent<StatsData>();
		LocalSoldierController squad = MakeSquad(1, Vector3.zero);
		LocalPlayer soldier = squad.GetSoldier(0);
		soldier.gameObject.AddComponent<CanBeAttackedByEnemy>();

		GameObject rifle = TestScene.AddRifle(soldier.gameObject);
		AutomaticGunSpec spec = rifle.GetComponent<AutomaticGunSpec>();
		spec.m_damage = 0.25f;
		LocalAutomaticGun gun = rifle.GetComponent<LocalAutomaticGun>();
		rifle.SetActive(true);

		Health enemy = MakePod(new Vector3(6.0f, 0.0f, 6.0f));
		PlayerControls controls = PlayerControls.Instance();
		controls.m_wantsToShoot = true;
		controls.m_shootTargetPosition = new Vector3(5.0f, 0.0f, 5.0f);
		Engine.Run(10);
		controls.m_wantsToShoot = false;

		// The soldier has turned to its target and its gun is at it.
		PlayerState state = soldier.GetComponent<PlayerState>();
		Assert.Equal(enemy.gameObject, state.m_target);
		Assert.True(Vector3.Dot(soldier.transform.forward, new Vector3(1.0f, 0.0f, 1.0f).normalized) > 0.99f);
		Assert.True(state.m_isActuallyShooting);
		Assert.Equal(spec.m_clipSize, rifle.GetComponent<GunAmmo>().GetAmmo());

		// The pod has no collider here, so each bullet's hit is reported to the gun as the bullet
		// would report it.
		BulletHitCallback bulletHit = (BulletHitCallback)Delegate.CreateDelegate(typeof(BulletHitCallback), gun,
			typeof(LocalAutomaticGun).GetMethod("OnBulletHitCallback", BindingFlags.NonPublic | BindingFlags.Instance));
		for (int shot = 0; shot < 4; ++shot)
		{
			Assert.False(enemy.IsDead());
			bulletHit(enemy.gameObject, enemy.transform.position);
			Engine.Step();
		}

		Assert.True(enemy.IsDead());
		Assert.Equal(1.0f, soldier.GetTotalDamageCausedToEnemies(), 4);
		Engine.Step();
		Assert.False(squad.IsTargeting());
		Assert.Null(state.m_target);
		Assert.False(state.m_isActuallyShooting);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void SquadSharesGrenadesAndFirstAid()
	{
		LocalSoldierController squad = MakeSquad(2, Vector3.zero);
		for (int i = 0; i < 2; ++i)
		{
			GameObject launcher = new GameObject("GrenadeLauncher");
			launcher.transform.parent = squad.GetSoldier(i).transform;
			launcher.AddComponent<LocalGrenadeLauncher>().SetAmmo(i * 2);
		}

		// The leader has none, so the other soldier's launcher is the one to throw with.
		Assert.Equal(2, squad.GetNumGrenades());
		Assert.Equal(squad.GetSoldierGrenades(1), squad.GetAvailableLauncher());
		squad.GetSoldierGrenades(1).SetAmmo(0);
		Assert.Null(squad.GetAvailableLauncher());
		squad.RefillGrenades();
		Assert.Equal(2 * squad.m_grenadesPerSoldierRefill, squad.GetNumGrenades());
		Assert.Equal(squad.GetSoldierGrenades(0), squad.GetAvailableLauncher());

		// First aid heals the living; the dead neither count nor heal.
		Assert.False(squad.CanApplyHealthPack());
		squad.GetSoldierHealth(0).Damage(null, 0.6f, false);
		Assert.Equal(0.7f, squad.GetTotalSoldierHealth(), 4);
		Assert.True(squad.CanApplyHealthPack());
		squad.ApplyHealthPack();
		Assert.Equal(1.0f, squad.GetSoldierHealth(0).GetHealth());
		squad.GetSoldierHealth(1).Damage(null, 2.0f, false);
		Assert.Equal(0.5f, squad.GetTotalSoldierHealth(), 4);
		Assert.False(squad.CanApplyHealthPack());
		Assert.Equal(squad.m_grenadesPerSoldierRefill, squad.GetNumGrenades());
	}

	[Fact]
	public void EnemySoldierRunsToThePointItIsSentThenPatrolsThere()
	{
		GameObject soldierGO = new GameObject("SoldierEnemy");
		soldierGO.SetActive(false);
		soldierGO.AddComponent<Rigidbody>();
		soldierGO.AddComponent<Health>();
		soldierGO.AddComponent<CharacterSteering>().m_runSpeed = 4.0f;
		SoldierEnemy soldier = soldierGO.AddComponent<SoldierEnemy>();
		soldier.m_patrolRadius = 3.0f;
		soldierGO.SetActive(true);

		// Made to patrol, it stays near where it started.
		for (int frame = 0; frame < 60; ++frame)
		{
			soldier.ForcePatrole();
			Engine.Step();
			Assert.True(soldierGO.transform.position.magnitude <= 3.01f);
		}
		Assert.False(soldier.IsAttacking());

		soldier.GetToPoint(new Vector3(20.0f, 0.0f, 0.0f));
		Engine.Run(100);
		Assert.True(soldierGO.transform.position.x > 10.0f);
		Engine.Run(90);
		Assert.True((soldierGO.transform.position - new Vector3(20.0f, 0.0f, 0.0f)).magnitude < 0.01f);

		// Posted there now, it patrols round the point, not back where it started.
		for (int frame = 0; frame < 300; ++frame)
		{
			Engine.Step();
			Assert.True((soldierGO.transform.position - new Vector3(20.0f, 0.0f, 0.0f)).magnitude <= 3.01f);
		}
		Assert.Null(soldier.GetObjectToAttack());
	}

	/// <summary>
	/// What an enemy's own behaviour does on the update controller, and no more.
	/// </summary>
	private class Walker : MonoBehaviour
	{
		void OnEnable()
		{
			EnemyUpdateController.Instance().AddOwnedRoundRobinCallback(gameObject, delegate { });
			EnemyUpdateController.Instance().AddUpdateInRangeCallback(gameObject, delegate { });
		}

		void OnRevived()
		{
		}
	}

	[Fact]
	public void KilledEnemiesGoBackToTheirPoolAndRespawnOnlyOnTheTimer()
	{
		new GameObject("Player").AddComponent<LocalPlayer>();
		EnemyUpdateController enemies = new GameObject("EnemyUpdateController").AddComponent<EnemyUpdateController>();
		enemies.Init(60.0f, 10, 1.0f);
		GameObject prefab = new GameObject("Walker");
		prefab.SetActive(false);
		prefab.AddComponent<Health>();
		prefab.AddComponent<Enemy>().m_allowRespawning = false;
		prefab.AddComponent<Walker>();
		// One spawn point more than the pools may hold, in the ring where enemies are created.
		for (int i = 0; i < 81; ++i)
		{
			enemies.AddSpawnPoint(prefab, new Vector3(37.0f, 0.0f, 0.0f));
		}
		enemies.CreatePools();
		Engine.Run(2);
		Assert.Equal(80, enemies.GetNumEnemiesAlive());

		// A dead enemy's object goes back to its pool once its death has played, and the waiting
		// spawn point gets it.
		Enemy killed = enemies.GetAliveEnemy(0);
		killed.GetComponent<Health>().Damage(null, 2.0f, true);
		killed.gameObject.SetActive(false);
		Engine.Run(2);
		Assert.Equal(80, enemies.GetNumEnemiesAlive());

		// One that may respawn waits for the respawn timer, not just for the player to come near.
		killed = enemies.GetAliveEnemy(0);
		killed.m_allowRespawning = true;
		killed.GetComponent<Health>().Damage(null, 2.0f, true);
		killed.gameObject.SetActive(false);
		Engine.Run(30);
		Assert.Equal(79, enemies.GetNumEnemiesAlive());
		Assert.Equal(0, Engine.ExceptionCount);
	}
}
