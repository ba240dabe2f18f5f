/*
 * Horn building that, when operated, plays a horn sound and then visits each qualifying school in
 * order of x position. At each school it moves a shared camera point to the school and calls
 * PickUp on every unit in that school's list. Its cost, resMeet, is recalculated on every day-time
 * event and once one second after Init. The cost is twice the number of wandering students, capped
 * at 20, and operation is allowed only while that cost is positive.
 */
using BaseLibrary;
using System.Linq;

public class HornBuild : BuildBase
{
    protected override void Init()
    {
        base.Init();
        // Paired with the unsubscribe in OnDestroy, so a destroyed horn is not called on later
        // day-time events.
        BattleManager.OnDayTime += UpdateMeet;
        GameRoot.CreateTimer(UpdateMeet, 1, 1);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        BattleManager.OnDayTime -= UpdateMeet;
    }

    protected override void Operate()
    {
        AudioManager.PlayRes("Effect/Effect_Horn", true);
        canOperate = false;
        int count = 0;

        // A school qualifies when its unit list is not empty and its level is not In(0, 6). The
        // result is sorted by x, so the camera sweeps across the schools in one direction.
        var list = BuildBase.FindAll((build) =>
        {
            if (build is SchoolBuild school)
            {
                return school.list.Count > 0 && !build.Cfg.level.In(0, 6);
            }
            return false;
        }).OrderBy((build) => build.Pos.x).ToList();
        for (int i = 0; i < list.Count; i++)
        {
            SchoolBuild school = list[i] as SchoolBuild;
            // The timer for school i fires at 0.9 + 3i seconds, so the third school (i = 2) fires
            // at 6.9 s. Because school is declared inside the loop, each closure captures its own
            // school.
            GameRoot.CreateTimer(() =>
            {
                point.position = school.Pos;
                foreach (var item in school.list)
                {
                    count++;
                    item.PickUp(PropCfg.Get(0), true);
                }
            }, 0.9f + 3 * i, 1);
        }
        GameRoot.CreateTimer(() => CameraManager.SetFollow(point.gameObject), 1, 1);
        // The camera follows the point after 1 s and returns to the player at 1 + 3 × count. With
        // 2 schools that is 7 s, after the last pickup at 3.9 s.
        GameRoot.CreateTimer(() => CameraManager.SetFollow(BattleManager.Player.gameObject), 1 + 3 * list.Count, 1);
    }
    public void UpdateMeet()
    {
        // For example, 7 wanderers give 14, while 12 wanderers give min(24, 20) = 20.
        resMeet = UnityEngine.Mathf.Min(BattleManager.Students.FindAll((stu) => stu.Worker == WorkType.Wander).Count * 2, 20);
        UnityEngine.Debug.LogWarning("更新费用" + resMeet);
        // canOperate is not cleared when the cost is zero, but CanOperate below still blocks
        // operation through resMeet > 0.
        if (resMeet > 0)
            canOperate = true;
    }

    public override bool CanOperate()
    {
        return base.CanOperate() && resMeet > 0;
    }

    public UnityEngine.Transform point;
}
