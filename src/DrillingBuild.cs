/*
 * Drill that drops output pyroxene in front of itself. With meetWork it starts its own job at
 * start and pays out whenever the job timer has run capacity below its configured length.
 * Otherwise it pays out every capacity seconds.
 */
using BaseLibrary;
using UnityEngine;

public class DrillingBuild : BuildBase
{
    [SerializeField]
    private int capacity = 30;
    [SerializeField]
    int output = 3;
    [SerializeField]
    bool meetWork;
    float outputTime;
    protected override void Start()
    {
        base.Start();
        if (meetWork)
        {
            Handle();
            canOperate = false;
            if (!ArchivesData_SO.isLoad)
            {
                AfforestManager.Instance.Set(false, Pos.x, new Color(0, 0.01f, 0), AfforestType.Wreckage, true);
            }
        }
    }
    private void Update()
    {
        if (meetWork)
        {
            // With a configured time of 100 and capacity 30, output drops once the timer falls
            // below 70, then the timer restarts at 100.
            if (DemolitionTime < Cfg.demolitionTime - capacity)
            {
                DemolitionTime = Cfg.demolitionTime;
                // Spawns one unit up, one toward the camera and up to one to either side.
                Prop_Pyroxene.Creat(transform.position + Vector3.up + Vector3.back + UnityEngine.Random.Range(-1f,1f) * Vector3.left, output, true, true);
            }
        }
        else if ((outputTime += Time.deltaTime) > capacity)
        {
            Prop_Pyroxene.Creat(transform.position + Vector3.up + Vector3.back + UnityEngine.Random.Range(-1f, 1f) * Vector3.left, output, true, true);
            outputTime = 0;
        }
    }
}
