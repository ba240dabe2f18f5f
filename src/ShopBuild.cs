/*
 * Shop that spawns one random prop from paths into the next free slot on each Operate, up to
 * commodityCount props. Picking a prop removes it from list and allows operation again.
 */
using BaseLibrary;
using System.Collections.Generic;
using UnityEngine;

public class ShopBuild : BuildBase
{
    [SerializeField][Range(1, 4)]private int commodityCount = 1;

    public List<string> paths;
    public List<GameObject> list;
    protected override void Operate()
    {
        int index = list.Count;
        // Math.Max returns a float, so the division is float division. With commodityCount 3,
        // indexes 0, 1 and 2 give x offsets of +0.5, 0 and -0.5 times width from Pos.x.
        GameObject prop = Prop.Creat(Tool.RandomTake(paths),new Vector3(Pos.x - width * (-0.5f + index/Mathf.Max(commodityCount - 1f,1f)), 1.5f, Pos.z - 0.5f));
        list.Add(prop);
        prop.GetComponent<Prop>().PickEvent += Pick;
        if (list.Count == commodityCount)
            canOperate = false;
        // With the HideOperate flag, the operate mark is destroyed and the shop hides after each
        // operation.
        if (Cfg.HasFlag(BuildFlag.HideOperate))
        {
            if (mark)
                Destroy(mark);
            mark = null;
            Hide();
        }

        isHandle = false;
    }

    private void Pick(Prop prop)
    {
        list.Remove(prop.gameObject);
        canOperate = true;
    }
}
