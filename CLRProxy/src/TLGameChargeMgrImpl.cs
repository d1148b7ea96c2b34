/*
 * Adapts the host's native ITLGameChargeMgr to the managed CommonDefine interface. Each method
 * calls a slot of the native vtable through a delegate.
 */
using System.Runtime.InteropServices;
using CommonDefine;

public class TLGameChargeMgrImpl : CommonDefine.ITLGameChargeMgr
{
    public unsafe ITLGameChargeMgr* m_lpGameChargeMgr = null;

    public unsafe TLGameChargeMgrImpl(ITLGameChargeMgr* lpGameChargeMgr)
    {
        m_lpGameChargeMgr = lpGameChargeMgr;
    }

    public int GetCardTypeIdByCardName(string cardName)
    {
        return CallHost(0, cardName);
    }

    public int AddCardType(string cardName)
    {
        return CallHost(1, cardName);
    }

    /// <summary>
    /// The slot index comes from the callers: 0 to look up a card type, 1 to add one. The native
    /// object is passed as the first argument. fixed pins the string during the call, and a null
    /// name passes a null pointer.
    /// </summary>
    private unsafe int CallHost(int method, string cardName)
    {
        ITLGameChargeMgr.CardTypeMethod call = Marshal.GetDelegateForFunctionPointer<ITLGameChargeMgr.CardTypeMethod>(m_lpGameChargeMgr->lpVtbl[method]);
        fixed (char* name = cardName)
        {
            return call(m_lpGameChargeMgr, name);
        }
    }
}
