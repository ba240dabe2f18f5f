/*
 * Train that carries the player between the two track ends stored in vector. When a save is
 * loaded, it takes those ends from the saved track whose span, widened by 2, contains its x.
 * Operate at either end moves the train to the other end at speed 8 with the player parented to
 * it. Operated anywhere else, it sets debus and releases the player at once, without the arrival
 * sound.
 */
using BaseLibrary;
using UnityEngine;

public class TrainBuild : BuildBase
{
    [DisplayOnlyRun] public Vector3[] vector;
    private bool debus = false;

    protected override void Init()
    {
        base.Init();
        if (ArchivesData_SO.isLoad)
        {
            // Min and Max make the match work for tracks saved in either direction. For example,
            // track (40, 10) matches x from 8 to 42.
            Vector2 find = ArchivesData_SO.playArchive.track.Find((item) => Pos.x.In(Mathf.Min(item.x, item.y) - 2, Mathf.Max(item.x, item.y) + 2));
            // Find returns default(Vector2) when no track matches, and in that case vector keeps
            // its serialized value.
            if (find != default(Vector2))
            {
                vector = new Vector3[2] { new Vector3(find.x, Pos.y, Pos.z), new Vector3(find.y, Pos.y, Pos.z) };
            }
        }
    }
    protected override void Operate()
    {
        // The first end is checked first: a train within 1 of vector[0] goes to vector[1], and one
        // within 1 of vector[1] goes back.
        if(Tool.LogicDis(vector[0], Pos.x) < 1)
        {
            debus = false;
            GameRoot.CreateMover(transform, vector[1], 8, -1, (trans) => Arrived());
            // The player is parented to the train so it rides along, 0.5 above the train's origin.
            BattleManager.Player.transform.parent = transform;
            BattleManager.Player.transform.localPosition = new Vector3(0, 0.5f, 0);
            AudioManager.PlayRes("Effect/SE_Wind_02", true, -1, 0.5f);
            return;
        }
        else if (Tool.LogicDis(vector[1], Pos.x) < 1)
        {
            debus = false;
            GameRoot.CreateMover(transform, vector[0], 8, -1, (trans) => Arrived());
            BattleManager.Player.transform.parent = transform;
            BattleManager.Player.transform.localPosition = new Vector3(0, 0.5f, 0);
            AudioManager.PlayRes("Effect/SE_Wind_02", true, -1, 0.5f);
            return;
        }
        debus = true;
        Arrived();

    }
    /// <summary>
    /// Shared by the mover callback and by a direct call. The arrival sound plays only after a real
    /// trip. The player is then returned to studentRoot at y 1.5, z 2.
    /// </summary>
    private void Arrived()
    {
        if(!debus)
            AudioManager.PlayRes("Effect/UI_Rank_ST_01", true, -1, 0.5f);
        BattleManager.Player.transform.parent = BattleManager.Instance.studentRoot;
        BattleManager.Player.Pos = new Vector3(BattleManager.Player.Pos.x, 1.5f, 2);
        
    }
}
