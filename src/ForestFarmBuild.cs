/*
 * Tree farm. Operating it greens the ground, plants two or three trees over the next seconds and
 * starts a Harvest loop. Each round adds a tree every time seconds; once more than six trees
 * stand, it harvests up to two of them.
 */
using BaseLibrary;
using System.Collections.Generic;
using UnityEngine;

public class ForestFarmBuild : BuildBase
{
    #region 字段
    /// <summary>
    /// Tree prefabs, loaded once before the first scene.
    /// </summary>
    static List<GameObject> path;
    [SerializeField]
    float time = 30;
    [SerializeField]
    List<TreeBuild> list = new List<TreeBuild>();
    #endregion

    #region 方法
    [SerializeField]
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    public static void Load()
    {
        path = ResManager.LoadObjects<GameObject>("Prefab/Build/GreenTree");
    }
    /// <summary>
    /// Handle逻辑
    /// </summary>
    protected override void Operate()
    {
        canOperate = false;
        GameRoot.CreateTimer(Harvest, time);
        //树木变换
        AfforestManager.Instance.Set(true, Pos.x, new Color(0, 0.01f, 0), AfforestType.Grass, true);
        //初始化树木
        for (int i = 0, length = UnityEngine.Random.Range(2, 4); i < length; i++)
        {
            GameRoot.CreateTimer(() => list.Add(BattleManager.CreatBuilding(path.RandomTake(), Pos.x
                + UnityEngine.Random.Range(width / -2, width / 2), 0, BattleManager.Instance.treeRoot).GetComponent<TreeBuild>()), i);
        }

        //隐藏标志
        if (mark)
        {
            Destroy(mark);
        }
        mark = null;
    }
    /// <summary>
    /// 收获
    /// </summary>
    void Harvest()
    {
        // Ends the loop once the farm has been destroyed, since the timer still calls back.
        if (!this)
        {
            return;
        }
        list.Add(BattleManager.CreatBuilding(path.RandomTake(), Pos.x + UnityEngine.Random.Range(width / -2, width / 2), 0,
            BattleManager.Instance.treeRoot).GetComponent<TreeBuild>());
        if (list.Count > 6)
        {
            // Range(0, 3) harvests 0, 1 or 2 trees; each is handled, loses one reward and leaves
            // the list.
            for (int i = 0, length = UnityEngine.Random.Range(0, 3); i < length; i++)
            {
                var item = list.RandomTake();
                item.Handle();
                item.reward--;
                list.Remove(item);
            }
        }
        // Schedules the next round, so the loop runs until the farm is gone.
        GameRoot.CreateTimer(Harvest, time);
    }
    #endregion
}
