// Stands in for the native host program: it loads the plug-in folder through CLRProxy's Module1,
// lists the plug-ins, and runs the host's charge flow for one of them.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

public static unsafe class Program
{
    [STAThread]
    public static int Main(string[] args)
    {
        NativeCardTypeMgr cardTypes = new NativeCardTypeMgr();
        IValidateCode* validateCode = (IValidateCode*)Marshal.AllocHGlobal(1);
        fixed (char* folder = AppDomain.CurrentDomain.BaseDirectory)
        {
            Module1.LoadAllCLRPlug(folder, validateCode, cardTypes.Pointer);
        }
        if (args.Length == 5)
        {
            return Charge(args[0], args[1], args[2], args[3], args[4]);
        }
        if (args.Length != 0)
        {
            Console.Error.WriteLine("usage: ChargeHost.exe [GUID GAME ACCOUNT CARDID CARDPASS]");
            return 2;
        }
        List();
        return 0;
    }

    private static void List()
    {
        int count = Module1.GetCLRPlugCount();
        Console.WriteLine("plug-ins: " + count);
        for (int order = 0; order < count; order++)
        {
            int type;
            char* name, url, author, version, guid, cardTypes, games;
            Module1.GetCLRPlugInfo(order, &type, &name, &url, &author, &version, &guid);
            string plugGuid = Take(guid);
            Console.WriteLine("[{0}] {1} type={2} name={3} url={4} author={5} version={6}",
                order, plugGuid, type, Take(name), Take(url), Take(author), Take(version));
            fixed (char* g = plugGuid)
            {
                Module1.GetSupportCardTypes(g, &cardTypes);
                Module1.GetSupportGames(g, &games);
            }
            Console.WriteLine("    card types: " + Take(cardTypes));
            Console.WriteLine("    games: " + Take(games).Replace("\r\n", " | "));
        }
    }

    private static int Charge(string plugGuid, string game, string account, string cardId, string cardPass)
    {
        fixed (char* guid = plugGuid, gameName = game, empty = "", id = cardId, pass = cardPass, user = account)
        {
            HWND__* window = Module1.CreatePlugUI(guid, gameName, empty);
            if (window == null)
            {
                Console.WriteLine("CreatePlugUI: no window for " + plugGuid);
                return 1;
            }
            Console.WriteLine("CreatePlugUI: window " + (long)window);
            Type(window, account);

            char* paramInfo, valid, chargeGameName, otherDesc, cardTypes, answer;
            Module1.SerialPlugParamInfo(guid, gameName, &paramInfo);
            string serial = Take(paramInfo);
            Console.WriteLine("SerialPlugParamInfo: " + serial);
            int isValid = Module1.UserEnterParamValid(guid, gameName, &valid);
            Console.WriteLine("UserEnterParamValid: {0} {1}", isValid, Take(valid));
            if (isValid == 0)
            {
                return 1;
            }
            fixed (char* info = serial)
            {
                Module1.GetChargeGameName(guid, info, &chargeGameName);
                Console.WriteLine("GetChargeGameName: " + Take(chargeGameName));
                Module1.GetChargeOtherDesc(guid, info, &otherDesc);
                string other = Take(otherDesc);
                Console.WriteLine("GetChargeOtherDesc: " + other);
                Module1.GetSupportCardTypes(guid, &cardTypes);
                string types = Take(cardTypes);
                Console.WriteLine("GetSupportCardTypes: " + types);
                int cardType = int.Parse(types.Split('|')[0]);
                fixed (char* otherInfo = other)
                {
                    int charged = Module1.ChargeGame(guid, id, pass, cardType, user, otherInfo, info, &answer);
                    Console.WriteLine("ChargeGame: {0} {1}", charged, Take(answer));
                    return charged == 1 ? 0 : 1;
                }
            }
        }
    }

    /// <summary>
    /// Types the text into the plug-in window's text box, as a user would.
    /// </summary>
    public static void Type(HWND__* window, string text)
    {
        TextBox box = Control.FromHandle((IntPtr)window).Controls.OfType<TextBox>().First();
        box.Focus();
        box.Text = text;
    }

    /// <summary>
    /// Reads a string that the bridge handed out, and frees it as the host does.
    /// </summary>
    public static string Take(char* value)
    {
        string text = new string(value);
        Marshal.FreeHGlobal((IntPtr)value);
        return text;
    }
}
