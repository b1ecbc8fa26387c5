// Level components built as a level holds them (objects, components, serialized fields) and run frame by frame.
using System;
using System.Linq;
using IceEngine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;
using static GameRun;

public class LevelComponentsTests
{
    /// <summary>
    /// Creates the object and sets its active state before its position. Helpers below pass false
    /// to keep a root inactive until its components' fields are set.
    /// </summary>
    static GameObject New(string name, Vector3 position, bool active = true)
    {
        var go = new GameObject(name);
        go.SetActive(active);
        go.transform.position = position;
        return go;
    }

    /// <summary>
    /// Builds a MainCamera-tagged camera 10 above the origin. x is the pitch and y the yaw, so (90,
    /// 0) looks straight down and (0, 90) faces along +x.
    /// </summary>
    static Camera MainCamera(float x, float y)
    {
        GameObject eye = New("Main Camera", Vector3.up * 10f);
        eye.tag = "MainCamera";
        eye.transform.rotation = Quaternion.Euler(x, y, 0f);
        return eye.AddComponent<Camera>();
    }

    // Terrain (its collider's top at y 1), water 2 deep, the level object with market and start area.
    static void Level(CompetitionType type, StartAreaGenerator marker = null)
    {
        // HasStarted is static, so a level left started by an earlier test would otherwise count
        // as started here.
        LevelScene.HasStarted = false;
        Game.CurrentCompetition = new Competition("FrozenLake", TimeOfDay.Noon, type, Season.Winter, 10, false);
        GameObject ground = New("Terrain", Vector3.zero), level = New("Level", Vector3.zero, false);
        // Centre (200, 0, 200) with size 400 spans the terrain from 0 to 400 on x and z; the
        // thickness of 2 around y 0 gives the collider top used throughout.
        ground.AddComponent<Terrain>().terrainData = new TerrainData { size = new Vector3(400f, 100f, 400f) };
        var box = ground.AddComponent<BoxCollider>();
        box.center = new Vector3(200f, 0f, 200f);
        box.size = new Vector3(400f, 2f, 400f);
        New("Water", Vector3.up * 2f).AddComponent<WaterDepth>();
        // Set assigns the named field and returns the same component, which is why its result can
        // be chained or used directly.
        Set(level.AddComponent<LevelScene>(), "market", New("Market", new Vector3(100f, 1f, 300f)).transform);
        // StartEndArea gets the marker and then its position (200, 1, 100), where the start-area
        // test later expects the generator to stand.
        Set(level.AddComponent<StartEndArea>(), "marker", marker).position = new Vector3(200f, 1f, 100f);
        // Activating last wakes LevelScene and StartEndArea with market, marker and position
        // already assigned.
        level.SetActive(true);
    }

    static DrillHole Hole(Vector3 position, float freezeTime)
    {
        // The hole root and its Highlight child start inactive and Normal starts active, the unlit
        // state that Lit checks against.
        GameObject go = New("Hole", position, false), normal = New("Normal", position), lit = New("Highlight", position, false);
        go.layer = 12;
        go.AddComponent<BoxCollider>();
        normal.transform.SetParent(go.transform);
        lit.transform.SetParent(go.transform);
        // Both children and freezeTime are set before activation; the hole-label test gives one
        // hole 1 and another 300 and expects only the first to read as frozen after waiting.
        var hole = Set(Set(Set(go.AddComponent<DrillHole>(), "normalChild", normal), "highlightChild", lit), "freezeTime", freezeTime);
        go.SetActive(true);
        return hole;
    }

    /// <summary>
    /// True only when the highlight child is shown and the normal one hidden at the same time;
    /// either half alone does not count.
    /// </summary>
    static bool Lit(DrillHole hole) => hole.transform.Find("Highlight").gameObject.activeSelf && !hole.transform.Find("Normal").gameObject.activeSelf;

    // Online, the network marks the local player and the clients' copies of the others.
    static UserPlayer Angler(Vector3 position, bool local = false, bool client = false)
    {
        GameObject go = New("Angler", position, false);
        go.AddComponent<NavMeshAgent>();
        var player = Set(go.AddComponent<UserPlayer>(), "destinationMarker", New("Marker", position).AddComponent<DestinationMarker>());
        // The identity is read after UserPlayer is added, and both flags are written through
        // reflection while the object is still inactive, so the player wakes already marked.
        var identity = go.GetComponent<NetworkIdentity>();
        typeof(NetworkIdentity).GetProperty("isLocalPlayer").SetValue(identity, local);
        typeof(NetworkIdentity).GetProperty("isClient").SetValue(identity, client);
        go.SetActive(true);
        return player;
    }

    static RectTransform UI(string name, Transform parent, float size)
    {
        // SetParent with false keeps the size and local placement given here instead of preserving
        // world values.
        var rect = new GameObject(name).AddComponent<RectTransform>();
        rect.sizeDelta = new Vector2(size, size);
        rect.SetParent(parent, false);
        return rect;
    }

    // The level's minimap: a 200 mask over the map, its image, and the icons of its MapIconContainer.
    static MiniMap MiniMapView()
    {
        GameObject root = New("MiniMap", Vector3.zero, false);
        var mini = root.AddComponent<MiniMap>();
        mini.maskRect = UI("Mask", root.AddComponent<RectTransform>(), 200f);
        mini.mapRect = UI("Map", mini.maskRect, 200f);
        // The image sits inside the map, where the minimap test later finds its sprite through
        // GetComponentInChildren.
        UI("Image", mini.mapRect, 200f).gameObject.AddComponent<Image>().gameObject.AddComponent<LoadLevelMap>();
        var icons = root.AddComponent<MapIconContainer>();
        // Each marker is one object assigned both to a MiniMap field and to a MapIconContainer
        // field, so both components act on the same icon.
        icons.marketIcon = (mini.marketMarker = UI("Market", mini.mapRect, 10f)).gameObject;
        icons.startAreaIcon = (mini.startMarker = UI("Start", mini.mapRect, 10f)).gameObject;
        icons.playerIcon = (mini.locationMarker = UI("Player", mini.mapRect, 10f)).gameObject;
        // The enemy prefab hangs under the root, not the map, and is inactive, so EnemyMarkers
        // counts only the copies made from it.
        icons.enemyPrefab = UI("Enemy", root.transform, 10f).gameObject;
        icons.enemyPrefab.SetActive(false);
        Set(mini, "enemyMarkerPrefab", icons.enemyPrefab);
        root.SetActive(true);
        return mini;
    }

    /// <summary>
    /// Cast&lt;Transform&gt;() walks only the map rect's direct children; names starting with Enemy
    /// match the prefab's clones, and local positions are in map units.
    /// </summary>
    static Vector3[] EnemyMarkers(MiniMap mini) => mini.mapRect.Cast<Transform>().Where(t => t.name.StartsWith("Enemy")).Select(t => t.localPosition).ToArray();

    [Fact]
    public void FishingPosition_AreasOnTerrain_DeepPoints_FreeHolesPerArea()
    {
        GameRun.Reset();
        Level(CompetitionType.Free);
        // The rock stands under the second area: its box spans y 2 to 4 around (300, 3, 300).
        New("Rock", new Vector3(300f, 3f, 300f)).AddComponent<BoxCollider>().size = new Vector3(4f, 2f, 4f);
        GameObject go = New("FishingPosition", Vector3.zero, false);
        var fp = go.AddComponent<FishingPosition>();
        fp.positions = new[]
        {
            new FishingPosition.Position { radius = 10f, position = new Vector3(100f, 5f, 100f) },
            new FishingPosition.Position { radius = 8f, position = new Vector3(300f, 5f, 300f) },
        };
        // Activating after the positions are assigned lets the component process both areas before
        // one frame runs.
        go.SetActive(true); GameRun.Frames(1);
        Assert.Equal(2, fp.AreasAmount);
        // The first area is lowered from y 5 to the ground top at 1, while the second, over the
        // rock, is expected to keep its y of 5.
        Near(new Vector3(100f, 1f, 100f), fp.positions[0].position);
        Near(new Vector3(300f, 5f, 300f), fp.positions[1].position);
        for (int i = 0; i < 20; i++)
        {
            // Each of 20 draws from area 0 stays within 5.001 of its centre, half the radius of 10
            // plus a tolerance, and index 9, past the two areas, is still expected to fall inside
            // area 1.
            Assert.InRange(Vector3.Distance(fp.GetPosition(0), fp.positions[0].position), 0f, 5.001f);
            Assert.True(fp.Contains(fp.GetPosition(9), 1));
        }
        // The free hole is 2 from area 0's centre and the other 2 from area 1's; the occupied one
        // is only 1 from area 0's centre.
        DrillHole free = Hole(new Vector3(102f, 1f, 100f), 300f), other = Hole(new Vector3(300f, 1f, 302f), 300f);
        Hole(new Vector3(99f, 1f, 100f), 300f).Occupied = true; GameRun.Frames(1);
        // Ten calls in a row must all return the free hole, although the occupied one lies nearer
        // the centre.
        for (int i = 0; i < 10; i++) Assert.Same(free, fp.GetAvailableHole(0));
        Assert.Same(other, fp.GetAvailableHole(1));
        free.Occupied = true;
        // Once every hole near area 0 is occupied the query yields null.
        Assert.Null(fp.GetAvailableHole(0));
        // Moving the water surface to 0.3, below the ground top of 1, makes GetPosition(0) return
        // Vector3.zero.
        GameObject.Find("Water").transform.position = Vector3.up * 0.3f;
        Assert.Equal(Vector3.zero, fp.GetPosition(0));
    }

    /// <summary>
    /// Builds three schools 20 apart on x and sets the field named by offSeason to false on the
    /// third; in the spring test this keeps the third off even with room for three.
    /// </summary>
    static SchoolOfFish Schools(Season season, int maxEnabled, string offSeason = "autumn")
    {
        Game.CurrentCompetition = new Competition("FrozenLake", TimeOfDay.Noon, CompetitionType.Free, season, 10, false);
        GameObject go = New("Schools", Vector3.zero, false);
        var s = go.AddComponent<SchoolOfFish>();
        s.schools = Enumerable.Range(0, 3).Select(i => new SchoolOfFish.School { position = new Vector3(20f * i, 0f, 0f) }).ToArray();
        Set(s.schools[2], offSeason, false);
        s.maxEnabled = maxEnabled;
        // Minimum and maximum are equal, so the wait before a replacement is always 2.
        s.minCoolDown = s.maxCoolDown = 2f;
        go.SetActive(true);
        return s;
    }

    [Fact]
    public void SchoolOfFish_MaxEnabledSchools_EmptiedOneReplacedAfterCooldown()
    {
        GameRun.Reset();
        SchoolOfFish s = Schools(Season.Winter, 2);
        Func<int> enabled = () => s.schools.Count(x => x.isEnabled);
        Assert.Equal(2, enabled());
        SchoolOfFish.School full = s.schools.First(x => x.isEnabled);
        // A point 4 to the right of an enabled school still finds it, while the exact position of
        // a disabled one finds nothing.
        Assert.Same(full, s.GetSchool(full.position + Vector3.right * 4f));
        Assert.Null(s.GetSchool(s.schools.First(x => !x.isEnabled).position));
        // A fresh school is expected to hold between 5 and 9 fish.
        Assert.InRange(full.FishLeft, 5, 9);
        while (full.FishLeft > 0) full.GotFish();
        // Taking the last fish disables the school at once, and its position no longer matches any
        // school.
        Assert.Equal(1, enabled());
        Assert.Null(s.GetSchool(full.position));
        // After 60 frames no replacement has come yet; 70 more bring the count back to the
        // maxEnabled of 2, so the cooldown runs out between the two checks.
        GameRun.Frames(60);
        Assert.Equal(1, enabled());
        GameRun.Frames(70);
        Assert.Equal(2, enabled());
    }

    [Fact]
    public void SchoolOfFish_EnablingAllDisabledSchools_SkipsOffSeason_StillReplacesEmptiedOne()
    {
        GameRun.Reset();
        SchoolOfFish s = Schools(Season.Spring, 3, "spring");
        // maxEnabled 3 would allow all three, but the third is off in spring, so only the first
        // two start enabled.
        Assert.Equal(new[] { true, true, false }, s.schools.Select(x => x.isEnabled));
        while (s.schools[0].FishLeft > 0) s.schools[0].GotFish();
        Assert.False(s.schools[0].isEnabled);
        // Once emptied, the first school is the only in-season disabled one, and it comes back
        // after the cooldown.
        GameRun.Frames(130);
        Assert.True(s.schools[0].isEnabled);
    }

    [Fact]
    public void HoleTextController_LabelsAndHighlightsHoleUnderMouse()
    {
        GameRun.Reset();
        GameObject manager = New("ScreenManager", Vector3.zero), label = new GameObject("HoleLabel");
        manager.AddComponent<EventSystem>();
        manager.AddComponent<ScreenManager>();
        // The camera looks straight down from y 10, and the ground box under the holes spans y
        // -1.5 to -0.5.
        Camera cam = MainCamera(90f, 0f);
        New("Ground", Vector3.down).AddComponent<BoxCollider>().size = new Vector3(50f, 1f, 50f);
        // Hole a lies under the screen centre; hole b, 3 to the right, has freezeTime 1 against
        // a's 300.
        DrillHole a = Hole(Vector3.zero, 300f), b = Hole(new Vector3(3f, 0f, 0f), 1f);
        label.AddComponent<RectTransform>();
        Text text = label.AddComponent<Text>();
        label.AddComponent<HoleTextController>();
        // With the mouse at the centre, one frame labels a, moves the label to a's screen point
        // and highlights it.
        Input.SetMousePosition(new Vector3(Screen.width / 2f, Screen.height / 2f)); GameRun.Frames(1);
        Assert.Equal("Hole", text.text);
        Near(cam.WorldToScreenPoint(a.transform.position), label.transform.position);
        Assert.True(Lit(a));
        // After waiting 70 frames, pointing at b labels it Frozen hole and moves the highlight
        // from a to b.
        GameRun.Frames(70);
        Input.SetMousePosition(cam.WorldToScreenPoint(b.transform.position)); GameRun.Frames(1);
        Assert.Equal("Frozen hole", text.text);
        Assert.True(Lit(b) && !Lit(a));
        // A corner point hits no hole, so the text is cleared and b is no longer lit.
        Input.SetMousePosition(new Vector3(5f, 5f)); GameRun.Frames(1);
        Assert.Equal("", text.text);
        Assert.False(Lit(b));
    }

    [Fact]
    public void FishingCamera_RightDragLooksAround_SpringsBackOnRelease()
    {
        GameRun.Reset();
        // The camera starts at y 1 with identity rotation, so forward is Vector3.forward, and
        // cameraRotateSpeed is set while the object is inactive.
        GameObject go = New("FishingCamera", Vector3.up, false);
        var fishingCamera = Set(go.AddComponent<FishingCamera>(), "cameraRotateSpeed", 2f);
        go.SetActive(true);
        var mid = new Vector3(Screen.width / 2f, Screen.height / 2f);
        Input.SetMousePosition(mid);
        // Button 1 is the right button: holding it and moving half a screen right for 60 frames
        // must turn the view until forward.x exceeds 0.3.
        Input.SetMouseButton(1, true); GameRun.Frames(1);
        Input.SetMousePosition(mid + Vector3.right * Screen.width / 2f); GameRun.Frames(60);
        Assert.True(go.transform.forward.x > 0.3f, "turned right: " + go.transform.forward);
        // Releasing lets the view return to straight ahead within 150 frames.
        Input.SetMouseButton(1, false); GameRun.Frames(150);
        Near(Vector3.forward, go.transform.forward);
        // With overrideMovement on, the same drag back to the middle leaves forward unchanged.
        fishingCamera.overrideMovement = true;
        Input.SetMouseButton(1, true); GameRun.Frames(1);
        Input.SetMousePosition(mid); GameRun.Frames(60);
        Near(Vector3.forward, go.transform.forward);
    }

    static AudioClip[] Clips(params string[] names) => names.Select(n => new AudioClip { name = n }).ToArray();

    /// <summary>
    /// Caps of 500 and 2000 split catches into small, medium and big; medium gets the given clip
    /// names, and small and big get one clip each.
    /// </summary>
    static FishSplashSounds Splash(params string[] medium)
    {
        GameObject go = New("Splash", Vector3.zero, false);
        var splash = Set(Set(go.AddComponent<FishSplashSounds>(), "smallFishCap", 500f), "mediumFishCap", 2000f);
        Set(Set(Set(splash, "smallFish", Clips("small")), "mediumFish", Clips(medium)), "bigFish", Clips("big"));
        Set(splash, "source", go.AddComponent<AudioSource>());
        go.SetActive(true);
        return splash;
    }

    [Fact]
    public void FishSplashSounds_BySizeOnceFishIsOut_SmallerClipsStandInForMissingOnes()
    {
        GameRun.Reset();
        using (var played = new Played())
        {
            FishSplashSounds splash = Splash("medium");
            // The fish starts at y -3, and catches of 300, 1000 and 5000, one per size class, are
            // reported while it is there.
            GameObject fish = New("Fish", Vector3.down * 3f);
            foreach (float grams in new[] { 300f, 1000f, 5000f }) splash.GotFish(fish, grams);
            GameRun.Frames(5);
            // Nothing plays while the fish stays at y -3, even after 5 frames.
            Assert.Empty(played);
            // Lifting the fish to y 0.2 and running a frame plays the three held catches in order:
            // small, medium, big.
            fish.transform.position = Vector3.up * 0.2f; GameRun.Frames(1);
            // A 5000 catch then plays big; with bigFish emptied a 5000 catch falls back to medium,
            // and with mediumFish emptied a 1000 catch falls back to small.
            splash.GotFish(fish, 5000f);
            Set(splash, "bigFish", Clips());
            splash.GotFish(fish, 5000f);
            Set(splash, "mediumFish", Clips());
            splash.GotFish(fish, 1000f);
            Assert.Equal(new[] { "small", "medium", "big", "big", "medium", "small" }, played);
        }
    }

    [Fact]
    public void FishSplashSounds_PlayOneShot_PlaysEveryMediumClip()
    {
        GameRun.Reset();
        using (var played = new Played())
        {
            FishSplashSounds splash = Splash("m1", "m2", "m3");
            // 200 calls are expected to play each of the three medium clips at least once; the
            // check ignores order and repeats.
            for (int i = 0; i < 200; i++) splash.PlayOneShot();
            Assert.Equal(new[] { "m1", "m2", "m3" }, played.Distinct().OrderBy(n => n));
        }
    }

    /// <summary>
    /// The holder is active from the start, and one frame runs before the caller checks it.
    /// </summary>
    static GameObject CharmHolder(Vector3 position)
    {
        GameObject holder = New("CharmHolder", position);
        holder.AddComponent<MeshRenderer>();
        holder.AddComponent<FishingSceneCharm>(); GameRun.Frames(1);
        return holder;
    }

    [Fact]
    public void FishingSceneCharm_ShowsWornCharm_HidesWithPlaceholder_OrRemovesPlaceholder()
    {
        GameRun.Reset();
        // The charm comes from CharacterSetup.Instance and outlives the test, so its price is
        // zeroed here and restored in finally.
        CustomizationCharm charm = CharacterSetup.Instance.GetCharm("charm_fish");
        int price = charm.price;
        charm.price = 0;
        try
        {
            CharacterSetup.Instance.SetCurrent(charm);
            GameObject holder = CharmHolder(new Vector3(1f, 2f, 3f));
            // With a charm worn, the holder's own renderer is hidden and the charm appears as its
            // first child: scale 0.5, at the holder's position, turned so its forward points along
            // +x.
            Assert.False(holder.GetComponent<MeshRenderer>().enabled);
            Transform shown = holder.transform.GetChild(0);
            Assert.Equal("FishCharm(Clone)", shown.name);
            Near(Vector3.one * 0.5f, shown.localScale);
            Near(holder.transform.position, shown.position);
            Near(Vector3.right, shown.localRotation * Vector3.forward);
            // Deactivating the holder also clears the child's own activeSelf, not only its state
            // in the hierarchy.
            holder.SetActive(false);
            Assert.False(shown.gameObject.activeSelf);
            holder.SetActive(true);
            Assert.True(shown.gameObject.activeInHierarchy);
            CharacterSetup.Instance.SetCurrent(CharacterSetup.Instance.GetCharm("charm_none"));
            // With charm_none worn, the new holder is expected to be destroyed, which Unity's bool
            // conversion reports as false.
            Assert.False(CharmHolder(Vector3.zero));
        }
        finally
        {
            charm.price = price;
        }
    }

    [Fact]
    public void MapGenerator_TerrainSnapshotBecomesImageSprite_ThenItsObjectsAreGone()
    {
        GameRun.Reset();
        // The terrain at (-100, 0, 50) covers x -100 to 300 and z 50 to 350, and is 100 high.
        var terrain = New("Terrain", new Vector3(-100f, 0f, 50f)).AddComponent<Terrain>();
        terrain.terrainData = new TerrainData { size = new Vector3(400f, 100f, 300f) };
        Image image = New("Map", Vector3.zero).AddComponent<Image>();
        MapGenerator.TakeSnapshot(terrain, image, 64);
        // The snapshot camera is found by name; its orthographic size of 150 is half the 300
        // depth, and it hangs above the terrain's centre (100, 200) at height 100, looking down.
        Camera cam = GameObject.Find("REMOVE ME").GetComponent<Camera>();
        Assert.Equal(150f, cam.orthographicSize);
        Near(new Vector3(100f, 100f, 200f), cam.transform.position);
        Near(Vector3.down, cam.transform.forward);
        // Two frames later the image holds a 64 by 64 sprite from a 64-wide texture, and the
        // camera object has been destroyed.
        GameRun.Frames(2);
        Assert.Equal(new Rect(0f, 0f, 64f, 64f), image.sprite.rect);
        Assert.Equal(64, image.sprite.texture.width);
        Assert.False(cam.gameObject);
    }

    [Fact]
    public void MiniMap_Markers_ZoomLevels0To3_AIMarkers_FixedOrRotatingMap()
    {
        GameRun.Reset();
        // Configure.Instance is shared between tests, so the rotation setting turned on further
        // down is switched back in finally.
        Configure c = Configure.Instance;
        c.IsOnline = c.RotateMinimapSetting = false;
        c.ActiveLevel = "FrozenLake";
        try
        {
            Level(CompetitionType.TotalWeight);
            MainCamera(0f, 90f);
            MiniMap mini = MiniMapView();
            // The local angler stands at (300, 1, 100), and three frames run before the map is
            // checked.
            Angler(new Vector3(300f, 1f, 100f)); GameRun.Frames(3);
            Assert.NotNull(mini.mapRect.GetComponentInChildren<Image>().sprite);
            // The map starts 250 wide for the 400-wide terrain, a scale of 0.625: the market at
            // (100, 300) maps to (62.5, 187.5), the start at (200, 100) to (125, 62.5) and the
            // angler at (300, 100) to (187.5, 62.5).
            Assert.Equal(250f, mini.mapRect.rect.width);
            Near(new Vector3(62.5f, 187.5f), mini.marketMarker.localPosition);
            Near(new Vector3(125f, 62.5f), mini.startMarker.localPosition);
            Near(new Vector3(187.5f, 62.5f), mini.locationMarker.localPosition);
            Near(new Vector3(-50f, 0f), mini.mapRect.localPosition);
            // Four zoom steps in widen the map to 550, a scale of 1.375, which puts the market at
            // (137.5, 412.5); four steps out return it to 250.
            for (int i = 0; i < 4; i++) mini.Zoom(1);
            Assert.Equal(550f, mini.mapRect.rect.width);
            Near(new Vector3(137.5f, 412.5f), mini.marketMarker.localPosition);
            for (int i = 0; i < 4; i++) mini.Zoom(-1);
            Assert.Equal(250f, mini.mapRect.rect.height);
            // Two AI players at (100, 100) and (200, 300) get enemy markers after
            // OnAIPlayersCreated, with x values 62.5 and 125 at the 0.625 scale.
            Player ai = New("AI", new Vector3(100f, 1f, 100f)).AddComponent<Player>();
            New("AI", new Vector3(200f, 1f, 300f)).AddComponent<Player>();
            LevelScene.OnAIPlayersCreated(); GameRun.Frames(1);
            Assert.Equal(new[] { 62.5f, 125f }, EnemyMarkers(mini).Select(p => p.x).OrderBy(x => x));
            // Moving the first AI to (40, 80) moves its marker to (25, 50) after one frame.
            ai.transform.position = new Vector3(40f, 1f, 80f); GameRun.Frames(1);
            Assert.Contains(new Vector3(25f, 50f), EnemyMarkers(mini));
            // Loading SettingsMisc, toggling option 4 and saving switches the minimap to rotating,
            // which the finally block undoes.
            var settings = New("Settings", Vector3.zero).AddComponent<SettingsMisc>();
            settings.Load();
            settings.Toggle(4);
            settings.Save(); GameRun.Frames(1);
            // In rotating mode the mask pivot is centred, the map's up is turned to -x while the
            // market icon stays upright, and the map pivot moves to (0.6, 0.4).
            Near(new Vector3(0.5f, 0.5f), mini.maskRect.pivot);
            Near(new Vector3(-1f, 0f, 0f), mini.mapRect.rotation * Vector3.up);
            Near(Vector3.up, mini.marketMarker.rotation * Vector3.up);
            Near(new Vector3(0.6f, 0.4f), mini.mapRect.pivot);
        }
        finally
        {
            c.RotateMinimapSetting = false;
        }
    }

    [Fact]
    public void MiniMap_Online_RemotePlayerGetsMarker_ParkedWhenTheyLeave()
    {
        GameRun.Reset();
        Configure c = Configure.Instance;
        c.IsOnline = true;
        c.RotateMinimapSetting = false;
        c.ActiveLevel = "FrozenLake";
        // A match size of 3 is set on a manager made the singleton; finally clears the singleton
        // and the online flag again.
        var manager = New("NetworkManager", Vector3.zero, false).AddComponent<MyNetworkManager>();
        manager.matchSize = 3;
        NetworkManager.singleton = manager;
        try
        {
            Level(CompetitionType.TotalWeight);
            MiniMap mini = MiniMapView();
            // With only the local angler present the test expects two enemy markers, both parked
            // at y -10000.
            Angler(new Vector3(300f, 1f, 100f), local: true); GameRun.Frames(2);
            Assert.Equal(new[] { -10000f, -10000f }, EnemyMarkers(mini).Select(p => p.y));
            // A remote client copy at (100, 100) gets a marker at (62.5, 62.5) on the 250-wide
            // map.
            UserPlayer remote = Angler(new Vector3(100f, 1f, 100f), client: true); GameRun.Frames(2);
            Assert.Contains(new Vector3(62.5f, 62.5f), EnemyMarkers(mini));
            // Destroying that player sends its marker back to y -10000.
            UnityEngine.Object.Destroy(remote.gameObject); GameRun.Frames(2);
            Assert.Equal(new[] { -10000f, -10000f }, EnemyMarkers(mini).Select(p => p.y));
        }
        finally
        {
            c.IsOnline = false;
            NetworkManager.singleton = null;
        }
    }

    /// <summary>
    /// Builds a fresh level whose StartEndArea holds this generator, given a material and a
    /// half-transparent colour, then runs one frame of 0.1.
    /// </summary>
    static StartAreaGenerator StartArea(CompetitionType type)
    {
        GameRun.Reset();
        var marker = New("StartArea", Vector3.zero).AddComponent<StartAreaGenerator>();
        marker.material = new Material();
        marker.color = new Color(1f, 0.5f, 0f, 0.5f);
        Level(type, marker); GameRun.Frames(1, 0.1f);
        return marker;
    }

    [Fact]
    public void StartAreaGenerator_DiscShownAt60SecondsLeft_FadedAtStart_HiddenInFreeFishing()
    {
        StartAreaGenerator marker = StartArea(CompetitionType.TotalWeight);
        // The generator stands at the start area's position set in Level.
        Near(new Vector3(200f, 1f, 100f), marker.transform.position);
        // The disc has 108 indices in order, 36 triangles, with vertex 0 at the centre and vertex
        // 1 on a radius of 10.
        Mesh disc = marker.GetComponentInChildren<MeshFilter>().mesh;
        Assert.Equal(Enumerable.Range(0, 108), disc.triangles);
        Near(Vector3.zero, disc.vertices[0]);
        Assert.Equal(10f, disc.vertices[1].magnitude, 3);
        Material mat = marker.GetComponentInChildren<MeshRenderer>().material;
        // Within 40 seconds of 0.1 steps the alpha is expected to dip below 0.5 while the marker
        // is shown, and to be back at 0.5 five steps later.
        GameRun.Until(() => mat.color.a < 0.5f, 40f, 0.1f);
        Assert.True(marker.gameObject.activeSelf);
        GameRun.Frames(5, 0.1f);
        Assert.Equal(0.5f, mat.color.a);
        // Ten frames after the level starts, within 70 seconds, the marker is hidden and its alpha
        // is at or below 0.
        GameRun.Until(() => LevelScene.HasStarted, 70f, 0.1f); GameRun.Frames(10, 0.1f);
        Assert.False(marker.gameObject.activeSelf);
        Assert.True(mat.color.a <= 0f);
        // In a free competition the generator is already inactive after the first frame.
        Assert.False(StartArea(CompetitionType.Free).gameObject.activeSelf);
    }
}
