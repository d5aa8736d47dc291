/*
 * Sets up an A* grid graph and a player with a character controller, stats and a noise emitter. It
 * then builds creatures whose FSM graphs are assembled in code from the project's tasks and
 * conditions and bound to blackboard variables by name. The tests step frames and read the current
 * state name, the creature's position and the player's health. They cover a full patrol, chase,
 * strike and kill; a heard noise that is dropped when no path reaches it; a wanderer that levels
 * its look and walks out its drawn distance; and an attack held off only by solid colliders on
 * blocking layers. Each creature starts when its object is activated after the blackboard and FSM
 * owner are in place.
 */
using GALRANIA.AI;
using GALRANIA.AI.Stealth;
using GALRANIA.Animations;
using GALRANIA.ActionTasks;
using GALRANIA.ConditionTasks;
using GALRANIA.Messages;
using NodeCanvas.Framework;
using NodeCanvas.StateMachines;
using NodeCanvas.Tasks.Actions;
using NodeCanvas.Tasks.Conditions;
using Pathfinding;
using UnityEngine;
using Xunit;

/// <summary>
/// A patrolling creature as its prefab and FSM graph asset would hold it: StandardFSMEntity starts the FSMOwner, whose
/// states run the project's tasks (choose a patrol point, walk to it, wait; on a heard noise take the noise's source as
/// target, chase it, strike it at its attack clip's event and kill it), joined by the project's FSMConnection.
/// </summary>
public class FsmCreatureTests : GameTest
{
    /// <summary>
    /// Patrol points; the patrol test expects them reached in this order and then the first one
    /// again.
    /// </summary>
    private static readonly Vector3[] route = { new Vector3(-6f, 0f, -6f), new Vector3(-6f, 0f, 6f), new Vector3(6f, 0f, -6f) };

    private readonly GridGraph grid;
    private readonly Player player;
    private readonly NoiseEmitter noise;
    private GameObject creature;
    private FSM fsm;

    public FsmCreatureTests()
    {
        grid = (GridGraph)new GameObject("A*").AddComponent<AstarPath>().data.AddGraph(typeof(GridGraph));
        // A grid of 20 by 20 nodes, each 1 m wide; the tests that walk a creature scan it after
        // placing any walls.
        grid.SetDimensions(20, 20, 1f);

        var playerObject = new GameObject("Player");
        playerObject.SetActive(false);
        // The player stands at (8.5, 0, 8.5), off the route, and is the source of the noise the
        // creature hears.
        playerObject.transform.position = new Vector3(8.5f, 0f, 8.5f);
        playerObject.AddComponent<CharacterController>();
        // The stat database holds an empty list; health still starts at 100, as the patrol test's
        // 70 after one 30-damage strike shows.
        var database = Set(ScriptableObject.CreateInstance<PlayerStatDatabase>(), "playerStats", new System.Collections.Generic.List<PlayerStat>());
        player = playerObject.AddComponent<Player>();
        Set(player, "_playerStats", Set(playerObject.AddComponent<PlayerStats>(), "_statDatabase", database));
        noise = playerObject.AddComponent<NoiseEmitter>();
        noise.damageReceiverTransform = playerObject.transform;
        // Walk noise reaches 30 m, matching the 30 m the creature's detector is given.
        noise.walkNoiseDistance = 30f;
        playerObject.SetActive(true);
    }

    /// <summary>
    /// A parameter bound to the blackboard variable of the given name.
    /// </summary>
    private static BBParameter<T> Bb<T>(string variable)
    {
        return new BBParameter<T> { name = variable };
    }

    /// <summary>The creature prefab: pathfinder, body, ears, patrol route, attack (30 damage at 0.8 s of a 1 s clip),
    /// blackboard and the FSM graph.</summary>
    private void SpawnCreature(bool checkPathToTarget)
    {
        creature = new GameObject("Creature");
        creature.SetActive(false);
        creature.AddComponent<Seeker>();
        var pathfinder = creature.AddComponent<AIPath>();
        creature.AddComponent<CapsuleCollider>();
        // A kinematic body, so that the player's noise trigger reaches the creature's collider.
        creature.AddComponent<Rigidbody>().isKinematic = true;
        var ears = Set(creature.AddComponent<NoiseDetector>(), "maxDetectionDistance", 30f);
        var patrol = creature.AddComponent<PatrolPoints>();
        patrol.SetPatrolRoute(route);
        var animancer = creature.AddComponent<Animancer.AnimancerComponent>();
        var strike = new AnimationClip { length = 1f, events = new[] { new AnimationEvent { time = 0.8f } } };
        var attacker = Set(Set(creature.AddComponent<AttackingUnit>(), "_attackDamage", 30f), "_attackRange", 1f);
        var blackboard = creature.AddComponent<Blackboard>();
        blackboard.SetValue("self", creature.transform);
        blackboard.SetValue("pathfinder", pathfinder);
        blackboard.SetValue("speed", 8f);
        blackboard.SetValue("patrol", patrol);
        blackboard.SetValue("ears", ears);
        // Passed to the hearing task's checkPathToTarget; the walled test relies on it being true.
        blackboard.SetValue("checkPath", checkPathToTarget);
        blackboard.SetValue("attacker", Set(new AttackerData(), "_attackerName", "Creature"));
        // point and target start empty and are filled by the choosing and hearing tasks.
        blackboard.AddVariable("point", typeof(Vector3));
        blackboard.AddVariable("target", typeof(IDamageReceiver));

        fsm = new FSM();
        var choose = fsm.AddState("Choose point", new ChoosePatrolPoint { selectedPoint = Bb<Vector3>("point"), patrolPoints = Bb<PatrolPoints>("patrol") });
        var walk = fsm.AddState("Walk", new MoveEntityToTargetPoint { thisTransform = Bb<Transform>("self"), moveSpeed = Bb<float>("speed"), targetPoint = Bb<Vector3>("point"), pathfinder = Bb<IAstarAI>("pathfinder") });
        var wait = fsm.AddState("Wait", new WaitForRandomInterval { minTime = 0.1f, maxTime = 0.3f });
        var hear = fsm.AddState("Hear", new GetTargetFromNoise { noiseDetector = Bb<NoiseDetector>("ears"), attackTarget = Bb<IDamageReceiver>("target"), checkPathToTarget = Bb<bool>("checkPath"), thisTransform = Bb<Transform>("self") });
        var chase = fsm.AddState("Chase", new MoveToTarget { thisTransform = Bb<Transform>("self"), moveSpeed = Bb<float>("speed"), target = Bb<IDamageReceiver>("target"), pathfinder = Bb<IAstarAI>("pathfinder") });
        var attack = fsm.AddState("Attack", new PlayAttackAnimation
        {
            animancerController = new BBParameter<Animancer.AnimancerComponent>(animancer), attacker = new BBParameter<AttackingUnit>(attacker),
            animationEventReceiver = new BBParameter<Animancer.SimpleEventReceiver>(creature.AddComponent<Animancer.SimpleEventReceiver>()),
            attackAnimation = new BBParameter<AnimationData>(Set(new AnimationData(), "_clip", strike)),
            idleAnimation = new BBParameter<AnimationData>(Set(new AnimationData(), "_clip", new AnimationClip())),
            attackTarget = Bb<IDamageReceiver>("target"), attackPoint = Bb<Transform>("self")
        });
        var kill = fsm.AddState("Kill", new DoInstakill { attackTarget = Bb<IDamageReceiver>("target"), attackerData = Bb<AttackerData>("attacker") });
        // Every patrol state gets a conditional edge to Hear, added ahead of its unconditioned
        // next step.
        foreach (var patrolling in new[] { choose, walk, wait })
        {
            fsm.AddConnection(patrolling, hear, new ShouldInvestigateNoise { noiseDetector = Bb<NoiseDetector>("ears") });
        }
        fsm.AddConnection(choose, walk, null);
        fsm.AddConnection(walk, wait, null);
        fsm.AddConnection(wait, choose, null);
        // From Hear the creature chases when a target was set; the unconditioned edge back to
        // choosing a point covers the case with no target.
        fsm.AddConnection(hear, chase, new CheckHasTarget { target = Bb<IDamageReceiver>("target") });
        fsm.AddConnection(hear, choose, null);
        // Chase, attack and kill follow one another without conditions.
        fsm.AddConnection(chase, attack, null);
        fsm.AddConnection(attack, kill, null);

        var owner = creature.AddComponent<FSMOwner>();
        owner.behaviour = fsm;
        Set(creature.AddComponent<StandardFSMEntity>(), "_fsmOwner", owner);
        creature.SetActive(true);
    }

    private bool Reached(Vector3 point)
    {
        return Vector3.Distance(creature.transform.position, point) < 0.5f;
    }

    [Fact]
    public void ThePatrolWalksItsRouteThenChasesAndKillsWhatItHears()
    {
        grid.Scan();
        AttackerData killer = null;
        Messenger.AddListener<AttackerData>(GameEvents.PLAYER_DEAD, data => killer = data);
        SpawnCreature(true);

        foreach (Vector3 point in new[] { route[0], route[1], route[2], route[0] })
        {
            // Each point gets up to 300 frames, and the state is still Walk at the moment the
            // creature comes within 0.5 m.
            Assert.True(UnityPlayer.StepUntil(() => Reached(point), 300), "patrol point " + point);
            Assert.Equal("Walk", fsm.currentState.name);
        }
        Assert.True(UnityPlayer.StepUntil(() => fsm.currentState.name == "Wait", 50));

        // A walk-level noise from the player; the creature is expected to reach Attack through
        // Hear and Chase.
        noise.BroadcastNoise(0.5f, NoiseLevel.walk);
        Assert.True(UnityPlayer.StepUntil(() => fsm.currentState.name == "Attack", 300));
        float attackBegan = Time.time;
        Assert.True(UnityPlayer.StepUntil(() => player.health < 100f, 60));
        // The damage lands at the clip's 0.8 s event, so the gap after entering Attack must fall
        // between 0.78 and 0.84 s, and 100 minus 30 damage leaves 70.
        Assert.InRange(Time.time - attackBegan, 0.78f, 0.84f);
        Assert.Equal(70f, player.health);
        Assert.True(UnityPlayer.StepUntil(() => player.IsDead, 20));

        Assert.Equal("Kill", fsm.currentState.name);
        Assert.Equal("Creature", killer.attackerName);
        Assert.True(Vector3.Distance(creature.transform.position, player.transform.position) < 0.5f);
    }

    [Fact]
    public void ANoiseItCannotReachIsIgnoredWhenThePathIsChecked()
    {
        // Two thin walls on layer 8: one spans x 6.25 to 6.75 for z 6.5 to 10, the other x 6.5 to
        // 10 for z 6.25 to 6.75, fencing the player's corner off from the route.
        foreach (var (center, size) in new[] { (new Vector3(6.5f, 1f, 8.25f), new Vector3(0.5f, 2f, 3.5f)), (new Vector3(8.25f, 1f, 6.5f), new Vector3(3.5f, 2f, 0.5f)) })
        {
            var wall = new GameObject("Wall") { layer = 8 }.AddComponent<BoxCollider>();
            wall.transform.position = center;
            wall.size = size;
        }
        // Only layer 8 counts as an obstacle in the scan, so the nodes under the walls become
        // unwalkable.
        grid.collision.mask = 1 << 8;
        grid.Scan();
        SpawnCreature(true);
        Assert.True(UnityPlayer.StepUntil(() => Reached(route[0]), 300));

        noise.BroadcastNoise(0.5f, NoiseLevel.walk);
        // The noise is still heard, but with no path to the player no target is kept, and the
        // creature goes back to patrolling toward route[1].
        Assert.True(UnityPlayer.StepUntil(() => fsm.currentState.name == "Hear", 50));

        Assert.True(UnityPlayer.StepUntil(() => Reached(route[1]), 300));
        Assert.Null(creature.GetComponent<Blackboard>().GetVariable("target").objectValue);
        Assert.False(player.IsDead);
    }

    /// <summary>A creature prefab: pathfinder, blackboard with the given variables and the FSM graph, started.</summary>
    private void StartCreature(Vector3 position, Quaternion rotation, params (string, object)[] variables)
    {
        creature = new GameObject("Creature");
        creature.SetActive(false);
        creature.transform.position = position;
        creature.transform.rotation = rotation;
        var blackboard = creature.AddComponent<Blackboard>();
        blackboard.SetValue("self", creature.transform);
        blackboard.SetValue("seeker", creature.AddComponent<Seeker>());
        blackboard.SetValue("pathfinder", creature.AddComponent<AIPath>());
        foreach (var (name, value) in variables)
        {
            blackboard.SetValue(name, value);
        }
        var owner = creature.AddComponent<FSMOwner>();
        owner.behaviour = fsm;
        Set(creature.AddComponent<StandardFSMEntity>(), "_fsmOwner", owner);
        creature.SetActive(true);
    }

    [Fact]
    public void AWandererLevelsASlightUpwardLookAtOnceAndWalksTheWholeDistanceItDrew()
    {
        grid.Scan();
        fsm = new FSM();
        var level = fsm.AddState("Level", new NormalizeLookDirection { thisTransform = Bb<Transform>("self"), normalizeSpeed = 0.5f });
        var wander = fsm.AddState("Wander", new WanderToRandomPoint { thisTransform = Bb<Transform>("self"), moveSpeed = Bb<float>("speed"), minWanderDistance = 6f, maxWanderDistance = 8f,
            pathseeker = Bb<Seeker>("seeker"), pathfinder = Bb<AIPath>("pathfinder"), animateMovement = false });
        fsm.AddConnection(level, wander, null);
        fsm.AddConnection(wander, fsm.AddState("Rest", new WaitForRandomInterval { minTime = 100f, maxTime = 100f }), null);
        StartCreature(new Vector3(0.5f, 0f, 0.5f), Quaternion.Euler(-0.05f, 90f, 0f), ("speed", 4f)); // looking up a hair: x reads 359.95

        // Level hands over to Wander within three frames, leaving the pitch at exactly 0.
        Assert.True(UnityPlayer.StepUntil(() => fsm.currentState?.name == "Wander", 3));
        Assert.Equal(0f, creature.transform.eulerAngles.x);
        float walked = 0f;
        Vector3 last = creature.transform.position;
        Assert.True(UnityPlayer.StepUntil(() =>
        {
            // Sums the distance moved each frame; the assignment inside the call moves last to the
            // new position after the old value has been read.
            walked += Vector3.Distance(last, last = creature.transform.position);
            return fsm.currentState.name == "Rest";
        }, 300));
        Assert.True(walked > 5.7f); // 6 to 8 m drawn, one node step at a time
    }

    [Fact]
    public void AnAttackIsHeldOffOnlyBySolidsOnItsBlockingLayers()
    {
        BoxCollider wall = null;
        // Between the creature and the player: a trigger volume, a pane on a layer that blocks nothing, then a wall.
        foreach (var (x, layer, isTrigger) in new[] { (5f, 0, true), (6f, 9, false), (7f, 8, false) })
        {
            wall = new GameObject("Obstacle") { layer = layer }.AddComponent<BoxCollider>();
            wall.transform.position = new Vector3(x, 0f, 8.5f);
            wall.size = new Vector3(0.2f, 2f, 2f);
            wall.isTrigger = isTrigger;
        }
        fsm = new FSM();
        var watch = fsm.AddState("Watch", new WaitForRandomInterval { minTime = 100f, maxTime = 100f });
        fsm.AddConnection(watch, fsm.AddState("Kill", new DoInstakill { attackTarget = Bb<IDamageReceiver>("target"), attackerData = Bb<AttackerData>("attacker") }),
            new CanAttackTarget { attackTarget = Bb<IDamageReceiver>("target"), attackFromPoint = Bb<Transform>("self"), checkBlockedFromPoint = Bb<Transform>("self"),
                blockingLayers = (LayerMask)(1 << 0 | 1 << 8), attackRange = 6f });
        StartCreature(new Vector3(3.5f, 0f, 8.5f), Quaternion.identity, ("target", player), ("attacker", new AttackerData()));

        UnityPlayer.Step(5);
        Assert.False(player.IsDead);
        // Destroying the layer-8 wall clears the line, and the kill must follow within five
        // frames.
        Object.Destroy(wall.gameObject);
        Assert.True(UnityPlayer.StepUntil(() => player.IsDead, 5));
        Assert.Equal("Kill", fsm.currentState.name);
    }
}
