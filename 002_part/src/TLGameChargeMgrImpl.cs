using CommonDefine;

/// <summary>
/// Wraps the host's recharge manager pointer for handing to plug-ins.
/// </summary>
public class TLGameChargeMgrImpl : CommonDefine.ITLGameChargeMgr
{
    public unsafe ITLGameChargeMgr* m_lpGameChargeMgr = null;

    public unsafe TLGameChargeMgrImpl(ITLGameChargeMgr* lpGameChargeMgr)
    {
        m_lpGameChargeMgr = lpGameChargeMgr;
    }
}
