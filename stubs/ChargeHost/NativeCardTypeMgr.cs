// Stands in for the native host: its card-type manager, a C++ interface object over an
// in-memory table, laid out as ITLGameChargeMgr says.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public unsafe class NativeCardTypeMgr
{
    private readonly List<string> cardNames = new List<string>();
    // Kept alive as long as the host's object, since the native table points at them.
    private readonly ITLGameChargeMgr.CardTypeMethod lookup;
    private readonly ITLGameChargeMgr.CardTypeMethod add;

    public readonly ITLGameChargeMgr* Pointer;

    public NativeCardTypeMgr()
    {
        lookup = GetCardTypeIdByCardName;
        add = AddCardType;
        IntPtr* table = (IntPtr*)Marshal.AllocHGlobal(2 * IntPtr.Size);
        table[0] = Marshal.GetFunctionPointerForDelegate(lookup);
        table[1] = Marshal.GetFunctionPointerForDelegate(add);
        Pointer = (ITLGameChargeMgr*)Marshal.AllocHGlobal(sizeof(ITLGameChargeMgr));
        Pointer->lpVtbl = table;
    }

    /// <summary>
    /// Card type ids start at 1; -1 for a name the table lacks.
    /// </summary>
    private int GetCardTypeIdByCardName(ITLGameChargeMgr* self, char* cardName)
    {
        int index = cardNames.IndexOf(new string(cardName));
        return index < 0 ? -1 : index + 1;
    }

    private int AddCardType(ITLGameChargeMgr* self, char* cardName)
    {
        cardNames.Add(new string(cardName));
        return cardNames.Count;
    }
}
