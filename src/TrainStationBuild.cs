/*
 * Station that builds a rail line and then a train. While count is below 5, Operate switches the
 * player in and out of a placement mode in which StationWnd and markRoot mark the far end. Set
 * computes count as distance / 3 and, when count is at least 5, starts rail pieces of config 54
 * through a timer. Later Operate calls stack further pieces until now reaches count, then lay all
 * pieces out toward the mark and save the track. Once a piece is cleared while no piece still has
 * a mark, AnyClear spawns a Train spanning the station and the mark. When a save is loaded, a
 * track starting near the station restores the mark, count and pieces.
 */
using BaseLibrary;
using System.Collections.Generic;
using UnityEngine;

public class TrainStationBuild : BuildBase
{
    [SerializeField] protected Transform workRoot;//搬运路径(工坊)
    public Transform markRoot;
    public int count = 0;
    public int now = 0;
    [SerializeField] private List<BuildBase> props = new List<BuildBase>();

    protected override void Init()
    {
        base.Init();
        if (ArchivesData_SO.isLoad)
        {
            // Saved tracks store the station x first, as written in Operate below.
            Vector2 find = ArchivesData_SO.playArchive.track.Find((item) => Tool.LogicDis(Pos, item.x) < 2);
            if(find != default(Vector2))
            {
                canOperate = false;
                markRoot.position = new Vector3(find.y, markRoot.position.y, markRoot.position.z);
                // For example, a mark 20 units away gives round(6.67) = 7 pieces.
                count = Mathf.RoundToInt(Mathf.Abs(markRoot.position.x - Pos.x) / 3);
                foreach (var item in BattleManager.Builds)
                {
                    // ID 54 buildings inside the track span are reclaimed as pieces. Their
                    // Rigidbody is removed and the component re-enabled, and canOperate is cleared
                    // 0.15 s later.
                    if(item.Cfg.ID == 54 && item.Pos.x.In(find.x, find.y))
                    {
                        props.Add(item);
                        DestroyImmediate(item.GetComponent<Rigidbody>());
                        item.GetComponent<BuildBase>().enabled = true;

                        GameRoot.CreateTimer(() => item.canOperate = false, 0.15f, 1);
                    }
                }
            }
        }

        OnAnyClear += AnyClear;
    }

    protected override void OnDestroy()
    {
        OnAnyClear -= AnyClear;
        base.OnDestroy();
    }
    protected override void Operate()
    {
        // A count below 5 means no usable mark has been set yet, so Operate only switches the
        // placement mode.
        if(count < 5)
        {
            if(BattleManager.Player.State == UnitState.Work)
            {
                BattleManager.Player.State = UnitState.Rest;
                BattleManager.Player.Pos = new Vector3(Pos.x, Pos.y, 2);
                CameraManager.SetFollow(BattleManager.Player.gameObject);
                canOperate = true;
                markRoot.gameObject.SetActive(false);
            }
            else
            {
                BattleManager.Player.State = UnitState.Work;
                BattleManager.Player.Pos = workRoot.position;
                markRoot.gameObject.SetActive(true);
                CameraManager.SetFollow(markRoot.gameObject);
                StationWnd.Init(this);
                canOperate = false;
                markRoot.position = Pos;
            }

            return;
        }
        if(now < count)
        {
            GameObject line = BattleManager.CreatBuilding(ResManager.LoadRes<GameObject>("Prefab/Build/Rail"), Pos.x + 2, -1, BattleManager.Instance.buildRoot, false);
            props.Add(line.GetComponent<BuildBase>());
            // Each new piece is lifted by 0.3 × props.Count + 1, so the first piece is at 1.3 and
            // the third at 1.9.
            line.GetComponent<BuildBase>().Pos += (0.3f * props.Count + 1) * Vector3.up;
            now++;

        }
        else
        {
            now = 0;
            canOperate = false;
            markRoot.gameObject.SetActive(false);
            // dir is +1 or -1 and gives the side the mark is on. It is captured for the layout
            // movers below.
            float dir = Mathf.Sign(markRoot.position.x - Pos.x);

            ArchivesData_SO.playArchive.track.Add(new Vector2(Pos.x, markRoot.position.x));

            for (int i = 0; i < props.Count; i++)
            {
                // Copy of the loop variable, so each nested closure keeps its own index.
                int index = i;
                Destroy(props[i].GetComponent<Rigidbody>());
                // Piece i first rises to a stack 0.28 × (n - i) above Pos + (2, 3, 2). It then
                // moves to x Pos.x + 1 + dir × 3 × i. The 3-unit spacing matches the divisor used
                // for count, so with dir +1, piece 4 lands at Pos.x + 13.
                GameRoot.CreateMover(props[i].transform, Pos + new Vector3(2, 3 + 0.28f * (props.Count - index), 2), 3, -1, (trans) =>
                {
                    GameRoot.CreateMover(trans, Pos + new Vector3(1 + dir * 3 * index, 0, -1), 7, -1, (b) =>
                    {
                        BuildBase build = b.GetComponent<BuildBase>();
                        build.enabled = true;
                        // The piece is enabled before Handle runs 0.1 s later.
                        GameRoot.CreateTimer(() => build.Handle(), 0.1f, 1);
                    });
                }) ;
            }
        }
    }
    private void AnyClear(BuildBase build)
    {
        // Acts only after the layout, when canOperate is false and count is at least 5.
        if (!canOperate && count >= 5)
        {
            if(props.Contains(build) && props.Find((item) => item.mark != null) == null)
            {
                AudioManager.PlayRes("Effect/UI_Gacha_Normal_05");
                BattleManager.CreatBuilding(ResManager.LoadRes<GameObject>("Prefab/Build/Train"), Pos.x, 0, BattleManager.Instance.buildRoot).GetComponent<TrainBuild>().vector = new Vector3[2] { Pos, markRoot.position };
                markRoot.gameObject.SetActive(false);
            }
        }
    }


    public void Set()
    {
        Handle();
        count = Mathf.RoundToInt(Mathf.Abs(markRoot.position.x - Pos.x) / 3);
        if (count >= 5)
        {
            // now starts at 5, so later Operate calls add only count - 5 further pieces before the
            // layout.
            resMeet = 2;
            now = 5;
            GameRoot.CreateTimer(() => {
                BuildBase build = BattleManager.CreatBuilding(BuildCfg.Get(54).gameObject, Pos.x + 2, -1, BattleManager.Instance.buildRoot, false).GetComponent<BuildBase>();
                props.Add(build);
                build.Pos += 2 * Vector3.up;
            }, 1, 5);
        }
    }
}
