using CommonDefine;

/// <summary>
/// Only keeps the host's validation pointer. It declares no members of its own.
/// </summary>
public class TLValidateCodeImpl : ITLValidateCode
{
    public unsafe IValidateCode* m_lpValidateCode = null;

    public unsafe TLValidateCodeImpl(IValidateCode* lpValidateCode)
    {
        m_lpValidateCode = lpValidateCode;
    }
}
