/*
 * Runs a queue of guide steps, each with a target x point and start and reach visuals and texts.
 * SetGuide appends steps, spawns the guider if there is none and shows the head step. Update moves
 * the guider toward the current point, marks the step reached once guider and player are both
 * close, and advances once the step's Verify passes. When the queue is empty, the window and the
 * guider are hidden.
 */
using System;
using System.Collections.Generic;
using BaseLibrary;
using UnityEngine;

public class GuideController : Singleton<GuideController>
{
    [SerializeField] private List<GuideInfo> list = new List<GuideInfo>();
    public float speed = 3;
    public float completTime;
    public bool reach;
    private GuideInfo nowGuide;
    [Serializable, SerializeField] public class GuideInfo
    {
        public float point;
        public int[] startVis;
        public int[] reachVis;
        public string[] startText;
        public string[] reachText;
        /// <summary>
        /// 用于检查，通用的检查方法为nowGuide.Verify=>verify(),如果为空则通过
        /// </summary>
        public Func<bool> verify;
        /// <summary>
        /// 用于通知到达时的回调函数 
        /// </summary>
        public Action<GuideController> reachCB;
        public GuideInfo(float point, int[] startVis, string[] startText, int[] reachVis, string[] reachText, Func<bool> verify = null,Action<GuideController> reachCB = null)
        {
            this.point = point;
            this.startVis = startVis;
            // Missing text arrays become three null entries; the visibility arrays are kept as
            // given.
            this.startText = startText ?? new string[3];
            this.reachVis = reachVis;
            this.reachText = reachText ?? new string[3];
            this.verify = verify;
            this.reachCB = reachCB;
        }
        /// <summary>
        /// 当传入的条件为空时，则认为完成
        /// </summary>
        public bool Verify() => verify == null || verify.Invoke();
    }
    /// <summary>
    /// A null Instance makes the comparison false.
    /// </summary>
    public static bool HaveGuide => Instance?.list.Count > 0;
    public static void SetGuide(List<GuideInfo> info)
    {
        if (Instance == null)
        {
            Instantiate(BattleManager.Cfg.guider, new Vector3(BattleManager.Player.Pos.x, 1.5f, 2), default, BattleManager.Instance.studentRoot);
        }
        if (Instance.list.Count == 0)
            AudioManager.PlayRes("Effect/SE_Wind_01", true, -1, 0.5f, 0f, default(Vector3));
        Instance.list.AddRange(info);
        if(!SelectWnd.State)
            GuideWnd.WndState(true);
        // The head of the queue is shown even when steps were already queued, so its start visuals
        // are applied again.
        Instance.nowGuide = Instance.list[0];
        GuideWnd.SetVis(Instance.nowGuide.startVis, Instance.nowGuide.startText);
        Instance.gameObject.SetActive(true);
        // Places the guider 5 units from the player, on the side toward the step's point.
        Instance.transform.position = BattleManager.Player.Pos + Mathf.Sign(Instance.nowGuide.point- BattleManager.Player.Pos.x) *5 * Vector3.right;
    }
    public void Update()
    {
        if (list.Count > 0)
        {
            completTime -= Time.deltaTime;
            if (Tool.LogicDis(transform.position, nowGuide.point) > 1)
            {
                var targetPoint = BattleManager.Player.Pos + (new Vector3(nowGuide.point, BattleManager.Player.Pos.y, BattleManager.Player.Pos.z) - BattleManager.Player.Pos).normalized * 5;
                // Example: speed 3 and a 0.02 s frame give a lerp factor of 0.06, or 0.024 while
                // completTime is still positive after a step ends.
                transform.position = Vector3.Lerp(transform.position, targetPoint, completTime > 0 ? .4f * speed * Time.deltaTime : speed * Time.deltaTime);
                transform.localEulerAngles = new Vector3(0,Mathf.Sign(transform.position.x - nowGuide.point) * 135, 0);
            }
            else if (Tool.LogicDis(BattleManager.Player.Pos, nowGuide.point) < 2 && !reach)
            {
                reach = true;
                GuideWnd.SetVis(nowGuide.reachVis, nowGuide.reachText);
                nowGuide.reachCB?.Invoke(this);
            }
            // Verify can pass in the same frame that reach is set, so a step with no verify ends
            // as soon as it is reached.
            if (reach && nowGuide.Verify())
            {
                list.RemoveAt(0);
                if (list.Count > 0)
                {
                    nowGuide = list[0];
                    GuideWnd.SetVis(nowGuide.startVis, nowGuide.startText);
                }
                completTime = 2;
                reach = false;
            }
        }
        else
        {
            GuideWnd.WndState(false);
            gameObject.SetActive(false);
        }
    }
}
