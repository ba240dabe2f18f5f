/*
 * Runs a delivery round of gems into the targeted build. MeetFrame lays out resMeet slot markers
 * above it. Each Submit, timed from BoxManager.Update while the key is held, spends one Pyroxene
 * and flies a gem to the next slot. When the count reaches resMeet, SubmitSuccess runs after a
 * short delay; an empty purse, a lost target or an early release calls SubmitFailed instead.
 * submitItems and inSubmit carry the round's state between these methods.
 */
using UnityEngine;
using System.Collections.Generic;

//货币
public partial class BoxManager : Singleton<BoxManager>, Archives
{
    private float submitTime = 0.6f;
    private List<GameObject> submitItems = new List<GameObject>();
    //建造框
    public void MeetFrame()
    {
        if (!targetBuild || !targetBuild.CanOperate())
            return;
        var len = targetBuild.resMeet;
        WndRootTool.SetActive(meetFrameRoot, true);
        var pos = targetBuild.transform.position;
        meetFrameRoot.position = new Vector3(pos.x, 3.2f, 1);

        // Slots form one row, or two when resMeet exceeds 5. For resMeet 8: size 2, perRow 4, and
        // mid = (7 / 2 in integers = 3) / 2 = 1.5. Columns land at x = -1.05, -0.35, 0.35 and
        // 1.05, row 0 at y = 1.4 and row 1 at y = 0.7, and each slot is lowered by 0.1 per column
        // away from the middle.
        int size = len > 5 ? 2 : 1;
        int perRow = Mathf.CeilToInt(len / (size + 0f));
        float mid = (len - 1) / size / 2f;
        for (int i = 0, count = meetFrameRoot.childCount; i < count; i++)
        {
            var meet = meetFrameRoot.GetChild(i);
            var x = i % perRow;
            if (i < len)
            {
                WndRootTool.SetActive(meet, true);
                meet.localPosition = new Vector3((x - mid) * 0.7f, -0.7f * (i / perRow - size) - 0.1f * Mathf.Abs(x - mid), 0);
            }
            else
                WndRootTool.SetActive(meet, false);
        }
    }
    //资源供给
    private void Submit()
    {
        if (targetBuild && Pyroxene > 0)
        {
            inSubmit = true;
            submitTime = submitInterval;
            Pyroxene--;
            // Arguments are evaluated before Add, so the gem lands on the slot indexed by the
            // number already sent; resMeet therefore must not exceed the slot count.
            submitItems.Add(Prop_Pyroxene.Submit(player.Pos + Vector3.up, meetFrameRoot.GetChild(submitItems.Count).position + Vector3.back));
            AudioManager.Play("C" + (submitItems.Count % 7 + 1), -1, 0.5f);
            targetBuild.Submit();
            if (submitItems.Count == targetBuild.resMeet)
            {
                // Cleared so that a key release during the 0.3-second wait does not route the
                // finished gems through SubmitFailed; the build is captured because targetBuild
                // may change meanwhile.
                inSubmit = false;
                submitTime = 0.6f;
                var build = targetBuild;
                GameRoot.CreateTimer(() => SubmitSuccess(build), 0.3f);
            }
        }
        else
        {
            submitTime = submitInterval;
            SubmitFailed();
        }
    }

    private void SubmitFailed()
    {
        AudioManager.Play("Upset");
        inSubmit = false;
        foreach (var item in submitItems)
        {
            Prop_Pyroxene.ToFree(item);
        }
        submitItems.Clear();
    }
    private void SubmitSuccess(BuildBase build)
    {
        AudioManager.Play("Success");
        build?.Handle();
        for (int i = submitItems.Count - 1; i >= 0; i--)
            Destroy(submitItems[i]);
        submitItems.Clear();
        if (targetBuild && targetBuild.CanOperate())
        {
            MeetFrame();
        }
        else
        {
            inSubmit = false;
            targetBuild = null;
            WndRootTool.SetActive(meetFrameRoot, false);
        }
    }
}
