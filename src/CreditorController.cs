/*
 * A debt collector figure appears each dawn, walks to a point near one of the town flags, waits
 * while the player repays, then walks back and switches itself off. Init places and activates it
 * at a barrack, which triggers OnEnable to plan the route and timing. Update then runs a small
 * state machine held in nextPos: -1 means waiting to leave, -2 means waiting at the target, and
 * any value of 0 or more is an x position to walk toward. Deactivation runs OnDisable, which
 * settles the debt and sets BattleManager's pay scale and night type.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CreditorController : Singleton<CreditorController>
{
    public float speed = 3;

    private float completTime;

    public float bornPos;
    public float targetPos;
    public float nextPos;
    public float departTime;
    public float returnTime;

    [SerializeField] private TributeBuild box;
    private Animator anim;

    public void Init()
    {
        var list = new List<BarrackBuild>();
        var all = BattleManager.Builds.FindAll(item => item is BarrackBuild);
        // On the left side, the barrack with the largest x is the one nearest the town. On the
        // right side, the smallest x is nearest. A barrack exactly at townVect falls into neither
        // list.
        var full = all.FindAll(item => item.Pos.x < BattleManager.Cfg.townVect);
        if (full.Count > 0)
            list.Add(full.OrderByDescending(item=> item.Pos.x).ToList<BuildBase>()[0] as BarrackBuild);
        full = all.FindAll(item => item.Pos.x > BattleManager.Cfg.townVect);
        if (full.Count > 0)
            list.Add(full.OrderBy(item => item.Pos.x).ToList<BuildBase>()[0] as BarrackBuild);
        Vector3 pos = Tool.RandomTake(list, true).transform.position;
        pos.z = 1;
        BattleManager.Creditor.transform.position = pos;
        BattleManager.Creditor.gameObject.SetActive(true);
    }

    private void Start()
    {
        BattleManager.Creditor = this;
        BattleManager.OnDawn += Init;
        anim = GetComponent<Animator>();
    }
    private void OnEnable()
    {
        if (BattleManager.Instance.day == 1)return;

        bool isLeft = Tool.IsLeft(transform.position.x);
        bornPos = transform.position.x;
        // Random.Range(-2f, -4f) yields a value between -4 and -2. The target is therefore 2 to 4
        // units past the flag, away from town. For example, a left flag at x = -30 gives a target
        // in [-34, -32].
        targetPos = BuildBase.Flags[isLeft? 0:1].Pos.x+(isLeft? 1:-1)* Random.Range(-2f, -4f);
        // Leaving at this time makes departTime + distance / speed equal dayTime + 5. For example,
        // a 30-unit trip at speed 3 leaves at dayTime - 5.
        departTime = BattleManager.Instance.dayTime - Mathf.Abs(targetPos - bornPos) / speed + 5;
        returnTime = BattleManager.Instance.dayTime * 1.8f;
        // -1 parks the creditor until departTime.
        nextPos = -1;
        anim.Play("Rest");
    }
    private void OnDisable()
    {
        Debug.LogWarning("原本债务" + BoxManager.debt.ToString() + "偿还" + box.repay);
        BoxManager.debt -= box.repay;
        // The +1 keeps the divisor nonzero when the debt is zero.
        BattleManager.PayScale = 1 - box.repay / (box.debt + 1);
        if (box.repay >= box.debt)
            BattleManager.NightType = NightType.Blue;
        transform.position = new Vector3(0, 0, 0);
    }
    public void Update()
    {
        // Getting within 1 unit of nextPos counts as arriving. At bornPos this ends the visit, and
        // at the target it starts the wait.
        if(Mathf.Abs(nextPos - transform.position.x) < 1)
        {
            if (nextPos == bornPos)
            {
                gameObject.SetActive(false);
                return;
            }
            anim.Play("Rest");
            // -2 stops the walking branch below and waits for returnTime.
            nextPos = -2;

            box.Set();

            if (BattleManager.Instance.day == 2)
            {
                List<GuideController.GuideInfo> list = new List<GuideController.GuideInfo>();
                // On day 2 a guide is attached at the creditor's x. It completes once anything has
                // been repaid or returnTime has passed, and its callback spawns Prop_Pyroxene
                // worth box.debt just above the guide.
                list.Add(new GuideController.GuideInfo(transform.position.x, new int[] { },null, new int[] { 3 }, new string[] { "长按进行交互\n向凯撒还债" }, () => box.repay > 0||BattleManager.Instance.time > returnTime, guide =>
                {

                    Prop_Pyroxene.Creat(guide.transform.position + Vector3.up, box.debt, true, true);
                }));
                
                GuideController.SetGuide(list);
            }
        }
        if (nextPos == -1 && BattleManager.Instance.time >= departTime)
        {
            nextPos = targetPos;
            anim.Play("Move");
            return;
        }
        if (nextPos == -2 && BattleManager.Instance.time >= returnTime)
        {
            AudioManager.PlayRes("Effect/UI_Pad_Close", true, -1, 0.5f, 1, transform.position);
            CompletePayment();
            return;
        }


        // Walking moves speed * deltaTime toward nextPos each frame, and turns the first child
        // ±45° about Y to face the direction of travel.
        if (nextPos >= 0)
        {
            var pos = transform.position;
            pos.x += Mathf.Sign(nextPos - pos.x) * speed * Time.deltaTime;
            transform.position = pos;
            transform.GetChild(0).localEulerAngles = new Vector3(0, Mathf.Sign(nextPos - transform.position.x) * -45, 0);
        }

    }
    /// <summary>
    /// Sending the creditor back to bornPos leads to deactivation on arrival, and so to the
    /// settlement in OnDisable.
    /// </summary>
    public void CompletePayment()
    {
        nextPos = bornPos;
        anim.Play("Move");
    }
}
