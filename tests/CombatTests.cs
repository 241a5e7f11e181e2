/*
 * Tests melee combat and mob behaviour in the generated dungeon through the GameTest helpers. Each
 * test enters the dungeon, places the player relative to the first Mob_EntityClass found, advances
 * frames with Hold, Press or Engine.Tick, and reads private state through Get by field name.
 * Player swings, the player's health limits and death, mob waking, chasing, attacking, hit
 * reactions and death, and the separate Mob_MovementClass are each checked against fixed frame
 * counts. Changes to timings or damage values therefore show up here as failures.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class CombatTests : GameTest
{
    /// <summary>
    /// Tests place the player relative to whichever mob this returns rather than at fixed
    /// coordinates.
    /// </summary>
    private static Mob_EntityClass FirstMob() => Object.FindObjectsOfType<Mob_EntityClass>().First();
    private static float Health(object owner) => Get<float>(owner, "_currentHealth");
    private static NavMeshAgent Agent(Mob_EntityClass mob) => Get<NavMeshAgent>(mob, "_mobNavAgent");

    /// <summary>
    /// Builds a bare target whose health starts at 100, as the assertions show: a BoxCollider so a
    /// swing can find it and a PlayerScr_HealthController to take the damage; the layer decides
    /// whether a swing counts it as an enemy.
    /// </summary>
    private static PlayerScr_HealthController Decoy(Vector3 position, int layer)
    {
        GameObject decoy = new GameObject("Decoy") { layer = layer };
        decoy.transform.position = position;
        decoy.AddComponent<BoxCollider>();
        return decoy.AddComponent<PlayerScr_HealthController>();
    }

    [Fact]
    public void Job20_Mouse0SwingsAndHitsEachEnemyInTheSphereOnce()
    {
        EnterDungeon();
        Mob_EntityClass mob = FirstMob();
        // The target sits one unit above the mob, with the enemy decoy 0.3 units to one side and
        // the bystander 0.3 units to the other, so all three are close together.
        Vector3 target = mob.transform.position + Vector3.up;
        PlayerScr_HealthController enemy = Decoy(target + new Vector3(0.3f, 0, 0), Game.EnemyLayer);
        PlayerScr_HealthController bystander = Decoy(target - new Vector3(0.3f, 0, 0), 0);
        // The player stands 2 units along +z from the target with yaw 180, which faces -z toward
        // it.
        PlacePlayer(target + new Vector3(0, 0, 2), 180);
        Animator arms = Player.transform.Find("CameraRig/Arms").GetComponent<Animator>();

        // One held swing over 40 frames hits each enemy-layer object once for 10: the mob drops
        // from its maximum of 30 to 20 and the enemy decoy from 100 to 90, while the layer 0
        // bystander stays at 100.
        Hold(40, KeyCode.Mouse0);
        Assert.True(arms.GetCurrentAnimatorStateInfo(0).IsName("AttackAnim1"));
        Assert.Equal(20f, Health(mob));
        Assert.Equal(90f, Health(enemy));
        Assert.Equal(100f, Health(bystander));

        // Keeping Mouse0 held for 30 more frames deals no second hit; only releasing it for 5
        // frames and pressing again starts a new swing, which takes the decoy from 90 to 80.
        Hold(30, KeyCode.Mouse0);
        Assert.Equal(90f, Health(enemy));
        Hold(5);
        Press(KeyCode.Mouse0);
        Hold(30);
        Assert.Equal(80f, Health(enemy));
        Assert.Equal(100f, Health(bystander));
    }

    [Fact]
    public void Job21_HealthStaysWithinTheMaximumAndAtZeroThePlayerDiesBackToTheOverworld()
    {
        EnterDungeon();
        PlayerScr_HealthController health = Player.GetComponent<PlayerScr_HealthController>();
        Assert.Equal(100f, Health(health));
        // By default ChangeHealth deals damage, so 100 - 30 = 70; passing false heals instead, and
        // 70 + 20 + 20 = 110 is capped at the maximum of 100.
        health.ChangeHealth(30);
        Assert.Equal(70f, Health(health));
        health.ChangeHealth(20, false);
        health.ChangeHealth(20, false);
        Assert.Equal(100f, Health(health));

        // Damage of 85 leaves 15; standing 1.5 units from a mob for 130 frames lets it land two
        // 10-point attacks about 60 frames apart, taking health to 5 and then below zero.
        health.ChangeHealth(85);
        PlacePlayer(FirstMob().transform.position + new Vector3(0, 1, 1.5f), 180);
        Hold(130);
        // Death unloads the dungeon, loads the overworld, moves the player to its spawn and
        // restores full health, all without logging errors.
        Assert.False(SceneManager_Scr.Instance.IsSceneLoaded("DungeonGenV2"));
        Assert.True(SceneManager_Scr.Instance.IsSceneLoaded("Overworld"));
        Assert.Equal(Game.OverworldSpawn, Player.transform.position);
        Assert.Equal(100f, Health(health));
        Assert.Equal("", Errors);
    }

    [Fact]
    public void Job22_MobsWakeChaseAndAttackThePlayer()
    {
        EnterDungeon();
        Mob_EntityClass mob = FirstMob();
        // Mob stats come from private fields: 30 health, 10 damage per hit, and an attack range,
        // height and sphere size of 1 each.
        Assert.Equal(30f, Get<float>(mob, "_maximumHealth"));
        Assert.Equal((10f, 1f, 1f, 1f), (Get<float>(mob, "_attackDamage"), mob.AttackRange, Get<float>(mob, "_attackHeight"), Get<float>(mob, "_attackSphereCircumference")));
        Assert.NotNull(Agent(mob));
        // At 20 units the mob stays dormant; at 6 units it wakes, and its agent heads for the
        // player's exact position with the isMoving flag set.
        PlacePlayer(mob.transform.position + new Vector3(0, 1, 20), 180);
        Assert.False(Get<bool>(mob, "_entityIsEnabled"));
        Assert.Equal("", Errors);

        PlacePlayer(mob.transform.position + new Vector3(0, 1, 6), 180);
        Assert.True(Get<bool>(mob, "_entityIsEnabled"));
        Assert.False(Agent(mob).isStopped);
        Assert.Equal(Player.transform.position, Agent(mob).destination);
        Assert.True(mob.ThisMobsAnimatior.GetBool("isMoving"));
        Vector3 start = mob.transform.position;
        // Moving the agent's transform moves the mob, which shows that the agent sits on the mob's
        // own GameObject.
        Agent(mob).transform.position += Vector3.forward;
        Assert.Equal(start + Vector3.forward, mob.transform.position);

        PlayerScr_HealthController health = Player.GetComponent<PlayerScr_HealthController>();
        // Within 1.5 units, one tick switches the mob to AttackAnimation and stops its agent; the
        // first hit lands within 58 frames (100 to 90) and the next about 60 frames later (90 to
        // 80).
        PlacePlayer(mob.transform.position + new Vector3(0, 1, 1.5f), 180);
        Engine.Tick();
        Assert.True(mob.ThisMobsAnimatior.GetCurrentAnimatorStateInfo(0).IsName("AttackAnimation"));
        Assert.True(Agent(mob).isStopped);
        Hold(58);
        Assert.Equal(90f, Health(health));
        Hold(60);
        Assert.Equal(80f, Health(health));

        // Moving back out to 20 units puts the mob back to sleep.
        PlacePlayer(mob.transform.position + new Vector3(0, 1, 20), 180);
        Assert.False(Get<bool>(mob, "_entityIsEnabled"));
    }

    [Fact]
    public void Job22_AHitMobReactsThenDiesIntoItsDeadVersion()
    {
        EnterDungeon();
        Mob_EntityClass mob = FirstMob();
        PlacePlayer(mob.transform.position + new Vector3(0, 1, 6), 180);
        Outline outline = mob.GetComponent<Outline>();
        Assert.False(outline.enabled);

        // The second hit arrives during the reaction and is ignored, so health is 30 - 10 = 20
        // rather than 10; the outline turns on, and after one tick TakeDamage plays with the agent
        // stopped.
        mob.ChangeHealth(10);
        mob.ChangeHealth(10);
        Assert.Equal(20f, Health(mob));
        Assert.True(outline.enabled);
        Engine.Tick();
        Assert.True(mob.ThisMobsAnimatior.GetCurrentAnimatorStateInfo(0).IsName("TakeDamage"));
        Assert.True(Agent(mob).isStopped);
        Assert.False(mob.ThisMobsAnimatior.GetBool("isMoving"));
        // After 31 frames the outline is off again, yet a further hit is still ignored, so the
        // damage lockout lasts longer than the outline does.
        Hold(31);
        Assert.False(outline.enabled);
        mob.ChangeHealth(10);
        Assert.Equal(20f, Health(mob));

        // After 30 more frames, healing by 100 is capped at the maximum of 30; three hits spaced
        // 65 frames apart then take health 30, 20, 10, 0 and destroy the mob.
        Hold(30);
        mob.ChangeHealth(100, false);
        Assert.Equal(30f, Health(mob));
        Vector3 position = mob.transform.position;
        for (int hit = 0; hit < 3; hit++)
        {
            mob.ChangeHealth(10);
            Hold(65);
        }
        // Unity's overloaded equality makes a destroyed object compare equal to null; exactly one
        // MobDead(Clone) renderer takes the mob's place at its last position.
        Assert.True(mob == null);
        Renderer dead = Object.FindObjectsOfType<Renderer>().Single(r => r.name == "MobDead(Clone)");
        Assert.Equal(position, dead.transform.position);
    }

    [Fact]
    public void Job23_MobMovementFollowsUntilInRangeAndCanBeSwitchedOff()
    {
        EnterDungeon();
        Mob_EntityClass mob = FirstMob();
        // Adds a separate Mob_MovementClass and points its _mobNavAgent at the mob's existing
        // agent through Game.Set, so both components drive the same agent.
        Mob_MovementClass movement = mob.gameObject.AddComponent<Mob_MovementClass>();
        Game.Set(movement, "_mobNavAgent", Agent(mob));

        // At 10 units the player is out of range and the agent chases; at 2 units PlayerInRange is
        // true, the agent stops and isMoving clears.
        PlacePlayer(mob.transform.position + new Vector3(0, 1, 10), 180);
        Assert.False(movement.PlayerInRange);
        Assert.False(Agent(mob).isStopped);
        Assert.Equal(Player.transform.position, Agent(mob).destination);
        Assert.True(mob.ThisMobsAnimatior.GetBool("isMoving"));

        PlacePlayer(mob.transform.position + new Vector3(0, 1, 2), 180);
        Assert.True(movement.PlayerInRange);
        Assert.True(Agent(mob).isStopped);
        Assert.False(mob.ThisMobsAnimatior.GetBool("isMoving"));

        // While movement is switched off, the agent stays stopped even after the player moves
        // away; switching it back on resumes the chase after one tick.
        movement.MovementEnabled(false);
        PlacePlayer(mob.transform.position + new Vector3(0, 1, 10), 180);
        Assert.True(Agent(mob).isStopped);
        movement.MovementEnabled(true);
        Engine.Tick();
        Assert.False(Agent(mob).isStopped);
    }
}
