/*
 * Lets the player edit their name, handedness and look (skin, color, hat, charm), preview the
 * result on a model, buy customization items, and browse a records list of stats. When isDirty is
 * set, activation rebuilds the four customization panels from CharacterSetup's catalogs, and a
 * confirmed purchase sets the flag again so the next activation rebuilds them. Start loads the
 * stored name and handedness and puts the current skin, color, hat and charm on the preview. The
 * back button closes the records panel if it is open. Otherwise it writes handedness and name to
 * UserPlayerConfigure, reports a name change, and saves.
 */
using IceEngine;
using System;
using UnityEngine;
using UnityEngine.UI;

public class PlayerSettingsScene : GameScreen {

    /// <summary>
    /// Invoked from OnBackButton with the old and new name, only when the name actually changed.
    /// </summary>
    public static PlayerNameChange onPlayerNameChange;

    public InputField input;

    public GameObject listObjectPrefab;
    public GameObject subCategoryPrefab;
    public Transform recordListContent;
    public FishermanSkinChange modelChanger;
    public Button backButton;
    public Button buyButton;
    public Text labelHandedness;
    public Scrollbar scrollBar;
    [SerializeField]
    private Transform fishermansHead;
    private GameObject currentHat;

    [Header("Mobile")]
    public GameObject standaloneHandSelector;
    public GameObject mobileHandSelector;
    public InputField mobileNameInput;
    public Text mobileHandedness;

    [Space(15)]
    bool leftHanded;
    public CharacterCustomizationPanel skinsPanel;
    public CharacterCustomizationPanel hatsPanel;
    public CharacterCustomizationPanel colorsPanel;
    public CharacterCustomizationPanel charmsPanel;
    public CharacterCustomizationPanel activePanel { get; set; }
    bool showingRecords = false;

    [Header("Prefabs")]
    public GameObject customizationPrefab;
    public GameObject colorPrefab;

    private Color currentColor;
    private GameObject currentCharm;
    public Transform charmPosition;
    /// <summary>
    /// The item BuySelected will purchase. It is null when nothing is selected or the selected item
    /// is already owned.
    /// </summary>
    CustomizationObject buyTarget;

    /// <summary>
    /// Starts true so the first activation builds every panel.
    /// </summary>
    bool isDirty = true;

    /// <summary>
    /// Each activation drops any pending purchase and disables the buy button. Panels are rebuilt
    /// only when dirty; on the first build activePanel defaults to the skins panel, and SetActive
    /// is reapplied after every rebuild.
    /// </summary>
    public override void OnActivate()
    {
        base.OnActivate();
        this.SetVRTKRaycaster(true);
        buyTarget = null;
        
        this.buyButton.interactable = false;
        if (isDirty) {
            isDirty = false;
            PopulateSkins();
            PopulateColors();
            PopulateHats();
            PopulateCharms();
            if (activePanel == null) {
                activePanel = skinsPanel;
            }
            activePanel.SetActive();
        }
    }

    public override void OnDeactivate() {
        base.OnDeactivate();
        this.SetVRTKRaycaster(false);
    }

    /// <summary>
    /// In VR, input and labelHandedness are redirected to the mobile widgets and the selectors are
    /// swapped. This must happen in Awake, before Start writes the name and handedness text through
    /// those fields.
    /// </summary>
    void Awake()
    {
        skinsPanel.scene = hatsPanel.scene = colorsPanel.scene = charmsPanel.scene = this;
        var vr = Configure.Instance.VR;
        if (vr)
        {
            input = this.mobileNameInput;
            standaloneHandSelector.SetActive(false);
            mobileHandSelector.SetActive(true);
            this.labelHandedness = this.mobileHandedness;
        }
    }

    /// <summary>
    /// An empty stored name falls back to the translated "#PLAYER" text.
    /// </summary>
    public override void Start()
    {
        base.Start();
        PopulateTrivialData();
        string fname = UserPlayerConfigure.UserName;
        if (string.IsNullOrEmpty(fname))
            fname = Translate.String("#PLAYER");
        input.text = fname;

        currentColor = CharacterSetup.Instance.GetCurrentColor().color;
        leftHanded = UserPlayerConfigure.Instance.LeftHanded;

        ShowSkin(CharacterSetup.Instance.GetCurrentSkin().id);
        ShowColor(CharacterSetup.Instance.GetCurrentColor().id);
        modelChanger.SetRodActive(leftHanded);
        ShowHat(CharacterSetup.Instance.GetCurrentHat().id);
        ShowCharm(CharacterSetup.Instance.GetCurrentCharm().id);

        // Start runs once per component, so this listener is added only once.
        backButton.onClick.AddListener(() => OnBackButton());

        this.labelHandedness.text = Translate.String(leftHanded ? "#LEFT_HANDED" : "#RIGHT_HANDED");
    }

    public override void OnBackButton()
    {
        // While records are shown, back only hides them and nothing is saved.
        if (showingRecords) {
            ToggleRecords();
            return;
        }

        //Save hand-index
        UserPlayerConfigure.Instance.LeftHanded = leftHanded;
        string oldName = UserPlayerConfigure.UserName;
        UserPlayerConfigure.UserName = input.text;
        if (oldName != input.text && onPlayerNameChange != null)
            onPlayerNameChange(oldName, input.text);

        // Saved after the handedness and name have been written above.
        DataManager.Instance.Save();

        base.OnBackButton();
    }

    public void ToggleRecords()  {
        showingRecords = !showingRecords;
        if (!showingRecords) {
            transitionAnimator.Play("HidePlayerRecords");
        } else {
            transitionAnimator.Play("ShowPlayerRecords");
        }
    }

    /// <summary>
    /// Changes only the preview and label; the value is persisted in OnBackButton.
    /// </summary>
    public void ToggleHandedness()
    {
        leftHanded = !leftHanded;
        modelChanger.SetRodActive(leftHanded);
        this.labelHandedness.text = Translate.String(leftHanded ? "#LEFT_HANDED" : "#RIGHT_HANDED");
    }

    /// <summary>
    /// Each Populate method destroys the panel's existing buttons, then creates one button per
    /// catalog entry. Buttons are parented with worldPositionStays false so they take the layout's
    /// local placement. Colors use colorPrefab; the other panels use customizationPrefab.
    /// </summary>
    void PopulateHats() {
        for (int i = hatsPanel.content.childCount - 1; i >= 0; i--)
            Destroy(hatsPanel.content.GetChild(i).gameObject);
        CustomizationHat[] hats = CharacterSetup.Instance.hats;
        for (int i = 0; i < hats.Length; i++) {
            GameObject g = Instantiate<GameObject>(customizationPrefab);
            CharacterCustomizationButton b = g.GetComponent<CharacterCustomizationButton>();
            b.InitAsHat(hats[i], this);
            g.transform.SetParent(hatsPanel.content, false);
        }
    }

    void PopulateSkins() {
        for (int i = skinsPanel.content.childCount - 1; i >= 0; i--)
            Destroy(skinsPanel.content.GetChild(i).gameObject);
        CustomizationSkin[] skins = CharacterSetup.Instance.skins;
        for (int i = 0; i < skins.Length; i++) {
            GameObject g = Instantiate<GameObject>(customizationPrefab);
            CharacterCustomizationButton b = g.GetComponent<CharacterCustomizationButton>();
            b.InitAsSkin(skins[i], this);
            g.transform.SetParent(skinsPanel.content, false);
        }
    }

    void PopulateColors() {
        for (int i = colorsPanel.content.childCount - 1; i >= 0; i--)
            Destroy(colorsPanel.content.GetChild(i).gameObject);
        CustomizationColor[] colors = CharacterSetup.Instance.colors;
        for (int i = 0; i < colors.Length; i++) {
            GameObject g = Instantiate<GameObject>(colorPrefab);
            CharacterCustomizationButton cb = g.GetComponent<CharacterCustomizationButton>();
            cb.InitAsColor(colors[i], this);
            g.transform.SetParent(colorsPanel.content, false);
        }
    }

    void PopulateCharms()
    {
        for (int i = charmsPanel.content.childCount - 1; i >= 0; i--)
            Destroy(charmsPanel.content.GetChild(i).gameObject);
        CustomizationCharm[] charms = CharacterSetup.Instance.charms;
        for (int i = 0; i < charms.Length; i++) {
            GameObject g = Instantiate<GameObject>(customizationPrefab);
            CharacterCustomizationButton b = g.GetComponent<CharacterCustomizationButton>();
            b.InitAsCharm(charms[i], this);
            g.transform.SetParent(charmsPanel.content, false);
        }
    }

	public void ShowSkin(string skinID) {
        FishermanSkin skin = CharacterSetup.Instance.GetSkin(skinID);
        modelChanger.SetModel(skin);
    }

    /// <summary>
    /// The previous hat is destroyed before the new one is checked, so an entry without hatObject
    /// leaves the head bare. A new hat is parented to the head with unit scale and CharacterSetup's
    /// fixed local position and rotation.
    /// </summary>
    public void ShowHat(string hatID) {
        var hat = CharacterSetup.Instance.GetHat(hatID);
        if (currentHat != null) {
            Destroy(currentHat);
        }
        if (hat.hatObject == null)
            return;
        currentHat = Instantiate<GameObject>(hat.hatObject);
        if (currentHat != null) {
            currentHat.transform.parent = fishermansHead;
            currentHat.transform.localScale = Vector3.one;
            currentHat.transform.localPosition = CharacterSetup.HatPosition;
            currentHat.transform.localRotation = CharacterSetup.HatRotation;
        }
    }

    public void ShowColor(string colorID) {
        currentColor = CharacterSetup.Instance.GetColor(colorID).color;
        modelChanger.SetColor(currentColor);
    }

    /// <summary>
    /// As with hats, the old charm is removed first and an entry without charmObject leaves none.
    /// Rotation is set in world space from charm.rotation, and scale is uniform: a scaleMultiplier
    /// of 0.5 gives (0.5, 0.5, 0.5). Making any Rigidbody kinematic keeps physics from moving the
    /// charm off its anchor.
    /// </summary>
    public void ShowCharm(string charmID)
    {
        if (currentCharm != null) {
            Destroy(currentCharm);
        }
        var charm = CharacterSetup.Instance.GetCharm(charmID);
        if (charm.charmObject == null)
            return;

        currentCharm = Instantiate<GameObject>(charm.charmObject);
        currentCharm.transform.SetParent(charmPosition);
        currentCharm.transform.localPosition = Vector3.zero;
        currentCharm.transform.rotation = Quaternion.Euler(charm.rotation);
        currentCharm.transform.localScale = Vector3.one * charm.scaleMultiplier;
        
        if (currentCharm) {
            Rigidbody rb = currentCharm.GetComponent<Rigidbody>();
            if (rb) {
                rb.isKinematic = true;
            }
        }
    }

    /// <summary>
    /// Unity's Destroy is deferred to the end of the frame, so childCount stays constant and the
    /// forward loop reaches every row. The scrollbar is then reset to value 1.
    /// </summary>
    private void ClearList()    {
        for (int i = 0; i < recordListContent.childCount; i++)
            Destroy(recordListContent.GetChild(i).gameObject);
        scrollBar.value = 1f;
    }

    public void PopulateCompetitionResults() {
        ClearList();
        var subCategory = AddSubCategory(Translate.String("#COMPETITION_RECORDS"));
        int competitions = AchievementManager.Instance.CompetitionsCompleted;
        int won = AchievementManager.Instance.CompetitionsWon;
        GenerateLine(Translate.String("#COMPETITIONS"), competitions.ToString(), subCategory);
        GenerateLine(Translate.String("#COMPETITIONS_WON"), won.ToString(), subCategory);

        // The win rate is computed only when at least one competition was completed, which avoids
        // dividing by zero. For example, 3 won of 4 gives 0.75, shown as "75.00 %".
        if (competitions > 0) {
            float rate = won / (float)competitions;
            GenerateLine(Translate.String("#WIN_PERCENTAGE"), (100 * rate).ToString("F2") + " %", subCategory);
        }
        Tournament[] tournaments = TournamentSetup.Instance.GetTournaments();
        subCategory = AddSubCategory(Translate.String("#TOURNAMENT_RANKS"));
        for (int i = 0; i < tournaments.Length; i++) {
            string title = tournaments[i].Name;
            int rec = tournaments[i].record;
            // A record of zero or below is shown as " - ".
            if (rec <= 0) {
                GenerateLine(title, " - ", subCategory);
            }  else {
                GenerateLine(title, rec.ToString(), subCategory);
            }
        }
    }

    private Transform AddSubCategory(string title) {
        GameObject line = Instantiate<GameObject>(subCategoryPrefab);
        line.transform.SetParent(recordListContent.transform, false);
        line.GetComponent<LabelWithDetails>().Title = title;
        return line.transform;
    }

    /// <summary>
    /// Rows go under the given subcategory, or directly into the list when parent is null.
    /// </summary>
    private void GenerateLine(string title, string label, Transform parent = null) {
        GameObject line = Instantiate<GameObject>(listObjectPrefab);
        Transform t = line.transform;
        LabelWithDetails lwd = t.GetComponent<LabelWithDetails>();
        lwd.Title = title;
        lwd.Label = label;
        if (!parent) {
            t.SetParent(recordListContent, false);
        } else {
            t.SetParent(parent, false);
        }
    }

    public void PopulateTrivialData() {
        ClearList();
        var subCategory = AddSubCategory(Translate.String("#MONEY"));
        GenerateLine(Translate.String("#MONEY_EARNED"), AchievementManager.Instance.MoneyEarned.ToString(), subCategory);
        GenerateLine(Translate.String("#MONEY_SPENT"), AchievementManager.Instance.MoneyUsed.ToString(), subCategory);


        subCategory = AddSubCategory(Translate.String("#ADVENTURE"));
        GenerateLine(Translate.String("#DISTANCE_WALKED"), AchievementManager.Instance.DistanceWalked.Distance(), subCategory);
        GenerateLine(Translate.String("#PLAYTIME"), AchievementManager.Instance.TotalPlayTime.PlayTime(), subCategory);
        GenerateLine(Translate.String("#HOLES_DRILLED"), AchievementManager.Instance.HolesDrilled.ToString(), subCategory);
    }

    public void PopulateFishRecords() {
        ClearList();
        var subCategory = AddSubCategory(Translate.String("#ALL"));
        GenerateLine(Translate.String("#FISH_AMOUNT"), CaughtFishManager.Instance.FishesTotalAmount.ToString(), subCategory);
        GenerateLine(Translate.String("#FISH_WEIGHT"), CaughtFishManager.Instance.FishTotalWeight_string, subCategory);

        // Fishes is treated as bit flags, so index i maps to the value 1 << i; for example, i = 3
        // gives 8. Species with a total caught weight of exactly 0 get no section.
        for (int i = 0; i < FishStats.FISH_TYPE_COUNT; i++) {
            Fishes fish = (Fishes)(1 << i);
            float weight = CaughtFishManager.Instance.GetFishWeightTotal(fish);
            if (weight == 0) {
                continue;
            }
            var fishName = FishStats.GetFishName(fish);
            int amt = CaughtFishManager.Instance.GetFishCount(fish);
            float biggest = CaughtFishManager.Instance.GetFishWeightRecord(fish);
            subCategory = AddSubCategory(fishName);
            GenerateLine(Translate.String("#WEIGHT"), weight.FishWeight(), subCategory);
            GenerateLine(Translate.String("#RECORD"), biggest.FishWeight(), subCategory);
            GenerateLine(Translate.String("#AMOUNT"), amt.ToString(), subCategory);
        }
    }

    /// <summary>
    /// A null item and an already-owned item both count as locked. Only an unowned item becomes
    /// buyTarget and enables the buy button.
    /// </summary>
    public void OnItemSelected (CustomizationObject customizationItem) {
        bool locked = customizationItem == null || customizationItem.IsOwned();
        buyTarget = locked ? null : customizationItem;
        buyButton.interactable = !locked;
    }

    public void ClearBuySelection() {
        OnItemSelected(null);
    }

    /// <summary>
    /// With nothing selected, this just disables the button. If the player has at least the price,
    /// a confirmation popup opens, and on OK the panels are marked dirty before Buy runs. Otherwise
    /// an insufficient-funds popup is shown.
    /// </summary>
    public void BuySelected() {
        if (buyTarget == null) {
            buyButton.interactable = false;
            return;
        }
        if (UserPlayerConfigure.Instance.UserInventory.Money >= buyTarget.price) {
            var popup = ScreenManager.Instance.PushPopup("PopupOkCancel", "#POPUP_TITLE_BUY_CONFIRM", "#POPUP_BUY_CONFIRM", string.Empty);
            popup.OnClose += (ok) => {
                if (ok) {
                    isDirty = true;
                    buyTarget.Buy();
                }
            };
        }   else {
            ScreenManager.Instance.PushPopup("PopupNotEnoughMoney", "#POPUP_TITLE_INSUFFICUENT_FUNDS", "#INSUFFICIENT_FUNDS", string.Empty);
        }
    }

    /// <summary>
    /// Signature of onPlayerNameChange: old name first, then new name.
    /// </summary>
    public delegate void PlayerNameChange(string oldName, string newName);
}
