/*
 * Box where the creditor is paid: Set opens it with debt capped at the childCount of
 * meetFrameRoot, and Operate closes it, records full repayment and tells the creditor.
 */
using UnityEngine;

/// <summary>
/// 贡品箱(向债主还债)
/// </summary>
public class TributeBuild : BuildBase
{
    public int debt;
    public float repay;

    /// <summary>
    /// 债主到达,开始收取今日还款
    /// </summary>
    public void Set()
    {
        debt = resMeet = Mathf.Min(BoxManager.RepayDebts(), BoxManager.Instance.meetFrameRoot.childCount);
        repay = 0;
        canOperate = true;
    }
    /// <summary>
    /// 还清,债主离开
    /// </summary>
    protected override void Operate()
    {
        canOperate = false;
        repay = debt;
        CreditorController.Instance.CompletePayment();
    }
}
