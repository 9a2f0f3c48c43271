// The prefabs the scene's components spawn: track cells, pickups, obstacles, signs, effects.
using Assets.Scripts.Core;
using Assets.Scripts.Obstacles;
using Assets.Scripts.Player;
using UnityEngine;

/// <summary>
/// Builds the prefab assets the scene refers to (the ones DataAssets does not hold), with the
/// game's components and blank art. Build makes a fresh set for every load of the game scene.
/// </summary>
internal static class Prefabs
{
    /// <summary>Ground cube, tagged "Ground" (ThemesPool.groundPrefab, also the decorations).</summary>
    public static GameObject Ground;
    /// <summary>Ground cube of the retro-wave stage (ThemesPool.groundRetroWavePrefab).</summary>
    public static GameObject GroundRetroWave;
    /// <summary>Ground cube with shadow, tagged "Ground" (ThemesPool.groundWithShadowPrefab).</summary>
    public static GameObject GroundWithShadow;
    /// <summary>Glowing edge stick (ThemesPool.selfElumStickPrefab).</summary>
    public static GameObject SelfElumStick;
    /// <summary>Pit cell (ChunkGenerator.pitObstaclePrefab).</summary>
    public static GameObject Pit;
    /// <summary>Coin (ChunkGenerator.coinPrefab).</summary>
    public static GameObject Coin;
    /// <summary>Big coin (TransitionsGenerator.coinPrefab).</summary>
    public static GameObject BigCoin;
    /// <summary>Chest (ChunkGenerator.chestPrefab).</summary>
    public static GameObject Chest;
    /// <summary>Rolling ball (ChunkGenerator.rollingObstaclePrefab).</summary>
    public static GameObject RollingObstacle;
    /// <summary>Trap (ChunkGenerator.trapPrefab) and its projectile.</summary>
    public static GameObject Trap;
    /// <summary>The trap's projectile (TrapObstacle.projectilePrefab).</summary>
    public static GameObject TrapProjectile;
    /// <summary>Shovel bonus (ChunkGenerator.shovelPrefab).</summary>
    public static GameObject Shovel;
    /// <summary>Slow-motion bonus (ChunkGenerator.slowMotionPrefab).</summary>
    public static GameObject SlowMotion;
    /// <summary>Ghost cube (ChunkGenerator.ghostBonusPrefab and PlayerTowerController.ghostPrefab).</summary>
    public static GameObject Ghost;
    /// <summary>Sign over a buried pit (PlayerMapLinker.buryPitSignPrefab).</summary>
    public static GameObject BuryPitSign;
    /// <summary>Sign over ground next to buried pits (PlayerMapLinker.buryPitSignGroundPrefab).</summary>
    public static GameObject BuryPitSignGround;
    /// <summary>A tower slot: rigidbody and hinge (PlayerTowerController.slotPrefab).</summary>
    public static GameObject Slot;
    /// <summary>Pick-up burst (ShovelBonus / SlowMotionBonus pickableItemEffectPrefab).</summary>
    public static PickableItemEffect PickUpEffect;
    /// <summary>Ghost particles (CubeMeshHelper.ghostParticlesEffectPrefab).</summary>
    public static GhostParticlesEffect GhostEffect;
    /// <summary>Dust puff lent by EmitHelper to shaking pits (EmitHelper.particlesPrefab).</summary>
    public static ParticleSystem PitParticles;

    /// <summary>Makes every prefab; call inside the scene build, after DataAssets.Build.</summary>
    public static void Build()
    {
        Material ground = DataAssets.GroundMaterial;
        Material items = Make.Material("Items");

        PickUpEffect = MakePickUpEffect();
        GhostEffect = MakeGhostEffect();
        PitParticles = Make.Particles(null, "PitParticles");
        EngineHost.Prefab(PitParticles.gameObject);

        Ground = MakeGround("Ground", ground);
        GroundRetroWave = MakeGround("GroundRetroWave", ground);
        GroundWithShadow = MakeGround("GroundWithShadow", ground);

        GameObject stick = Make.Obj("SelfElumStick", null);
        Make.Renderer(stick, "SelfElumStick", ground);
        SelfElumStick = EngineHost.Prefab(stick);

        Pit = MakePit(ground);
        Coin = MakeCoin("Coin", CoinType.Coin, items);
        BigCoin = MakeCoin("BigCoin", CoinType.BigCoin, items);
        Chest = MakeCoin("Chest", CoinType.Chest, items);
        RollingObstacle = MakeRollingObstacle(items);
        TrapProjectile = MakeTrapProjectile(items);
        Trap = MakeTrap(items);
        Shovel = MakeShovel(items);
        SlowMotion = MakeSlowMotion(items);
        Ghost = MakeGhost();
        BuryPitSign = MakeSign("BuryPitSign");
        BuryPitSignGround = MakeSign("BuryPitSignGround");

        GameObject slot = Make.Obj("Slot", null);
        slot.AddComponent<Rigidbody>();
        slot.AddComponent<HingeJoint>();
        Slot = EngineHost.Prefab(slot);
    }

    private static PickableItemEffect MakePickUpEffect()
    {
        PickableItemEffect effect = AddPickUpEffect(null);
        Make.Particles(effect.transform, "Stars");
        EngineHost.Prefab(effect.gameObject);
        return effect;
    }

    /// <summary>A live pick-up burst inside an object (prefab or scene) that plays it itself.</summary>
    public static PickableItemEffect AddPickUpEffect(Transform parent)
    {
        GameObject go = Make.Obj("PickUpEffect", parent);
        PickableItemEffect effect = go.AddComponent<PickableItemEffect>();
        Make.Particles(go.transform, "Sparks");
        return effect;
    }

    private static GhostParticlesEffect MakeGhostEffect()
    {
        GameObject go = Make.Obj("GhostEffect", null);
        GhostParticlesEffect effect = go.AddComponent<GhostParticlesEffect>();
        Fields.Set(effect, "pickUpParticles", new[] { Make.Particles(go.transform, "PickUp") });
        Fields.Set(effect, "lostParticles", new[] { Make.Particles(go.transform, "Lost") });
        EngineHost.Prefab(go);
        return effect;
    }

    private static GameObject MakeGround(string name, Material material)
    {
        GameObject go = Make.Obj(name, null);
        go.tag = "Ground";
        Make.Renderer(go, "Cube5", material);
        return EngineHost.Prefab(go);
    }

    /// <summary>
    /// The pit: PitObstacleController on the root, the ground piece that sinks and fades on child
    /// "PitGround".
    /// </summary>
    private static GameObject MakePit(Material ground)
    {
        GameObject go = Make.Obj("Pit", null);
        PitObstacleController pit = go.AddComponent<PitObstacleController>();
        GameObject piece = Make.Obj("PitGround", go.transform);
        MeshRenderer renderer = Make.Renderer(piece, "Cube3", Make.Material("PitGround"));
        Fields.Set(pit, "fallCurve", Make.Linear());
        Fields.Set(pit, "fadeCurve", Make.Linear());
        Fields.Set(pit, "groundWithShadow", ground);
        Fields.Set(pit, "pitGroundRenderer", renderer);
        Fields.Set(pit, "pitGroundMeshFilter", piece.GetComponent<MeshFilter>());
        Fields.Set(pit, "fallSpeed", 1.3f);
        return EngineHost.Prefab(go);
    }

    /// <summary>Coin, big coin or chest: CoinTrigger on the root, a spinning mesh, a pick-up burst.</summary>
    private static GameObject MakeCoin(string name, CoinType type, Material material)
    {
        GameObject go = Make.Obj(name, null);
        CoinTrigger trigger = go.AddComponent<CoinTrigger>();
        trigger.coinType = type;
        GameObject mesh = Make.Obj("Mesh", go.transform);
        MeshRenderer renderer = Make.Renderer(mesh, name, material);
        if (type != CoinType.Chest)
        {
            mesh.AddComponent<CoinRotater>();
        }

        Fields.Set(trigger, "meshRenderer", renderer);
        Fields.Set(trigger, "pickableItemEffect", AddPickUpEffect(go.transform));
        return EngineHost.Prefab(go);
    }

    /// <summary>RollingObstacle on the root; child 0 is the ball it rolls.</summary>
    private static GameObject MakeRollingObstacle(Material material)
    {
        GameObject go = Make.Obj("RollingObstacle", null);
        RollingObstacle obstacle = go.AddComponent<RollingObstacle>();
        Make.Renderer(Make.Obj("Ball", go.transform), "Ball", material);
        Fields.Set(obstacle, "rollSpeed", 4f);
        Fields.Set(obstacle, "fallCurve", Make.Linear());
        return EngineHost.Prefab(go);
    }

    /// <summary>ProjectileTrigger on the root; child 0 is the spinning mesh.</summary>
    private static GameObject MakeTrapProjectile(Material material)
    {
        GameObject go = Make.Obj("TrapProjectile", null);
        ProjectileTrigger projectile = go.AddComponent<ProjectileTrigger>();
        Make.Renderer(Make.Obj("Mesh", go.transform), "TrapProjectile", material);
        Fields.Set(projectile, "flySpeed", 10f);
        return EngineHost.Prefab(go);
    }

    private static GameObject MakeTrap(Material material)
    {
        GameObject go = Make.Obj("Trap", null);
        TrapObstacle trap = go.AddComponent<TrapObstacle>();
        Make.Renderer(Make.Obj("Mesh", go.transform), "Trap", material);
        Fields.Set(trap, "projectilePrefab", TrapProjectile);
        return EngineHost.Prefab(go);
    }

    private static GameObject MakeShovel(Material material)
    {
        GameObject go = Make.Obj("Shovel", null);
        ShovelBonus shovel = go.AddComponent<ShovelBonus>();
        MeshRenderer renderer = Make.Renderer(Make.Obj("Mesh", go.transform), "Shovel", material);
        Fields.Set(shovel, "pickableItemEffectPrefab", PickUpEffect);
        Fields.Set(shovel, "meshRenderer", renderer);
        return EngineHost.Prefab(go);
    }

    /// <summary>SlowMotionBonus on the root; child 0 is the clock mesh it spins.</summary>
    private static GameObject MakeSlowMotion(Material material)
    {
        GameObject go = Make.Obj("SlowMotion", null);
        SlowMotionBonus bonus = go.AddComponent<SlowMotionBonus>();
        MeshRenderer renderer = Make.Renderer(Make.Obj("Mesh", go.transform), "SlowMotion", material);
        Fields.Set(bonus, "meshRenderer", renderer);
        Fields.Set(bonus, "pickableItemEffectPrefab", PickUpEffect);
        return EngineHost.Prefab(go);
    }

    /// <summary>
    /// The ghost cube, built like a player cube: Animator and CubeMeshHelper (ghost) on the root,
    /// the renderer on child "Mesh", the ghost CubeObstacle on child "Detector" (PlayerMapLinker
    /// looks in the children; the detector reports its parent as the collected ghost).
    /// </summary>
    private static GameObject MakeGhost()
    {
        GameObject go = Make.Obj("Ghost", null);
        go.AddComponent<Animator>();
        CubeMeshHelper helper = go.AddComponent<CubeMeshHelper>();
        helper.ghost = true;
        helper.ghostLifeTime = 10f;
        Fields.Set(helper, "ghostParticlesEffectPrefab", GhostEffect);

        GameObject mesh = Make.Obj("Mesh", go.transform);
        Make.Renderer(mesh, "Ghost", Make.Material("Ghost"));

        CubeObstacle detector = Make.Obj("Detector", go.transform).AddComponent<CubeObstacle>();
        Fields.Set(detector, "ghost", true);
        return EngineHost.Prefab(go);
    }

    private static GameObject MakeSign(string name)
    {
        GameObject go = Make.Obj(name, null);
        BuryPitSign sign = go.AddComponent<BuryPitSign>();
        SpriteRenderer sprite = Make.Obj("Sprite", go.transform, new Vector3(0, 0.55f, 0)).AddComponent<SpriteRenderer>();
        sprite.color = Color.white;
        Fields.Set(sign, "sprite", sprite);
        return EngineHost.Prefab(go);
    }
}
