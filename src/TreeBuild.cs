/*
 * Tree that, when cleared, drops a Pyroxene reward above itself, refreshes the forest, and dies.
 * OnAnyClear is raised 0.1 s later.
 */
using BaseLibrary;
using UnityEngine;

public class TreeBuild : BuildBase
{
    public int reward = 1;
    public override void ClearComplete()
    {
        GameRoot.CreateTimer(() => OnAnyClear?.Invoke(this), 0.1f, 1);
        // With reward 1 the roll is 1 to 1.7, which rounds to 2 only at 1.5 or above, about 2
        // rolls in 7.
        Prop_Pyroxene.Creat(transform.position + (height + 2) * Vector3.up - 4 * Vector3.forward, Mathf.RoundToInt(Random.Range(reward, reward + 0.7f)), true, true, null, false);
        AfforestManager.Instance.UpdateForest();
        Dead();
    }
}
