using System;
using System.Runtime.InteropServices;

/// <summary>
/// The target of a native window handle.
/// </summary>
public struct HWND__
{
    public int unused;
}

/// <summary>
/// The host's native validation code service; the bridge only passes it on.
/// </summary>
public struct IValidateCode
{
}

/// <summary>
/// The host's native card-type manager, a C++ interface object: its first field points to its
/// table of methods, GetCardTypeIdByCardName then AddCardType.
/// </summary>
public unsafe struct ITLGameChargeMgr
{
    public IntPtr* lpVtbl;

    /// <summary>
    /// Each method of the table takes the object itself and the card name, and gives the id.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.ThisCall)]
    public delegate int CardTypeMethod(ITLGameChargeMgr* self, char* cardName);
}
