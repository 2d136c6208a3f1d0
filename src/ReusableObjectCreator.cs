using System;
using System.Collections.Generic;
using System.Globalization;
using RalviDex.ReusableObject;
using UnityEngine;

/// <summary>
/// Makes the pooled level objects, as their prefabs were: a GameObject named as the level data names the
/// kind, with the kind's script, a PackedSprite with the animations the script plays, the collider its
/// callbacks need (solid for OnCollision*, trigger for OnTrigger*), a Rigidbody where the script moves a
/// body, the tags the scripts test, and the children and prefab fields the script looks up. The objects
/// come back active: a pool hands each out at once, and outside "gameplay" they activate themselves.
/// Platforms are 1x1 tiles; the bridge is five tiles wide and the door three tall.
/// </summary>
public class ReusableObjectCreator : ICreateReusableObject<ReusableObjectType>
{
    #region Fields

    /// <summary>
    /// Plain solid tiles: kind and the animations its script plays. An animation loops over a second,
    /// or over the seconds after ':' ("run:0.4"); "name!seconds" plays once.
    /// </summary>
    private static readonly Dictionary<ReusableObjectType, string> Tiles = new Dictionary<ReusableObjectType, string>
    {
        { ReusableObjectType.BoostPlatform, "idle active" },
        { ReusableObjectType.BrakePlatform, "idle active" },
        { ReusableObjectType.BridgeTriggerPlatform, "off on" },
        { ReusableObjectType.BumpPlatform, "active" },
        { ReusableObjectType.DirectionSwitchPlatform, "active" },
        { ReusableObjectType.DoorTriggerPlatform, "off on" },
        { ReusableObjectType.DoubleJumpPlatform, "idle active" },
        { ReusableObjectType.GravitySwitchPlatform, "idle active" },
        { ReusableObjectType.JumpPlatform, "idle_up idle_right idle_down idle_left up right down left" },
        { ReusableObjectType.NeutralPlatform, "active" },
        { ReusableObjectType.NormalPlatform, "idle0 idle1 idle2" },
        { ReusableObjectType.SpeedPlatform, "idle active" },
        { ReusableObjectType.SpikesPlatform, "active" },
        { ReusableObjectType.TNTPlatform, "idle active!1 explode!0.5" },
        { ReusableObjectType.TeleportPlatform, "idle active" },
        { ReusableObjectType.TrapPlatform, "idle active break!0.5" },
        { ReusableObjectType.WaitPlatform, "active" },
        { ReusableObjectType.WallWalkPlatform, "idle active" },
    };

    /// <summary>The robot's animations and its shield's, as Player.cs lists them at its top.</summary>
    private const string PlayerAnimations = "idle:0.8 run:0.4 jump!0.3 fall:0.4 win:1 die!0.6 shock!0.6 burn!0.6 cut!0.6 smash!0.6";
    private const string ShieldAnimations = "on:0.4";

    private static GameObject _circularSawPathPrefab;
    private static GameObject _circularSawMiniPrefab;
    private static GameObject _pistonBotPrefab;
    private static GameObject _bossX2HornPrefab;
    private static GameObject _bossX2SawPrefab;
    private static GameObject _bossX3MissilePrefab;

    #endregion

    #region ICreateReusableObject

    public IReusableObject<ReusableObjectType> Create(ReusableObjectType type)
    {
        return Build(type).GetComponent<IReusableObject<ReusableObjectType>>();
    }

    #endregion

    #region Kinds

    private static GameObject Build(ReusableObjectType type)
    {
        var go = new GameObject(type.ToString());
        string tile;
        if (Tiles.TryGetValue(type, out tile))
        {
            Sprite(go, 1, 1, tile);
            Box(go, 1, 1, false);
            Script(go, type);
            return go;
        }

        switch (type)
        {
            case ReusableObjectType.SpikedBallPlatform:
                Sprite(go, 2, 2, "active");
                Sphere(go, 1, false);
                break;
            case ReusableObjectType.SpikedBallSmallPlatform:
                Sprite(go, 1, 1, "active");
                Sphere(go, 0.5f, false);
                break;
            case ReusableObjectType.BridgePlatform:
                // Open at first: only the end tiles stand; Close swaps them for the whole span.
                Sprite(go, 5, 1, "off on");
                Box(go, 5, 1, false).enabled = false;
                Box(Child(go, "LeftCollider", -2, 0), 1, 1, false);
                Box(Child(go, "RightCollider", 2, 0), 1, 1, false);
                break;
            case ReusableObjectType.DoorPlatform:
                // A closed door is a wall; open, it is drawn up into its top tile.
                Sprite(go, 1, 3, "idle open!0.5");
                Box(go, 1, 3, false);
                var openCollider = Child(go, "OpenCollider", 0, 1);
                Box(openCollider, 1, 1, false);
                openCollider.SetActive(false);
                break;
            case ReusableObjectType.Nut:
            case ReusableObjectType.GoldenNutA:
            case ReusableObjectType.GoldenNutB:
            case ReusableObjectType.GoldenNutC:
                // Nut tells the kinds apart by the tag (plain nut) and the name's last letter.
                go.tag = type.ToString();
                Sprite(go, 0.6f, 0.6f, "idle inv");
                Sphere(go, 0.7f, true);
                go.AddComponent<Nut>();
                return go;
            case ReusableObjectType.Vortex:
                Sprite(go, 2, 2, "idle unlock!1");
                Box(go, 2, 2, true);
                Sprite(Child(go, "VortexBase", 0, -1), 2, 0.5f, string.Empty);
                Sprite(Child(go, "VortexJail", 0, 0), 2, 2, string.Empty);
                for (int i = 1; i <= 3; i++)
                {
                    Sprite(Child(go, "Hedgehog" + i, 0, 0), 1, 1, "idle0 idle1 happy sad");
                }
                break;
            case ReusableObjectType.Shadow:
                // A piece of the robot's trail: shrinking from this width, it is gone (below 0.3) in
                // about six seconds, when it has faded out.
                Sprite(go, 0.4f, 0.4f, string.Empty);
                break;
            case ReusableObjectType.ShockArea:
                // The hum of an electric area: its script only plays its sound.
                Sprite(go, 1, 1, string.Empty);
                Sound(go);
                break;
            case ReusableObjectType.X1:
                Sprite(go, 1, 1, "active");
                Box(go, 1, 1, false);
                Body(go, false);
                Sprite(Child(go, "Talk", 0, 1.2f), 1.5f, 1, "show!0.5 show0!1.5 show1!1.5 show2!1.5");
                ShieldArea(go);
                break;
            case ReusableObjectType.CircularSaw:
                Sprite(go, 2, 2, "active");
                Sphere(go, 1, true);
                ShieldArea(go);
                var saw = go.AddComponent<CircularSaw>();
                saw._circularSawPathPrefab = Prefab(ref _circularSawPathPrefab, ReusableObjectType.CircularSawPath);
                saw._circularSawMiniPrefab = Prefab(ref _circularSawMiniPrefab, "CircularSawMini", 2, 2, "show!0.3 hide!0.3");
                return go;
            case ReusableObjectType.CircularSawPath:
                // Its width is the spacing of the dots along a saw's track.
                Sprite(go, 1, 1, string.Empty);
                go.AddComponent<BasicReusableObject>()._reusableObjectType = type;
                return go;
            case ReusableObjectType.Piston:
                Sprite(go, 1, 1, "idle smash!0.3");
                Box(go, 1, 1, true);
                Body(go, true);
                Sound(go);
                Box(Child(go, "InsideCollider", 0, 0), 0.8f, 0.8f, true);
                ShieldArea(go);
                go.AddComponent<Piston>()._pistonBotPrefab = Prefab(ref _pistonBotPrefab, "PistonBot", 1.5f, 1.5f, "with without");
                return go;
            case ReusableObjectType.BossX2:
                Sprite(go, 3, 3, "walk shooting!0.5 damage!0.5 die!1");
                Box(go, 3, 3, true);
                Child(go, "HornPoint", -1.5f, 0.5f);
                Child(go, "SawPoint", 0, 2);
                var bossX2 = go.AddComponent<BossX2>();
                bossX2._hornPrefab = Prefab(ref _bossX2HornPrefab, ReusableObjectType.BossX2Horn);
                bossX2._sawPrefab = Prefab(ref _bossX2SawPrefab, ReusableObjectType.BossX2Saw);
                return go;
            case ReusableObjectType.BossX2Horn:
                Sprite(go, 1, 0.5f, "idle");
                Box(go, 1, 0.5f, true);
                Body(go, true);
                break;
            case ReusableObjectType.BossX2Saw:
                Sprite(go, 2, 2, "idle off");
                Sphere(go, 1, true);
                ShieldArea(go);
                break;
            case ReusableObjectType.BossX2SawTrigger:
            case ReusableObjectType.BossX2ShootTrigger:
            case ReusableObjectType.BossX2WalkTrigger:
                Box(go, 1, 4, true);
                break;
            case ReusableObjectType.BossX3:
                // Flies behind the robot and fires ahead: the launch point and the beam are in front.
                go.tag = "BossX3";
                Sprite(go, 3, 3, "idle damage!0.5 explosion!1 missileCharge!0.8 beamCharge!1 beamFire!1.5");
                Box(go, 3, 3, false);
                Body(go, false);
                Child(go, "Launch", 1.5f, 0);
                Sprite(Child(go, "BossX3BeamCharge", 2, 0), 1, 1, "charge");
                for (int i = 0; i < 14; i++)
                {
                    var beam = Child(go, "BossX3Beam" + i, 2.5f + i, 0);
                    beam.tag = "BossX3Beam";
                    Sprite(beam, 1, 1, "idle");
                    Box(beam, 1, 1, true);
                    beam.AddComponent<BossX3Beam>();
                }
                go.AddComponent<BossX3>()._bossX3MissilePrefab = Prefab(ref _bossX3MissilePrefab, ReusableObjectType.BossX3Missile);
                return go;
            case ReusableObjectType.BossX3Missile:
                Sprite(go, 1, 0.5f, "idle explode!0.5");
                Box(go, 1, 0.5f, true);
                Body(go, true);
                break;
            case ReusableObjectType.Player:
                go.tag = "Player";
                Sprite(go, 1, 1, PlayerAnimations);
                Box(go, 0.8f, 0.8f, false);
                go.AddComponent<Rigidbody>();
                Sprite(Child(go, "Shield", 0, 0), 2, 2, ShieldAnimations).Hide(true);
                break;
        }

        Script(go, type);
        return go;
    }

    /// <summary>The script of a kind is the class of the same name.</summary>
    private static void Script(GameObject go, ReusableObjectType type)
    {
        go.AddComponent(typeof(ReusableObjectCreator).Assembly.GetType(type.ToString(), true));
    }

    #endregion

    #region Parts

    private static GameObject Child(GameObject parent, string name, float x, float y)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.localPosition = new Vector3(x, y, 0);
        return child;
    }

    /// <summary>A sprite of that size with the animations written as in Tiles.</summary>
    private static PackedSprite Sprite(GameObject go, float width, float height, string animations)
    {
        var sprite = go.AddComponent<PackedSprite>();
        sprite.SetSize(width, height);
        var list = new List<UVAnimation>();
        foreach (string animation in animations.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] parts = animation.Split(':', '!');
            float length = parts.Length == 1 ? 1 : float.Parse(parts[1], CultureInfo.InvariantCulture);
            list.Add(new UVAnimation(parts[0], length, !animation.Contains("!")));
        }
        sprite.animations = list.ToArray();
        return sprite;
    }

    private static BoxCollider Box(GameObject go, float width, float height, bool isTrigger)
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(width, height, 1);
        box.isTrigger = isTrigger;
        return box;
    }

    private static SphereCollider Sphere(GameObject go, float radius, bool isTrigger)
    {
        var sphere = go.AddComponent<SphereCollider>();
        sphere.radius = radius;
        sphere.isTrigger = isTrigger;
        return sphere;
    }

    /// <summary>A body the script drives: moved by its transform (kinematic) or by velocity and forces.</summary>
    private static void Body(GameObject go, bool isKinematic)
    {
        var body = go.AddComponent<Rigidbody>();
        body.useGravity = false;
        body.isKinematic = isKinematic;
    }

    /// <summary>The area where a robot with its shield on knocks the hazard out (KilledByShield).</summary>
    private static void ShieldArea(GameObject go)
    {
        var area = Child(go, "ShieldAffectedCollider", 0, 0);
        Sphere(area, Constants.ShieldRadius, true);
        area.AddComponent<ShieldAffectedCollider>();
    }

    /// <summary>The hazard's own sound, played by DefaultFX.</summary>
    private static void Sound(GameObject go)
    {
        go.AddComponent<AudioSource>();
        go.AddComponent<DefaultFX>()._fxs = new[] { AudioClip.Create(go.name, 22050, 1, 44100, false) };
    }

    private static GameObject Prefab(ref GameObject prefab, ReusableObjectType type)
    {
        if (prefab == null)
        {
            prefab = EngineHost.MakePrefab(Build(type));
        }
        return prefab;
    }

    private static GameObject Prefab(ref GameObject prefab, string name, float width, float height, string animations)
    {
        if (prefab == null)
        {
            var go = new GameObject(name);
            Sprite(go, width, height, animations);
            prefab = EngineHost.MakePrefab(go);
        }
        return prefab;
    }

    #endregion
}
