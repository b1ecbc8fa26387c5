// Shop, player profile and settings from the main menu, and what they keep for the next start.
using System.IO;
using System.Reflection;
using IceEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopProfileSettingsTests
{
    /// <summary>
    /// Each access goes through the singleton again, so assertions see whatever inventory it holds
    /// at that moment, including after DataManager.Instance.Load().
    /// </summary>
    static PlayerInventory Inv { get { return UserPlayerConfigure.Instance.UserInventory; } }

    /// <summary>
    /// Resets the run and boots to the main menu. The returned data folder is what NextStart and
    /// BinaryStorage later reopen to check what was kept.
    /// </summary>
    static string ToMenu()
    {
        string data = GameRun.Reset();
        GameRun.Boot();
        GameRun.Until(() => GameObject.Find("MainMenuScene") != null);
        return data;
    }

    /// <summary>
    /// Fails with the path as the message if the button cannot be pressed. Otherwise it runs the
    /// click handlers directly and lets two frames pass, so popups and panels opened by the click
    /// exist before the next Find.
    /// </summary>
    static void Click(string path)
    {
        Button button = GameObject.Find(path).GetComponent<Button>();
        Assert.True(button.IsInteractable(), path);
        button.onClick.Invoke();
        GameRun.Frames(2);
    }

    static string Text(string path)
    {
        return GameObject.Find(path).GetComponent<Text>().text;
    }

    static bool Shows(string text)
    {
        // Matches only whole texts on active, enabled components, so a records page that has been
        // switched away no longer counts.
        return System.Array.Exists(Object.FindObjectsOfType<Text>(), t => t.isActiveAndEnabled && t.text == text);
    }

    /// <summary>The next start: the host program on the same data folder, skipping the splash, typing the lines.</summary>
    static HostProcess NextStart(string data, params string[] lines)
    {
        // The host must print its version line before any input is typed. Space then leaves the
        // splash, and the half-second wait lets the menu appear before the caller's lines run.
        var host = new HostProcess(data);
        host.WaitFor("Game version");
        host.Type("key Space");
        host.Type("wait 0.5");
        foreach (string line in lines)
        {
            host.Type(line);
        }
        // The closing show makes the host print the current texts as lines like "path: text",
        // which callers match with WaitFor.
        host.Type("show");
        return host;
    }

    [Fact]
    public void ShopSellsGearAndPacksAndKeepsThemForTheNextStart()
    {
        // Buying the 300 jig leaves 200, so money starts at 500 here.
        string data = ToMenu();
        Click("Canvas/Store");
        Assert.Equal("Jigs and lures", Text("ShopScene/Jigs/Title"));
        Assert.Equal("300", Text("jig_2/Price/Label"));
        Assert.True(GameObject.Find("jig_1/Check").activeSelf);
        Click("jig_2");
        Assert.Equal("Bead jig", Text("PopupBuy/Title"));
        Assert.Equal("Information\n\nBest for:\nRoach, Bream, Perch\n\nOk for:\nVendace, Whitefish, Grayling", Text("PopupBuy/Content"));
        Click("PopupBuy/OK");
        Assert.Equal(200, Inv.Money);
        Assert.Contains("jig_2", Inv.Gear);
        Assert.Null(GameObject.Find("jig_2/Price"));
        // The money label is polled with a time limit rather than read at once, since it need not
        // show the new amount in the same frame.
        GameRun.Until(() => Text("ShopScene/Money") == "200", 2f);
        // Once the jig is owned, clicking it equips it instead of opening the buy popup, which
        // moves the single check mark from jig_1 to jig_2.
        Click("jig_2");
        Assert.Equal("jig_2", Inv.EquippedJig);
        Assert.True(GameObject.Find("jig_2/Check").activeSelf);
        Assert.Null(GameObject.Find("jig_1/Check"));
        // jig_3 and hook_2 cost more than the 200 left, so they open the not-enough-money popup
        // instead of the buy popup.
        Click("jig_3");
        Assert.Equal("Not enough money", Text("PopupNotEnoughMoney/Title"));
        Click("PopupNotEnoughMoney/OK");
        Click("BaitTab");
        Click("hook_1");
        Click("hook_2");
        Assert.Equal("Not enough money", Text("PopupNotEnoughMoney/Title"));
        Click("PopupNotEnoughMoney/OK");
        Click("bait_1");
        Assert.Equal("Information\n\n- Pack of 10\n- Every fish likes them", Text("PopupBuy/Content"));
        Click("PopupBuy/OK");
        Assert.Equal(30, Inv.Consumables["bait_1"]);
        // The pack cost 50 here: money goes from 200 to 150.
        Assert.Equal(150, Inv.Money);
        Assert.Equal("30", Text("bait_1/Owned"));
        // The pack bought has both shown panels built anew when they show again.
        Click("JigsTab");
        Click("BaitTab");
        // The popup content is built from the shared item's features, and with them nulled only
        // the heading and a newline remain. The finally restores the array, so later tests see the
        // real list.
        GearData.StoreItem maggots = GearData.GetItem("bait_1");
        string[] features = maggots.features;
        maggots.features = null;
        try { Click("bait_1"); } finally { maggots.features = features; }
        Assert.Equal("Information\n", Text("PopupBuy/Content"));
        // Cancel closes the popup without buying, so money stays at 150.
        Click("PopupBuy/Cancel");
        Assert.Equal(150, Inv.Money);
        Click("ShopScene/Exit");
        Assert.NotNull(GameObject.Find("Canvas/Store"));
        // After leaving the shop, the private onConsumableGain delegate on the inventory must be
        // null, meaning the shop left no handler attached.
        Assert.Null(typeof(PlayerInventory).GetField("onConsumableGain", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Inv));
        // The show before clicking BaitTab prints the jigs page with the money and the equipped
        // check. The show that NextStart adds at the end prints the bait page with the owned
        // count.
        using (var host = NextStart(data, "click Store", "wait 0.3", "show", "click BaitTab"))
        {
            host.WaitFor("ShopScene/Money: 150");
            host.WaitFor("jig_2/Check: Equipped");
            host.WaitFor("bait_1/Owned: 30");
        }
    }

    [Fact]
    public void ProfileBuysLooksListsRecordsAndSavesHandAndNameOnBack()
    {
        string data = ToMenu();
        string[] renamed = null;
        // Records the old and new names passed to the static event. It is removed in finally, so a
        // failing assert does not leave it attached for later tests.
        PlayerSettingsScene.PlayerNameChange onRename = (o, n) => renamed = new[] { o, n };
        PlayerSettingsScene.onPlayerNameChange += onRename;
        try
        {
            Click("Canvas/PlayerSettings");
            Assert.Equal("Player", GameObject.Find("PlayerSettings/Name").GetComponent<InputField>().text);
            Assert.Equal("Right-handed", Text("PlayerSettings/Hand"));
            Click("PlayerSettings/Hand");
            Assert.Equal("Left-handed", Text("PlayerSettings/Hand"));
            // On the hats tab no skins list exists, and Buy stays disabled until a hat is picked.
            // Picking hat_cap puts its model on the character's head before any purchase.
            Click("HatsTab");
            Assert.Null(GameObject.Find("Skins/Content"));
            Assert.False(GameObject.Find("PlayerSettings/Buy").GetComponent<Button>().IsInteractable());
            Click("hat_cap");
            Assert.NotNull(GameObject.Find("Model/Head/Cap(Clone)"));
            Click("PlayerSettings/Buy");
            Click("PopupOkCancel/OK");
            // The cap cost 200: 300 is left, and the general records then show 200 under money
            // spent.
            Assert.Equal(300, Inv.Money);
            Assert.Equal("hat_cap", CharacterSetup.Instance.GetCurrentHat().id);
            // hat_fur costs more than the 300 left, so Buy opens the not-enough-money popup and
            // the gear list stays without it.
            Click("hat_fur");
            Click("PlayerSettings/Buy");
            Assert.NotNull(GameObject.Find("PopupNotEnoughMoney"));
            Click("PopupNotEnoughMoney/OK");
            Assert.DoesNotContain("hat_fur", Inv.Gear);
            Click("Records/General");
            Assert.True(Shows("Money spent") && Shows("200") && Shows("Holes drilled"));
            // The 2500 passed for the pike shows as 2.50 kg in the fish records.
            CaughtFishManager.Instance.AddCaughtFish(Fishes.Pike, 2500f, "PineBay");
            Click("Records/Fish");
            Assert.True(Shows("Pike") && Shows("2.50 kg") && !Shows("Money spent"));
            Click("Records/Competitions");
            Assert.True(Shows("Competitions won") && Shows("Winter Cup") && Shows(" - "));
            // The name is set directly on the field. The rename event and the saved name come only
            // from pressing Back.
            GameObject.Find("PlayerSettings/Name").GetComponent<InputField>().text = "Ice Angler";
            Click("PlayerSettings/Back");
        }
        finally
        {
            PlayerSettingsScene.onPlayerNameChange -= onRename;
        }
        // The event received the old name first and the new one second.
        Assert.Equal(new[] { "Player", "Ice Angler" }, renamed);
        Assert.Equal("Ice Angler", UserPlayerConfigure.UserName);
        Assert.True(UserPlayerConfigure.Instance.LeftHanded);
        using (var host = NextStart(data, "click PlayerSettings", "wait 0.3", "click HatsTab", "show"))
        {
            host.WaitFor("PlayerSettings/Hand: Left-handed");
            host.WaitFor("hat_cap/Label: hat_cap");
            host.WaitFor("PlayerSettings/Name [input]: Ice Angler");
        }
    }

    [Fact]
    public void SettingsSwitchTabsResetOneGroupAndAskToSaveOnBack()
    {
        string data = ToMenu();
        // Kept to check that closing settings returns to this same menu object, not a rebuilt one.
        GameObject menu = GameObject.Find("MainMenuScene");
        Click("Canvas/Settings");
        Transform settings = GameObject.Find("PopupSettings").transform;
        Assert.Equal("Off", Text("Game/Pounds"));
        Click("Game/Pounds");
        Click("AudioTab");
        // The audio tab hides the Game group without destroying it. It is later read through the
        // settings transform, because GameObject.Find skips inactive objects.
        Assert.False(settings.Find("Game").gameObject.activeSelf);
        Click("Audio/Volume");
        Assert.Equal("60 %", Text("Audio/Volume"));
        // Reset covers only the shown audio group and asks first. The volume stays at 60 % until
        // OK, then returns to 50 %, while Pounds stays On.
        Click("PopupSettings/Reset");
        Assert.Equal("Reset audio", Text("PopupOkCancel/Title"));
        Assert.Equal("60 %", Text("Audio/Volume"));
        Click("PopupOkCancel/OK");
        Assert.Equal("50 %", Text("Audio/Volume"));
        Assert.Equal("On", settings.Find("Game/Pounds").GetComponent<Text>().text);
        // Unsaved changes make Back ask to save. OK stores WeightInLBs in PlayerPrefs as 1 and
        // closes settings.
        Click("PopupSettings/Back");
        Assert.Equal("Save settings", Text("PopupOkCancel/Title"));
        Click("PopupOkCancel/OK");
        Assert.Null(GameObject.Find("PopupSettings"));
        Assert.True(menu != null && menu.activeInHierarchy);
        Assert.True(Configure.Instance.WeightInLBs);
        Assert.Equal(1, PlayerPrefs.GetInt("WeightInLBs"));
        using (var host = NextStart(data, "click Settings", "wait 0.3"))
        {
            host.WaitFor("PopupSettings/Game/Pounds: On");
        }
    }

    [Fact]
    public void StatisticsResetAsksAndLanguageChangeRebuildsTheMenu()
    {
        // The data folder is not kept, since nothing here is checked after a new start.
        ToMenu();
        GameObject menu = GameObject.Find("MainMenuScene");
        CaughtFishManager.Instance.AddCaughtFish(Fishes.Perch, 400f, "FrozenLake");
        Click("Canvas/Settings");
        Click("Game/ResetStatistics");
        // Cancel keeps the caught perch counted; only OK clears the total to zero.
        Click("PopupOkCancel/Cancel");
        Assert.NotEqual(0, CaughtFishManager.Instance.FishesTotalAmount);
        Click("Game/ResetStatistics");
        Click("PopupOkCancel/OK");
        Assert.Equal(0, CaughtFishManager.Instance.FishesTotalAmount);
        Click("Game/Language");
        Assert.Equal("Suomi", Text("Game/Language"));
        // Save stores "fi" at once, so Back then has nothing unsaved and opens no popup.
        Click("PopupSettings/Save");
        Assert.Equal("fi", PlayerPrefs.GetString("Language"));
        Click("PopupSettings/Back");
        Assert.Null(GameObject.Find("PopupOkCancel"));
        GameObject rebuilt = ScreenManager.Instance.PeekScene(false);
        Assert.Equal("MainMenuScene", rebuilt.name);
        // The old menu compares equal to null because Unity destroyed it, and a new MainMenuScene
        // is on top instead.
        Assert.True(menu == null && rebuilt != null);
    }

    [Fact]
    public void SaveOfVersion153RebuildsMoneyEarnedAtTheNextStart()
    {
        string data = ToMenu();
        Inv.RemoveMoney(300);
        DataManager.Instance.Save();
        var storage = new BinaryStorage(Path.Combine(data, DataManager.SAVE_FILE));
        // The 300 removal is saved first. Then the game_config section is rewritten with the
        // version string "1.5.3".
        storage.Seek("game_config", true);
        storage.Write("1.5.3");
        storage.Flush();
        using (var host = NextStart(data, "click PlayerSettings", "wait 0.3"))
        {
            // Money earned shows 500 even though 300 was removed before the save, so the figure is
            // rebuilt when a save of that version loads.
            host.WaitFor("Money earned");
            host.WaitFor("Label: 500");
        }
    }

    /// <summary>
    /// Overwrites the player_settings section with a hand-built record and loads it into the
    /// running game. With no ids, the record ends in a length of int.MaxValue; otherwise it carries
    /// "rod_1", a 0 and the given ids.
    /// </summary>
    static void LoadPlayer(string data, params string[] equipped)
    {
        var storage = new BinaryStorage(Path.Combine(data, DataManager.SAVE_FILE));
        storage.Seek("player_settings", true);
        storage.Write("Saved");
        storage.Write(0);
        // This is the money, which the load test reads back as 100.
        storage.Write(100);
        storage.Write(2);
        storage.Write("jig_2");
        if (equipped.Length == 0)
        {
            storage.Write(int.MaxValue); // a gear name whose length runs past the section's end
        }
        else
        {
            storage.Write("rod_1");
            storage.Write(0);
            foreach (string id in equipped)
            {
                storage.Write(id);
            }
        }
        storage.Flush();
        DataManager.Instance.Load();
    }

    [Fact]
    public void LoadFillsEmptySlotsWithTheirOwnTypeAndDamageGivesTheStarterInventory()
    {
        string data = ToMenu();
        // The empty fourth id leaves a slot blank, and after loading that slot holds lure_1, while
        // the named jig_2 is kept.
        LoadPlayer(data, "drill_1", "jig_2", "rod_1", "", "hook_1");
        Assert.Equal("jig_2", Inv.EquippedJig);
        Assert.Equal("lure_1", Inv.EquippedLure);
        Assert.Equal(100, Inv.Money);
        // The damaged record still yields the name "Saved", but the inventory falls back to the
        // starter one: starting money, no jig_2 and jig_1 equipped.
        LoadPlayer(data);
        Assert.Equal("Saved", UserPlayerConfigure.UserName);
        Assert.Equal(PlayerInventory.STARTING_MONEY, Inv.Money);
        Assert.DoesNotContain("jig_2", Inv.Gear);
        Assert.Equal("jig_1", Inv.EquippedJig);
    }
}
