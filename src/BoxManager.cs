/*
 * Keeps the player's gems (Pyroxene), funds and debt, and drives gem handling each frame. The
 * Pyroxene setter keeps one physical gem object per unit in items. Update removes gems that fall
 * out of the box, takes the first operable build within 1.5 units as the target, and turns the
 * Down key into timed Submit calls or, on a short tap, one thrown gem. Funds and debt grow at each
 * dawn, and Save and Load move them through ArchivesData_SO.
 */
using System.Collections.Generic;
using UnityEngine;

//货币
public partial class BoxManager : Singleton<BoxManager>,Archives
{
    private const float submitInterval = 0.4f;
    public static int funds = 0;
    public static float debt = 0;
    private static int pyroxene;
    private static PlayerController player;
    public GameObject prefab;
    public GameObject prefab2;
    public Transform meetFrameRoot;
    /// <summary>
    /// Each set spawns or removes exactly one gem object, so callers step the value by one; it also
    /// mirrors the value into player.wealth.
    /// </summary>
    public static int Pyroxene 
    { 
        get => pyroxene;
        set
        {
            if(value - pyroxene > 0)
            {
                var item = Instantiate(Instance.prefab, Instance.transform.position + new Vector3(Random.Range(-0.1f,0.1f), Random.Range(1.7f,3.4f), Random.Range(-0.1f, 0.1f)), Random.rotation, Instance.transform);
                Instance.items.Add(item);
                AudioManager.PlayRes("Effect/SE_Gear_01", true, -1, 0.5f, 0, default);
            }
            else
            {
                var item = Instance.items[Random.Range(0, pyroxene)];
                Instance.items.Remove(item);
                Destroy(item);
            }
            if (player != null)
                player.wealth = value;
            pyroxene = value;
        }
    }
    [DisplayOnlyRun,SerializeField]
    private List<GameObject> items = new List<GameObject>();
    public BuildBase targetBuild;
    private float discardTime;
    private bool inSubmit;
    [DisplayOnlyRun, SerializeField]
    private int show2;
    public int show;
    /// <summary>
    /// The night type scales the payment: debt 200 on day 3 gives ceil(1 * (12 + 3)) = 15 normally,
    /// 24 on a red night and 0 on a blue one.
    /// </summary>
    public static int RepayDebts()
    {
        float time;
        switch (BattleManager.NightType)
        {
            case NightType.Red:
                time = 1.6f;
                break;
            case NightType.Blue:
                time = 0f;
                break;
            default:
                time = 1;
                break;
        }
        return Mathf.CeilToInt(time * (debt * 0.06f + BattleManager.Instance.day));
    }
    public void Save(ArchivesData_SO data_SO)
    {
        data_SO.funds = funds;
        data_SO.wealth = pyroxene;
        data_SO.debt = Mathf.CeilToInt(debt);
    }
    public void Load(ArchivesData_SO data_SO)
    {
        funds = data_SO.funds;
        debt = data_SO.debt;
        Debug.LogWarning("债务" + data_SO.debt + " " + debt);
        // Wealth is rebuilt by incrementing Pyroxene from a timer given the saved wealth, so each
        // unit gets its own gem object through the setter.
        GameRoot.CreateTimer(() =>
        {
            Pyroxene++;
        }, 0.1f, data_SO.wealth);
    }
    private void Start()
    {
        Archives.list.Add(this);
        pyroxene = 0;
        for (int i = 0; i < 20; i++)
            Instantiate(Instance.prefab2, Instance.meetFrameRoot.position + new Vector3(0, 2, 0), Quaternion.Euler(-90, 0, 0), Instance.meetFrameRoot);
        WndRootTool.SetActive(meetFrameRoot, false);
        // player is filled in after one second; until then Update returns before targeting.
        GameRoot.CreateTimer(() => player = BattleManager.Player, 1);

        BattleManager.OnDawn += () =>
        {
            // At dawn funds gain 10% and debt 4%, each rounded up, so debt 150 becomes 156; debt
            // at or below zero ends the game with GameEnd.Dawn.
            funds = Mathf.CeilToInt(funds * 1.1f);
            debt *= 1.04f;
            debt = Mathf.CeilToInt(debt);
            if (debt <= 0)
                EndWnd.Finish(GameEnd.Dawn);
        };
        if (ArchivesData_SO.isLoad)
        {
            Load(ArchivesData_SO.playArchive);
        }
        else
        {
            // A new game starts with debt 125 plus 25 per gameWeek, e.g. 175 in week 2.
            debt = 125 + 25 * BattleManager.Instance.gameWeek;
        }
    }
    private void Update()
    {
        show2 = funds;
        show = pyroxene;
        for (int i = 0, count = items.Count; i < count; i++)
        {
            // A gem below y = -1 is lost. The backing field is decremented directly so the setter
            // does not destroy a second gem, and i and count step back to cover the shifted list.
            if (items[i] && items[i].transform.position.y < -1)
            {
                AudioManager.Play("Sweat", -1, 0.5f);
                DestroyImmediate(items[i]);
                items.Remove(items[i]);
                pyroxene--;
                if (player != null)
                    player.wealth = pyroxene;
                i--;
                count--;
            }
        }
        if (!player)
            return;
        //瞄准机械
        if (!targetBuild)
        {
            foreach (var item in BattleManager.Builds)
            {
                if (item && item.gameObject.activeSelf && Tool.LogicDis(BattleManager.Player.Pos, item.transform.position) < 1.5f && item.CanOperate())
                {
                    targetBuild = item;
                    MeetFrame();
                    break;
                }
            }
        }
        else
        {
            if (Tool.LogicDis(BattleManager.Player.Pos, targetBuild.transform.position) > 1.5f)
            {
                targetBuild = null;
                WndRootTool.SetActive(meetFrameRoot, false);
            }
        }
        //供给机械
        if (InputManager.Get(InputState.Down))
        {
            if (targetBuild)
            {
                // While Down is held with a target, submitTime counts down and Submit runs each
                // time it passes zero.
                if ((submitTime -= Time.deltaTime) < 0)
                {
                    Submit();
                }
            }
            discardTime += Time.deltaTime;
        }
        else if (InputManager.GetUp(InputState.Down))
        {
            // A release after less than submitInterval of holding counts as a tap and throws one
            // gem away, even with a target.
            if (discardTime < submitInterval)
                if (Pyroxene > 0)
                {
                    Pyroxene--;
                    Prop_Pyroxene.Creat(player.Pos + Vector3.up + Vector3.back, 1, false, true, BattleManager.Player);
                    AudioManager.PlayRes("Effect/SE_Throw_02", true, -1, 0.5f, 0, default);
                }
                else
                {
                    AudioManager.Play("Upset");
                }

            discardTime = 0;
            submitTime = submitInterval;
        }
        if (inSubmit)
        {
            if (InputManager.GetUp(InputState.Down) || !targetBuild)
            {
                SubmitFailed();
            }
        }
    }
}
