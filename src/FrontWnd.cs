using UnityEngine;
using UnityEngine.UI;

public class FrontWnd : WindowRoot<FrontWnd>
{
    [SerializeField] private Transform play;
    [SerializeField] private Transform continued;
    [SerializeField] private Transform toGrallery;
    [SerializeField] private Transform toSetting;
    [SerializeField] private Transform verison;

    protected override void FirstInitWnd()
    {
        WndRootTool.SetText(verison, "V " + Application.version);
        WndRootTool.SetCilck(play, () => {

            GetComponent<Animator>().Play("Exit");
            ArchivesData_SO.isLoad = false;
            ResManager.AsyncLoadScene("Abydos", () =>
            {
                BattleManager.Init(GameRoot.Instance.mapCfg);
            });
        });
        WndRootTool.SetCilck(continued, () => {

            GetComponent<Animator>().Play("Exit");
            ArchivesData_SO.isLoad = true;
            ResManager.AsyncLoadScene("Abydos", () =>
            {
                BattleManager.Init(GameRoot.Instance.mapCfg);
                GameRoot.CreateTimer(()=> { ArchivesData_SO.isLoad = false; }, 1f);
            });
         });
    }

    protected override void InitWnd()
    {
        if (ArchivesData_SO.playArchive.day < 2)
        {
            continued.GetComponent<Button>().enabled = false;
            continued.GetComponent<FrontOption>().enabled = false;
            WndRootTool.SetColor(continued.GetChild(2), Color.gray);
        }
        else
        {
            continued.GetComponent<Button>().enabled = true;
            continued.GetComponent<FrontOption>().enabled = true;
            WndRootTool.SetColor(continued.GetChild(2), Color.white);
        }
    }

 }
