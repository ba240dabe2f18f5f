/*
 * Choosing a mark for a train station has a 10-second limit. Init stores the station and opens the
 * window. Left and right slide the station's mark at 5 units per second and show the distance as a
 * zero-padded number, green above 150. Pressing down confirms, while timing out puts the mark back
 * on the station. Both paths call build.Set one second later and close the window.
 */
using UnityEngine;
using UnityEngine.UI;

public class StationWnd : WindowRoot<StationWnd>
{
    [DisplayOnlyRun] private float time;
    [SerializeField] private Text textDis;

    private TrainStationBuild build;

    public static void Init(TrainStationBuild build)
    {
        Instance.build = build;
        WndState();
    }

    protected override void InitWnd()
    {
        time = 10;
        textDis.text = "000";
        textDis.color = Color.red;
    }
    private void Update()
    {
        // The countdown is decremented inside the test itself.
        if ((time -= Time.deltaTime) < 0)
        {
            build.markRoot.position = build.Pos;
            GameRoot.CreateTimer(build.Set, 1f);
            AudioManager.Play("Dot", -1, 1f, 0f, default(Vector3));
            WndState(false);
            return;
        }
        if (InputManager.GetDown(InputState.Down))
        {
            GameRoot.CreateTimer(build.Set, 1f);
            AudioManager.Play("Music", -1, 1f, 0f, default(Vector3));
            WndState(false);
            return;
        }
        if (InputManager.Get(InputState.Left) || InputManager.Get(InputState.Right))
        {
            build.markRoot.position += (InputManager.Get(InputState.Left) ? -1 : 1) * Vector3.right * Time.deltaTime * 5;
            int dis = Mathf.RoundToInt(10 * Tool.LogicDis(build,build.markRoot.position));
            // Padding gives at least three digits. For example, 7 shows "007" and 42 shows "042".
            textDis.text = (dis < 100 ? (dis < 10 ? "00" : "0") : "") + dis;
            // The threshold of 150 displayed equals a logic distance of 15.
            textDis.color = dis > 150 ? Color.green : Color.red;
        }
    }
}
