// Level objects: animals, weather, snowballs, VR controllers and pointers, gear box, highlights, UI helpers;
// built as a level holds them (serialized fields set before the objects wake) and run frame by frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IceEngine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.VR;
using Xunit;
using static GameRun;
using Rod = PlayerFishingLogic.RodState;

public class LevelObjectsTests
{
    /// <summary>
    /// A null parent leaves the object at the root, and SetParent with false means the position
    /// given is local to the parent.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, bool active = true, Vector3 at = default)
    {
        var g = new GameObject(name);
        g.SetActive(active);
        g.transform.SetParent(parent?.transform, false);
        g.transform.localPosition = at;
        return g;
    }

    /// <summary>An inactive object: what is added under it wakes in Wake, its fields set.</summary>
    static GameObject Off(string name, Vector3 at = default) => Obj(name, null, false, at);

    /// <summary>
    /// Activating the inactive object wakes what was added to it; returning the component passed in
    /// lets a whole Set chain be wrapped in one call.
    /// </summary>
    static T Wake<T>(GameObject off, T c) { off.SetActive(true); return c; }

    /// <summary>
    /// The new object is active, so unless its parent is inactive the component wakes during
    /// AddComponent, before Set assigns the fields in f.
    /// </summary>
    static T Add<T>(string name, GameObject parent = null, params object[] f) where T : Component => Set(Obj(name, parent).AddComponent<T>(), f);

    /// <summary>
    /// Reads the object's own flag, not its state in the hierarchy.
    /// </summary>
    static bool On(Component c) => c.gameObject.activeSelf;

    /// <summary>
    /// The default step of 1/60 makes 60 frames one second of game time.
    /// </summary>
    static void Frames(int count, float step = 1f / 60f) => GameRun.Frames(count, step);

    /// <summary>A message the engine sends from physics.</summary>
    static void Send(Component c, string message, object arg) => c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new[] { arg });

    /// <summary>
    /// The height is divided by the terrain's height of 50 to give SetHeights a 0 to 1 sample, so 5
    /// becomes 0.1; the array is a single entry at 0, 0.
    /// </summary>
    static void Ground(float size, float height = 0f) =>
        (Obj("Terrain").AddComponent<Terrain>().terrainData = new TerrainData { size = new Vector3(size, 50f, size) }).SetHeights(0, 0, new[,] { { height / 50f } });

    /// <summary>Runs the body with a SteamVR headset of the given tracking system.</summary>
    static void InVR(string system, Action body)
    {
        // Headset(null) in finally clears the headset and the VR flag even when the body throws.
        Headset(system);
        try { body(); } finally { Headset(null); }
    }

    static void Headset(string system)
    {
        // A null value removes an environment variable, so leaving VR clears both variables, and
        // Configure.Instance.VR follows whether a system was given.
        Environment.SetEnvironmentVariable("UNITY_VR_DEVICE", system == null ? null : "OpenVR");
        Environment.SetEnvironmentVariable("STEAMVR_TRACKING_SYSTEM", system);
        VRSettings.LoadDeviceByName("OpenVR");
        Configure.Instance.VR = system != null;
    }

    /// <summary>
    /// Animation and NavMeshAgent come before the species component; clips and the 256 by 512
    /// footprint texture are set before Wake, and prints false leaves the material null.
    /// </summary>
    static ScaredAnimal Animal(Type species, Vector3 at, bool prints = true)
    {
        var go = Off(species.Name, at);
        go.AddComponent<Animation>();
        go.AddComponent<NavMeshAgent>();
        return Wake(go, Set((ScaredAnimal)go.AddComponent(species), "idle", new AnimationClip { name = "idle" }, "walk", new AnimationClip { name = "walk" },
            "run", new AnimationClip { name = "run" }, "footprintMaterial", prints ? new Material { mainTexture = new Texture2D(256, 512) } : null));
    }

    [Fact]
    public void Animals_WanderFleePlayersAtSpeciesSpeeds_OffOnDedicatedServers()
    {
        GameRun.Reset();
        Ground(500f);
        // These are the expected walk and run animation speeds per species.
        var speeds = new Dictionary<Type, (float, float)> { [typeof(Bear)] = (0.75f, 1.4f), [typeof(Fox)] = (1.1f, 1.4f), [typeof(Rabbit)] = (1.4f, 1.4f), [typeof(Stag)] = (1f, 1.4f), [typeof(Wolf)] = (1.3f, 1.5f) };
        // Animals stand 60 apart from x 100 on z 250, so the wolf, at index 4, starts at 100 + 60
        // × 4 = 340.
        var animals = speeds.Keys.Select((t, i) => Animal(t, new Vector3(100 + 60 * i, 0, 250))).ToArray();
        // 600 frames of 0.1 give the animals 60 seconds to wander.
        Frames(600, 0.1f);
        Assert.All(animals, a => Assert.Equal(speeds[a.GetType()], (a.GetComponent<Animation>()["walk"].speed, a.GetComponent<Animation>()["run"].speed)));
        var wolf = animals[4];
        var agent = wolf.GetComponent<NavMeshAgent>();
        // An untagged collider entering the trigger leaves the wolf at slowSpeed; only the object
        // tagged Player sets fullSpeed.
        Assert.True(agent.speed == wolf.slowSpeed && wolf.transform.position != new Vector3(340, 0, 250), "the wolf does not wander");
        Send(wolf, "OnTriggerEnter", Obj("Skier").AddComponent<SphereCollider>());
        Assert.Equal(wolf.slowSpeed, agent.speed);
        var player = Obj("Player", null, true, wolf.transform.position + Vector3.right * 5f);
        player.tag = "Player";
        Send(wolf, "OnTriggerEnter", player.AddComponent<SphereCollider>());
        Assert.Equal(wolf.fullSpeed, agent.speed);
        // Within 60 seconds the wolf slows down again, by then farther than safeDistance from the
        // player.
        GameRun.Until(() => agent.speed == wolf.slowSpeed, 60f, 0.1f);
        Assert.True(Vector3.Distance(player.transform.position, wolf.transform.position) > wolf.safeDistance);
        // One without footprints plays its idle or walk clip from the start all the same.
        var anim = Animal(typeof(Fox), new Vector3(100, 0, 50), false).GetComponent<Animation>();
        Frames(1, 0.1f);
        Assert.Equal(1f, anim["idle"].normalizedTime + anim["walk"].normalizedTime);
        // With Dedicated set, a new rabbit ends up inactive; the flag is reset in finally because
        // Configure.Instance is shared.
        Configure.Instance.Dedicated = true;
        try { Assert.False(On(Animal(typeof(Rabbit), Vector3.zero))); } finally { Configure.Instance.Dedicated = false; }
    }

    [Fact]
    public void AnimalFootprints_RingOf50PrintsOnDryGroundOnly()
    {
        GameRun.Reset();
        // The ground is 100 wide and 5 high, and the fox stands on it.
        Ground(100f, 5f);
        Animal(typeof(Fox), new Vector3(50, 5, 50));
        var prints = UnityEngine.Object.FindObjectOfType<AnimalFootprints>();
        var mesh = prints.GetComponent<MeshFilter>().mesh;
        // s is the unit direction of the texture's 256 by 512 size, and up lifts the expected
        // vertices 0.05 above the ground height of 5.
        Vector3 s = new Vector3(256, 0, 512).normalized, up = Vector3.up * 5.05f;
        // 51 prints go into a ring of 50, so print 50 overwrites slot 0; print 1 points right and
        // the rest point forward.
        for (int i = 0; i <= 50; i++) prints.Draw(new Vector3(i, 0, 10), i == 1 ? Vector3.right : Vector3.forward);
        // Slot 0 starts at print 50's position offset by -s; slot 1, from vertex 4, holds print 1,
        // whose rightward direction turns the offset into (-s.z, s.x).
        Near(new Vector3(50 - s.x, 0, 10 - s.z) + up, mesh.vertices[0], 1e-3f);
        Near(new Vector3(1 - s.z, 0, 10 + s.x) + up, mesh.vertices[4], 1e-3f);
        // With water at y 8 above the ground of 5, the next print, which would reuse slot 1, is
        // skipped, so vertex 4 keeps print 1's place.
        Obj("Water", null, true, Vector3.up * 8f).AddComponent<WaterDepth>();
        prints.Draw(new Vector3(40, 0, 40), Vector3.forward);
        Near(new Vector3(1 - s.z, 0, 10 + s.x) + up, mesh.vertices[4], 1e-3f);
    }

    [Fact]
    public void Weather_ServerSkyFadesCloudLayers_ServerWindTurnsIceParticles()
    {
        GameRun.Reset();
        Ground(400f);
        Obj("Level").AddComponent<LevelScene>();
        // The player prefab sits under an inactive Prefabs object and gets a NetworkIdentity; the
        // manager itself is disabled before hosting.
        var net = Set(Obj("Network").AddComponent<MyNetworkManager>(), "networkPort", 17550, "playerPrefab", Obj("OnlinePlayer", Off("Prefabs")));
        net.enabled = false;
        net.playerPrefab.AddComponent<NetworkIdentity>();
        try
        {
            // StopHost in finally ends the host even when a check fails.
            net.StartHost();
            var manager = Obj("GameManager").AddComponent<OnlineGameManager>();
            // The weather manager is spawned on the running server.
            NetworkServer.Spawn(manager.gameObject);
            Frames(5);
            // There are two cloud layers, 0 and 1, each under an inactive Sky parent that wakes
            // once its SkyboxController has its layer and a fadeTime of 1.
            var sky = new[] { 0, 1 }.Select(i => Add<MeshRenderer>("Clouds", Off("Sky" + i), "sharedMaterial", new Material())).ToArray();
            for (int i = 0; i < 2; i++) Wake(sky[i].transform.parent.gameObject, Set(sky[i].gameObject.AddComponent<SkyboxController>(), "layer", i, "fadeTime", 1f));
            Func<int, float> alpha = i => sky[i].material.color.a;
            var particles = Obj("IceParticles").AddComponent<ParticleSystem>();
            var ice = particles.gameObject.AddComponent<IceParticleController>().transform;
            // After 120 frames, layer 1's clouds sit at the 400-wide terrain's centre (200, 0,
            // 200), and the ice particles sit at (200, 2, 200) scaled (400, 1, 400).
            Frames(120);
            Assert.Equal((new Vector3(200, 0, 200), new Vector3(200, 2, 200), new Vector3(400, 1, 400)), (sky[1].transform.position, ice.position, ice.localScale));
            // After SetWeather(90, 4, 2) and 90 frames both layers are opaque, the particles have
            // lifetime 4, speed 6 and rate 40, and the ice faces -x.
            manager.SetWeather(90, 4, 2);
            Frames(90);
            Assert.Equal((1f, 1f, 4f, 6f, 40f), (alpha(0), alpha(1), particles.startLifetime, particles.startSpeed, particles.emission.rate.constantMin));
            Near(new Vector3(-1, 0, 0), ice.forward, 1e-3f);
            // SetWeather(0, 1, 1) fades layer 1 over its fadeTime of 1: after half a second its
            // alpha is between 0.2 and 0.8, and a second later it is 0, while layer 0 stays at 1.
            manager.SetWeather(0, 1, 1);
            Frames(30);
            Assert.True(alpha(0) == 1f && alpha(1) > 0.2f && alpha(1) < 0.8f, "layer 1 fades out");
            Frames(60);
            Assert.Equal(0f, alpha(1));
        }
        finally { net.StopHost(); }
    }

    [Fact]
    public void TimedObjects_ShowForTheTimeOfDayAndTheirDatePeriod()
    {
        GameRun.Reset();
        // In an evening competition the object with evening false is hidden and the one with noon
        // false is shown.
        Game.CurrentCompetition = new Competition { timeOfDay = TimeOfDay.Evening };
        var sun = Add<DayTimeToggle>("Sun", null, "evening", false);
        var lamp = Add<DayTimeToggle>("Lamp", null, "noon", false);
        Frames(1);
        Assert.Equal((false, true), (On(sun), On(lamp)));
        // Periods are built from the current month, and day 1 to 31 covers the whole month; for
        // month 3, (3 + 10) % 12 + 1 = 2.
        int month = DateTime.Now.Month;
        // The third period runs from this month over the new year to the month before it.
        foreach (var (from, to, destroy, inPeriod) in new[] { (month, month, true, true), (month % 12 + 1, month % 12 + 1, true, false),
            (month, (month + 10) % 12 + 1, true, true), (month % 12 + 1, month % 12 + 1, false, false) })
        {
            // Each case wakes a TimePeriodObject whose dates list a null entry before the period,
            // with one object to activate, one to disable and destroyObjects as given.
            var period = ScriptableObject.CreateInstance<TimePeriod>();
            period.date = new TimePeriod.TimeStruct { startDay = 1, startMonth = from, endDay = 31, endMonth = to };
            GameObject decoration = Off("Decoration"), plain = Obj("Plain"), go = Off("Seasonal");
            Wake(go, Set(go.AddComponent<TimePeriodObject>(), "activateObjects", new[] { decoration }, "disableObjects", new[] { plain }, "activeDates", new[] { null, period }, "destroyObjects", destroy));
            Frames(1);
            // In period the decoration is shown and the plain object hidden; out of period the
            // decoration is destroyed if destroyObjects is set, kept inactive if not, and the
            // plain object stays on.
            Assert.Equal((inPeriod || !destroy, inPeriod, !inPeriod), ((bool)decoration, decoration && decoration.activeSelf, plain.activeSelf));
        }
    }

    [Fact]
    public void Snowballs_FlyFromAPoolOf50_ReturnOnImpact()
    {
        GameRun.Reset();
        // The prefab sits under an inactive Prefabs object, and its particles, mesh child and
        // rigidbody are handed to the Snowball.
        var ball = Obj("Snowball", Off("Prefabs"));
        Set(ball.AddComponent<Snowball>(), "particles", ball.AddComponent<ParticleSystem>(), "mesh", Obj("Mesh", ball), "body", ball.AddComponent<Rigidbody>());
        var go = Off("Snowballs");
        var manager = Wake(go, Set(go.AddComponent<SnowballManager>(), "snowballPrefab", ball));
        // Waking the manager fills a pool of 50 children, each idle: inactive flag, hidden mesh,
        // kinematic body.
        var balls = go.GetComponentsInChildren<Snowball>();
        Func<Snowball, (bool, bool, bool)> state = b => (b.isActive, b.transform.GetChild(0).gameObject.activeSelf, b.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal((50, (false, false, true)), (balls.Length, state(balls[49])));
        // A throw from (1, 1, 1) facing forward takes the first ball, shows it, makes it dynamic,
        // starts it at (1, 1.35, 1.35) and gives it velocity (0, 10, 10).
        manager.ThrowSnowball(Vector3.one, Vector3.forward);
        Assert.Equal((true, true, false), state(balls[0]));
        Near(new Vector3(1, 1.35f, 1.35f), balls[0].transform.position, 1e-3f);
        Near(new Vector3(0, 10, 10), balls[0].GetComponent<Rigidbody>().velocity, 1e-3f);
        // A collision returns the ball to the idle state and plays its particles.
        Send(balls[0], "OnCollisionEnter", new Collision());
        Assert.Equal(((false, false, true), true), (state(balls[0]), balls[0].GetComponent<ParticleSystem>().isPlaying));
        // Throwing 51 more, one more than the pool, leaves every ball active.
        for (int i = 0; i < 51; i++) manager.ThrowSnowball(Vector3.zero, Vector3.right);
        Assert.All(balls, b => Assert.True(b.isActive));
    }

    /// <summary>
    /// The model holds four tooltips and a trigger child whose TextMesh label the fishing test
    /// reads.
    /// </summary>
    static GameObject ControllerModel(string name, GameObject parent)
    {
        var m = Obj(name, parent);
        var ui = Set(m.AddComponent<ControllerUIObjects>(), "menuTooltip", Obj("MenuTooltip", m), "triggerTooltip", Obj("TriggerTooltip", m),
            "padDownTooltip", Obj("PadDownTooltip", m), "padUpTooltip", Obj("PadUpTooltip", m), "trigger", Obj("Trigger", m));
        Obj("Label", ui.trigger).AddComponent<TextMesh>();
        return m;
    }

    [Fact]
    public void VRController_HeadsetsModel_HapticPulses_MenuGoesBack()
    {
        GameRun.Reset();
        Obj("ScreenManager").AddComponent<ScreenManager>();
        var prefabs = Off("Prefabs");
        // The three models sit under an inactive Prefabs object.
        var models = new[] { "Vive", "Touch", "Microsoft" }.Select(n => ControllerModel(n, prefabs)).ToArray();
        // Each controller is built inactive at the given x with a tracked-controller index, then
        // woken with the three model prefabs and its controller actions.
        Func<float, uint, VRControllerBase> controller = (x, index) =>
        {
            var go = Off("Controller", Vector3.right * x);
            go.AddComponent<SteamVR_TrackedController>().controllerIndex = index;
            return Wake(go, Set(go.AddComponent<VRControllerBase>(), "UIObjectPrefab_vive", models[0], "UIObjectPrefab_touch", models[1], "UIObjectPrefab_microsoft", models[2],
                "controllerActions", go.AddComponent<VRTK.VRTK_ControllerActions>()));
        };
        VRControllerBase left = null;
        // For each tracking system the controller clones the matching model under itself;
        // GetComponentsInChildren without includeInactive finds no active Tooltip object on the
        // clone.
        foreach (var (system, model) in new[] { ("lighthouse", "Vive"), ("oculus", "Touch"), ("holographic", "Microsoft") })
        {
            InVR(system, () => left = controller(-1f, 1));
            Assert.Equal((model + "(Clone)", left.transform, false), (left.UI.name, left.UI.transform.parent, left.UI.GetComponentsInChildren<Transform>().Any(t => t.name.EndsWith("Tooltip"))));
        }
        InVR("oculus", () =>
        {
            var right = controller(1f, 2);
            var stats = Obj("DetailedAIStatsScene").AddComponent<DetailedAIStatsScene>();
            // pulses records what reaches device 2; one frame runs before it is cleared, so only
            // the pulses below count.
            var pulses = SteamVR_Controller.Input(2).hapticPulses;
            Frames(1);
            pulses.Clear();
            // TriggerPulse(0.5, 0.12) over ten frames of 0.05, half a second, gives three pulses
            // summing 1999 × 3 and three entries in ControllerActions' list.
            right.TriggerPulse(0.5f, 0.12f);
            Frames(10, 0.05f);
            Assert.Equal((1999 * 3, 3), (pulses.Sum(p => p), right.ControllerActions.hapticPulses.Count));
            // The four-argument call gives six pulses of 3999 over twenty frames of 0.05.
            pulses.Clear();
            right.TriggerPulse(2, 0.12f, 0.3f, 2f);
            Frames(20, 0.05f);
            Assert.Equal(Enumerable.Repeat((ushort)3999, 6), pulses);
            // The menu button on the left controller, index 1, keeps the stats scene on top of the
            // screen stack, while the one on the right, index 2, destroys it.
            left.TrackedController.OnMenuClicked(new ClickedEventArgs { controllerIndex = 1 });
            Frames(1);
            Assert.Same(stats.gameObject, ScreenManager.Instance.PeekScene());
            right.TrackedController.OnMenuClicked(new ClickedEventArgs { controllerIndex = 2 });
            Frames(1);
            Assert.False(stats);
        });
    }

    [Fact]
    public void VRLeftController_TriggerLowersRaisesReleasesClosesShop_PadSetsDepth_LiftPullsUp()
    {
        GameRun.Reset();
        Obj("ScreenManager").AddComponent<ScreenManager>();
        Obj("Level").AddComponent<LevelScene>();
        // With PlayerLocationDepth 10, the first lowering is expected to target 5.
        Configure.Instance.PlayerLocationDepth = 10f;
        Game.CurrentCompetition = new Competition();
        // Every part is added under the inactive Fishing root, so none wakes before Set fills its
        // fields; waking the root starts them together.
        var go = Off("Fishing");
        var jig = Add<JigControls>("Jig", go);
        var logic = Add<UserPlayerFishingLogic>("Rod", go, "jig", jig, "biteChance", 0f);
        var meter = Add<DepthMeter>("DepthMeter", go, "indicator", go.transform, "jigMarker", jig.transform);
        var scene = Add<FishingScene>("Scene", go, "jigControls", jig, "playerLogic", logic, "depthMeter", meter, "rodMovement", Add<RodMovement>("RodTip", go));
        var line = Add<LineControllerVR>("Line", go, "line", Add<LineRenderer>("LineRenderer", go));
        var hand = Obj("Left", go);
        var left = Wake(go, Set(hand.AddComponent<VRControllerFishingLeft>(), "UIObjectPrefab_vive", ControllerModel("Vive", Off("Prefabs")), "scene", scene,
            "lineController", line, "model", Obj("Hand", hand), "debugCanvas", Obj("Debug", hand), "handle", Obj("Handle", hand)));
        // 70 frames of 0.05, 3.5 seconds, run before the first input.
        Frames(70, 0.05f);
        var ui = left.UI.GetComponent<ControllerUIObjects>();
        var tc = left.TrackedController;
        // label is null while the trigger tooltip is hidden.
        Func<string> label = () => ui.trigger.activeSelf ? ui.trigger.GetComponentInChildren<TextMesh>().text : null;
        Action trigger = () => tc.OnTriggerClicked(default);
        Action<Func<bool>> until = done => GameRun.Until(done, 10f, 0.05f);
        // The first trigger lowers the rod to a target of 5, keeps the line busy and labels the
        // trigger to raise the jig.
        trigger();
        Assert.Equal((Rod.Down, 5f, true, Translate.String("#CONTROLLER_RAISE_JIG")), (logic.MyRodState, logic.TargetDepth, line.isBusy, label()));
        // Holding the pad at y 1 for a second and then releasing it leaves the selected depth at
        // 4.
        tc.controllerState.rAxis0.y = 1f;
        tc.OnPadClicked(default);
        Frames(20, 0.05f);
        tc.OnPadUnclicked(default);
        Frames(5, 0.05f);
        Assert.Equal(4f, meter.SelectedDepth, 3);
        until(() => !line.isBusy);
        // Lifting the hand 2.5 per frame for ten frames, 25 in all, starts reeling; the rod then
        // comes up and the label asks to lower the jig.
        for (int i = 0; i < 10; i++, Frames(1)) hand.transform.position += Vector3.up * 2.5f;
        Assert.Equal(Rod.Reeling, logic.MyRodState);
        until(() => logic.MyRodState == Rod.Up);
        Assert.Equal(Translate.String("#CONTROLLER_LOWER_JIG"), label());
        // The local angler's catch goes into the statistics database as well.
        Configure.Instance.IsOnline = false;
        var angler = Add<UserPlayer>("Angler", Off("Root"), "destinationMarker", Add<DestinationMarker>("Marker"));
        angler.gameObject.AddComponent<NavMeshAgent>();
        Wake(angler.transform.parent.gameObject, angler);
        // With biteChance raised to 1000 and the angler as owner, the next lowering is expected to
        // end with a fish.
        int caught = CaughtFishManager.Instance.FishesTotalAmount;
        Set(logic, "biteChance", 1000f, "owner", angler);
        // The lowering now targets the depth of 4 picked on the pad.
        trigger();
        Assert.Equal(4f, logic.TargetDepth, 3);
        until(() => !line.isBusy);
        // A second trigger brings the rod up with a fish hanging and a release label; the angler
        // holds one fish and the manager's total has grown by one.
        trigger();
        until(() => logic.MyRodState == Rod.Up);
        Assert.Equal((true, Translate.String("#RELEASE_FISH")), (scene.HasFishHanging, label()));
        Assert.Equal((1, caught + 1), (angler.CaughtFishes.Length, CaughtFishManager.Instance.FishesTotalAmount));
        // Releasing clears the fish while the scene stays busy with the rod up, until the scene
        // finishes.
        trigger();
        Assert.Equal((false, true, Rod.Up), (scene.HasFishHanging, scene.IsBusy, logic.MyRodState));
        until(() => !scene.IsBusy);
        // With a shop detail window open, the trigger destroys the window instead of lowering the
        // rod.
        var shop = Obj("ShopItemDetailWindow").AddComponent<ShopItemDetailWindow>();
        Frames(1);
        trigger();
        Frames(1);
        Assert.Equal((false, Rod.Up), ((bool)shop, logic.MyRodState));
    }

    [Fact]
    public void VRLeftController_OculusStickSetsDepth_AlsoAfterTheHandWasHiddenWhileItWasHeld()
    {
        GameRun.Reset();
        Obj("ScreenManager").AddComponent<ScreenManager>();
        Configure.Instance.PlayerLocationDepth = 10f;
        InVR("oculus", () =>
        {
            var go = Off("Fishing");
            var meter = Add<DepthMeter>("DepthMeter", go, "indicator", go.transform, "jigMarker", go.transform);
            var hand = Obj("Left", go);
            Wake(go, Set(hand.AddComponent<VRControllerFishingLeft>(), "UIObjectPrefab_touch", ControllerModel("Touch", Off("Prefabs")), "scene", Add<FishingScene>("Scene", go, "depthMeter", meter),
                "model", Obj("Hand", hand), "debugCanvas", Obj("Debug", hand), "handle", Obj("Handle", hand)));
            Frames(3);
            // TouchpadAxisChanged is read as a private field holding the event's delegate, and
            // push calls it with the stick fully down at (0, -1).
            var stick = typeof(VRTK.VRTK_ControllerEvents).GetField("TouchpadAxisChanged", BindingFlags.Instance | BindingFlags.NonPublic);
            Action push = () => ((VRTK.ControllerInteractionEventHandler)stick.GetValue(hand.GetComponent<VRTK.VRTK_ControllerEvents>()))(null, new VRTK.ControllerInteractionEventArgs { touchpadAxis = new Vector2(0f, -1f) });
            // One push followed by a second of frames gives a depth of 6.
            push();
            Frames(20, 0.05f);
            Assert.Equal(6f, meter.SelectedDepth, 1);
            // After the hand is hidden and shown again, a second push is still expected to move
            // the depth on to 7.
            hand.SetActive(false);
            hand.SetActive(true);
            push();
            Frames(20, 0.05f);
            Assert.Equal(7f, meter.SelectedDepth, 1);
        });
    }

    [Fact]
    public void VRMovement_ShowsThePointedDestination_PacesTheWalk_WaitsWhileFishing()
    {
        GameRun.Reset();
        var go = Off("Player");
        var agent = go.AddComponent<NavMeshAgent>();
        var marker = Add<MeshRenderer>("Marker");
        // maxSpeed 4 is the walking speed the pointer sets first.
        var player = Wake(go, Set(go.AddComponent<UserPlayer>(), "destinationMarker", marker.gameObject.AddComponent<DestinationMarker>(), "maxSpeed", 4f));
        Frames(1);
        // One Update with a hit at (10, 0, 0) shows the marker there, sets speed 4, resets
        // hitPoint to zero and makes the player walk.
        var pointer = new VRMovement(player) { hitPoint = new Vector3(10, 0, 0) };
        agent.SetDestination(pointer.hitPoint);
        pointer.Update(agent);
        Assert.Equal((new Vector3(10, 0, 0), true, 4f, Vector3.zero, Player.PlayerState.Walking), (marker.transform.position, On(marker), agent.speed, pointer.hitPoint, player.CurrentState));
        // After 150 frames, 2.5 seconds, the speed has come down to 1.5.
        Frames(150);
        Assert.Equal(1.5f, agent.speed);
        // On arrival the player goes idle, the marker hides, and the player stands within 0.1 of
        // the target.
        GameRun.Until(() => player.CurrentState == Player.PlayerState.Idle);
        Assert.True(!On(marker) && Vector3.Distance(go.transform.position, new Vector3(10, 0, 0)) < 0.1f);
        // While the player is fishing, Update leaves hitPoint as set and keeps the marker hidden.
        player.CurrentState = Player.PlayerState.Fishing;
        pointer.hitPoint = Vector3.one;
        pointer.Update(agent);
        Assert.Equal((Vector3.one, false), (pointer.hitPoint, On(marker)));
    }

    [Fact]
    public void LaserPointer_LineFollowsTheLaser_WidensWithThePlayAreaOnTeleport()
    {
        GameRun.Reset();
        // The play area is scaled 2 and holds the eye camera.
        var area = Obj("PlayArea");
        area.transform.localScale = Vector3.one * 2f;
        Obj("Camera (eye)", area).AddComponent<SteamVR_Camera>();
        var go = Off("Pointer");
        // The laser is stretched to 30 on z, and the pointer is woken with a start width of 0.01.
        var holder = Set(go.AddComponent<PointerHolder>(), "pointerRoot", go, "pointer", Obj("Laser", go));
        var laser = holder.pointer.transform;
        var line = Add<LineRenderer>("Line", go);
        laser.localScale = new Vector3(1, 1, 30);
        Wake(go, Set(go.AddComponent<LaserPointer>(), "laser", laser, "startWidth", 0.01f));
        Frames(1);
        // Width follows the play area's scale, 0.01 × 2 = 0.02 after rounding to four places, and
        // the line ends at the laser's length (0, 0, 30).
        Assert.Equal((0.02f, new Vector3(0, 0, 30)), ((float)Math.Round(line.startWidth, 4), line.GetPosition(1)));
        // Once the area grows to 3 and a FollowCamera moves to a player at x 100, the width
        // becomes 0.03.
        area.transform.localScale = Vector3.one * 3f;
        Add<FollowCamera>("FollowCamera", null, "target", Obj("Player", null, true, Vector3.right * 100f).transform);
        Frames(1);
        Assert.Equal(0.03f, line.startWidth, 4);
    }

    [Fact]
    public void GearBox_ClickOpensPanelAndBoxUnlessLocked_HighlightOutlinesUnderThePointer()
    {
        GameRun.Reset();
        Obj("EventSystem").AddComponent<EventSystem>();
        // The main camera stands at z -10 facing +z, toward the box at the origin, and carries the
        // Clicker.
        var cam = Obj("Main Camera", null, true, new Vector3(0, 0, -10));
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<Clicker>();
        // A Clicker on an object without a camera turns its own object off.
        Assert.False(On(Obj("NoCamera").AddComponent<Clicker>()));
        var panel = Add<EquipmentPanel>("GearPanel", null, "content", cam.transform);
        panel.gameObject.SetActive(false);
        // The button's listener opens the panel, and the box is given this button to simulate.
        var button = Obj("GearButton").AddComponent<Button>();
        button.onClick.AddListener(() => panel.Display(0f));
        var box = Off("GearBox");
        box.AddComponent<BoxCollider>();
        var animator = box.AddComponent<Animator>();
        Wake(box, Set(box.AddComponent<GearBox>(), "equipmentPanel", panel, "animator", animator, "buttonToSimulate", button));
        // A press and release at the screen centre, over the box, opens the panel and plays
        // Box_Open.
        Input.SetMousePosition(new Vector3(Screen.width / 2f, Screen.height / 2f));
        Action click = () => { Input.SetMouseButton(0, true); Frames(1); Input.SetMouseButton(0, false); Frames(1); };
        Func<string, bool> playing = state => animator.GetCurrentAnimatorStateInfo(0).IsName(state);
        click();
        Assert.True(EquipmentPanel.PanelDisplaying && On(panel) && playing("Box_Open"));
        // Closing through PanelOpen(null) hides the panel and plays Box_Close.
        EquipmentPanel.PanelOpen(null);
        Assert.True(!On(panel) && playing("Box_Close"));
        // With the button not interactable, a click leaves the panel closed.
        button.interactable = false;
        click();
        Assert.True(!On(panel) && playing("Box_Close"));

        // Each deer wakes with a tooltip child that has a collider; look reads the deer's layer
        // and whether the tooltip is shown.
        Func<GameObject, HighlightTooltip> deer = d => Wake(d, Set(d.AddComponent<HighlightTooltip>(), "tooltip", Add<BoxCollider>("Tooltip", d).gameObject));
        Func<HighlightTooltip, (int, bool)> look = h => (h.gameObject.layer, h.transform.GetChild(0).gameObject.activeSelf);
        var plain = deer(Off("Deer"));
        Frames(1);
        // Outside VR, hovering puts the deer on the Outline layer but keeps the tooltip hidden,
        // and leaving sets layer 0.
        plain.OnMouseEnter();
        Assert.Equal((LayerMask.NameToLayer("Outline"), false), look(plain));
        plain.OnMouseExit();
        Assert.Equal((0, false), look(plain));
        InVR("lighthouse", () =>
        {
            var vr = deer(Off("Deer"));
            Frames(1);
            // In VR, hovering also shows the tooltip, and no collider is left under the deer,
            // inactive ones included.
            vr.OnMouseEnter();
            Assert.Equal((LayerMask.NameToLayer("Outline"), true, null), (vr.gameObject.layer, look(vr).Item2, vr.GetComponentInChildren<Collider>(true)));
            vr.OnMouseExit();
            Assert.Equal((0, false), look(vr));
        });
    }

    [Fact]
    public void InfoAndNewsPopups_FadeMessagesInAndOut_SizeTheNewsToItsParagraphs()
    {
        GameRun.Reset();
        // Before any handler exists the call returns false.
        Assert.False(InfoPopupHandler.DisplayInfoMessage("none", 1f));
        var text = Add<Text>("Text", Obj("InfoPopup"));
        // The handler's object is expected to carry a CanvasGroup once the handler is added.
        var group = text.transform.parent.gameObject.AddComponent<InfoPopupHandler>().GetComponent<CanvasGroup>();
        // The popup starts invisible, and the call now succeeds.
        Assert.True(group.alpha == 0f && InfoPopupHandler.DisplayInfoMessage("Hole is frozen", 1f, 0.5f));
        var alphas = new List<float>();
        // alphas[i] is read after i + 1 frames of 0.05, so indices 8, 12, 28 and 36 fall at 0.45,
        // 0.65, 1.45 and 1.85 seconds, where alpha is expected to be 0, 1, 1 and 0.
        for (int i = 0; i < 37; i++, alphas.Add(group.alpha)) Frames(1, 0.05f);
        Assert.Equal(("Hole is frozen", 0f, 1f, 1f, 0f), (text.text, alphas[8], alphas[12], alphas[28], alphas[36]));

        // The 400 by 150 paragraph prefab sits under an inactive Prefabs object with its title,
        // text and image.
        var paragraph = Obj("Paragraph", Off("Prefabs"));
        paragraph.AddComponent<RectTransform>().sizeDelta = new Vector2(400, 150);
        Set(paragraph.AddComponent<UpdateNewsContainer>(), "title", Add<Text>("Title", paragraph), "text", Add<Text>("Text", paragraph), "image", Add<Image>("Image", paragraph));
        var go = Off("PopupUpdateNews");
        var content = Obj("Content", go).AddComponent<RectTransform>();
        content.gameObject.AddComponent<VerticalLayoutGroup>().padding = new RectOffset { top = 10, bottom = 10 };
        // Old is expected to be gone, since the content later holds only the two added paragraphs.
        Obj("Old", content.gameObject);
        var news = Wake(go, Set(go.AddComponent<PopupUpdateNews>(), "paragraphPrefab", paragraph, "contentRect", content, "viewRect", Obj("View", go).AddComponent<RectTransform>()));
        Frames(1);
        // The first paragraph has a title key and empty text; the second has no title, a text key
        // and a 64 by 32 texture.
        news.AddParagraph("#COMPETITION_FREE", "", null, null);
        news.AddParagraph(null, "#COMPETITION_MOSTFISH", new Texture2D(64, 32), null);
        Frames(2);
        var shown = content.GetComponentsInChildren<UpdateNewsContainer>();
        // Empty parts are hidden and keys are shown translated; the texture becomes a sprite of
        // its full size, and the view grows to 350 tall.
        Assert.Equal((2, 350f, Translate.String("#COMPETITION_FREE"), false, false), (content.childCount, news.viewRect.rect.height, shown[0].title.text, On(shown[0].text), On(shown[0].image)));
        Assert.Equal((false, Translate.String("#COMPETITION_MOSTFISH"), new Rect(0, 0, 64, 32)), (On(shown[1].title), shown[1].text.text, shown[1].image.sprite.rect));
        // Four more paragraphs with sprites take the view height to 800.
        for (int i = 0; i < 4; i++) news.AddParagraph("#COMPETITION_FREE", "", null, new Sprite());
        Frames(2);
        Assert.Equal(800f, news.viewRect.rect.height);
    }

    [Fact]
    public void MenuHelpers_GameInfo_Version_TabIndicator_ButtonSounds_PlatformImage()
    {
        GameRun.Reset();
        // Sets the competition, wakes a GameInfoDisplay with two texts on the given inactive
        // object, and returns both lines joined by a bar.
        Func<Competition, GameObject, string> info = (c, g) =>
        {
            Game.CurrentCompetition = c;
            var d = Wake(g, Set(g.AddComponent<GameInfoDisplay>(), "info1", Add<Text>("Info1", g), "info2", Add<Text>("Info2", g)));
            Frames(1);
            return d.info1.text + "|" + d.info2.text;
        };
        // A three-competition tournament with index 1 ongoing shows as 2/3 in the first line, and
        // the competition type key fills the second.
        new Tournament { competitions = new[] { new Competition(), new Competition(), new Competition() } }.SetOngoing(1);
        Assert.Equal(Translate.String("#TOURNAMENT_LOWER") + " 2/3|" + Translate.String("#COMPETITION_MOSTFISH"), info(new Competition { isTournament = true, competitionType = CompetitionType.MostFish }, Off("Info")));
        // Without a tournament, free fishing shows its own first line.
        Game.CurrentTournament = null;
        Assert.StartsWith(Translate.String("#FREE_FISHING") + "|", info(new Competition { competitionType = CompetitionType.Free }, Off("Info")));
        var version = Add<Text>("Version");
        version.gameObject.AddComponent<GameVersionDisplay>();
        // The indicator starts at y 100 and moves over 0.2 seconds.
        var indicator = Obj("SelectedTab", null, true, Vector3.up * 100f).AddComponent<RectTransform>();
        var selected = Set(indicator.gameObject.AddComponent<SelectedTabIndicator>(), "moveTime", 0.2f);
        Frames(1);
        // The label reads the version key's translation followed by the number.
        Assert.Equal(Translate.String("#VERSION") + ": 1.9.3", version.text);
        // Moving to a tab at (-50, 300, 5): 0.05 seconds in, x lies between -49 and -1; after 0.25
        // seconds the indicator has the tab's x and z but keeps its own y of 100.
        selected.MoveTo(Obj("Tab", null, true, new Vector3(-50, 300, 5)).AddComponent<RectTransform>());
        Frames(1, 0.05f);
        Assert.InRange(indicator.position.x, -49f, -1f);
        Frames(4, 0.05f);
        Assert.Equal(new Vector3(-50, 100, 5), indicator.position);

        // Recording starts before the SoundEffects resource is created, and whatever plays in the
        // two frames is cleared before the checks.
        var played = new Played();
        UnityEngine.Object.Instantiate(Resources.Load("SoundEffects"));
        var button = Obj("Buy").AddComponent<Button>();
        Set(button.gameObject.AddComponent<ButtonSounds>(), "playOnHover", true);
        Frames(2);
        played.Clear();
        // A click and a hover play general_menu_1 and menu_rollover, and the hover after the
        // button is made not interactable adds nothing.
        button.onClick.Invoke();
        button.GetComponent<EventTrigger>().OnPointerEnter(null);
        button.interactable = false;
        button.GetComponent<EventTrigger>().OnPointerEnter(null);
        played.Dispose();
        Assert.Equal(new[] { "general_menu_1", "menu_rollover" }, played);

        // ImageChanger is expected to pick pcSprite outside VR and vrSprite under a lighthouse
        // headset.
        Func<GameObject, string> icon = g => Wake(g, Set(g.AddComponent<ImageChanger>(), "pcSprite", new Sprite { name = "pc" }, "vrSprite", new Sprite { name = "vr" })).GetComponent<Image>().sprite.name;
        Assert.Equal("pc", icon(Off("Icon")));
        InVR("lighthouse", () => Assert.Equal("vr", icon(Off("Icon"))));
    }
}
