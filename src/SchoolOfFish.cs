/*
 * Manages a fixed set of fish schools, with at most maxEnabled active at once. OnEnable puts every
 * index in the disabled list, switches all schools off and activates random ones. A school
 * switches itself off once its fish are caught, and each switch-off starts a cooldown after which
 * one more random school is activated. enabledIndexes and disabledIndexes mirror each school's
 * state, and GetSchool returns the first active school around a point. Schools call back through
 * Instance, so Instance must be set before any SetActive call.
 */
using System.Collections;
using UnityEngine;

public class SchoolOfFish : MonoBehaviour {

    public int SchoolsAmount { get; private set; }
    /// <summary>
    /// The getter counts enabledIndexes, while the setter stores into the serialized field, which
    /// the getter does not read.
    /// </summary>
    private int EnabledAmount { get { return enabledIndexes.Count; } set { enabledAmount = value; } }
    public float minCoolDown;
    public float maxCoolDown;
    [SerializeField]
    private int enabledAmount;

    [System.Serializable]
    public class School
    {
        public Vector3 position;
        [SerializeField]
        private bool enabled;
        public float radius = 5;
        public Fishes type = Fishes.Asp;
        [SerializeField]
        private int amount = 10;
        [SerializeField]
        private int minAmountOfFish = 5;
        [SerializeField]
        private int maxAmountOfFish = 10;
        [SerializeField]
        private bool autumn = true;
        [SerializeField]
        private bool winter = true;
        [SerializeField]
        private bool spring = true;
        public float multiplier = 30;

        public void SetActive(bool active)
        {
            // An unchanged state returns at once. A school not flagged for the current season
            // ignores both enabling and disabling, and seasons outside the switch pass through.
            if (enabled == active)
                return;

            switch(Game.CurrentCompetition.season)
            {
                case Season.Autumn:
                    if (!autumn) return;
                    break;
                case Season.Winter:
                    if (!winter) return;
                    break;
                case Season.Spring:
                    if (!spring) return;
                    break;
            }

            enabled = active;
            if(!active)
            {
                Instance.DisableSchool(this);
                // Each switch-off schedules exactly one delayed replacement activation.
                Instance.StartTimedActivation();
            }
            else
            {
                Instance.EnableSchool(this);
                if (minAmountOfFish <= 0) minAmountOfFish = 1;
                // The minimum is forced to at least 1. When the maximum is not above it, the
                // amount equals the minimum; otherwise the integer Random.Range excludes the
                // maximum, so 5 and 10 give 5 to 9 fish.
                if(maxAmountOfFish <= minAmountOfFish)
                {
                    maxAmountOfFish = minAmountOfFish;
                    amount = maxAmountOfFish;
                }
                else
                    amount = Random.Range(minAmountOfFish, maxAmountOfFish);
            }
            
        }

        public void GotFish()
        {
            amount--;
            if (amount <= 0)
                SetActive(false);
        }
        public bool isEnabled { get { return enabled; } }
        public int FishLeft { get { return amount; } }
    }

    [SerializeField]
    public School[] schools;

    [SerializeField]
    private bool drawGizmo = true;
    public bool DrawGizmos { get { return drawGizmo; } }

    public static SchoolOfFish Instance { get { return instance; } }

    private static SchoolOfFish instance;
    public int maxEnabled;

    private System.Collections.Generic.List<int> enabledIndexes;
    private System.Collections.Generic.List<int> disabledIndexes;
    private void Awake()
    {
        SchoolsAmount = schools.Length;
        // Awake runs before OnEnable, so SchoolsAmount and the cooldown range are ready for the
        // first activation.
        if (maxCoolDown < minCoolDown) maxCoolDown = minCoolDown;
    }

    void OnEnable()
    {
        instance = this;
        enabledIndexes = new System.Collections.Generic.List<int>();
        disabledIndexes = new System.Collections.Generic.List<int>();

        for (int i = 0; i < schools.Length; i++) disabledIndexes.Add(i);

        // A school serialized as enabled, if its season allows, passes through DisableSchool here
        // and schedules a timed activation.
        for (int i = 0; i < SchoolsAmount; i++)
            schools[i].SetActive(false);

        ActivateRandomSchools(maxEnabled);

    }

    private void ActivateRandomSchools(int amount)
    {
        // Caps the request to the free slots; for example, maxEnabled 3 with 1 active and a
        // request of 5 becomes 2.
        if (EnabledAmount + amount > maxEnabled)
        {
            amount = maxEnabled - EnabledAmount;
            if (amount <= 0) return;
        }
        // When the request covers every disabled school, all indices move to the enabled list and
        // each school that is still off is switched on.
        if (amount >= disabledIndexes.Count)
        {
            while(disabledIndexes.Count > 0)
            {
                enabledIndexes.Add(disabledIndexes[0]);
                disabledIndexes.RemoveAt(0);
            }

            for (int i = 0; i < enabledIndexes.Count; i++)
                if(!schools[enabledIndexes[i]].isEnabled)
                    schools[enabledIndexes[i]].SetActive(true);

            return;
        }
        for (int i = 0; i < amount; i++)
        {
            // EnableSchool removes the chosen index from disabledIndexes, so later draws come from
            // the remainder. An index whose season blocks activation stays in the list and can be
            // drawn again.
            int newIndex = Random.Range(0, disabledIndexes.Count);
            schools[disabledIndexes[newIndex]].SetActive(true);
        }
    }

    private void DisableSchool(School school)
    {
        for(int i = 0; i < schools.Length; i++)
        {
            // Schools are matched by reference, and the Contains check keeps each index in a list
            // at most once.
            if(schools[i] == school)
            {
                enabledIndexes.Remove(i);
                if (!disabledIndexes.Contains(i)) disabledIndexes.Add(i);
                break;
            }
        }
    }

    private void EnableSchool(School school)
    {
        for (int i = 0; i < schools.Length; i++)
        {
            if (schools[i] == school)
            {
                disabledIndexes.Remove(i);
                if (!enabledIndexes.Contains(i)) enabledIndexes.Add(i);
                break;
            }
        }
    }

    public School GetSchool(Vector3 position)
    {
        School school = null;
        for (int i = 0; i < schools.Length; i++)
        {
            if (!schools[i].isEnabled) continue;
            if (Vector3.Distance(schools[i].position, position) <= schools[i].radius)
            {
                school = schools[i];
                break;
            }
        }
        return school;
    }

    public void StartTimedActivation()
    {
        StartCoroutine(WaitActivation());
    }

    private IEnumerator WaitActivation()
    {
        yield return new WaitForSeconds(Random.Range(minCoolDown, maxCoolDown));
        ActivateRandomSchools(1);
    }
}
