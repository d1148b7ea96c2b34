/*
 * Exposes a plug-in to a host charging program through static methods. The host must call InitPlug
 * first, because GetPlugSupportCardTypes uses the charge manager it stores. CreatePlugUI builds
 * one shared JrPlugForm on first use, and SerialCurUserEnterInfo reads back from that same form.
 * The other methods return fixed values.
 */
using System;
using CommonDefine;
using JrProxy;

namespace ChargeGamePlug
{
	class PlugInterface
	{
		public static ITLValidateCode g_validateCode = null;
		/// <summary>
		/// GetPlugSupportCardTypes dereferences this without a null check, so calling it before
		/// InitPlug throws NullReferenceException.
		/// </summary>
		public static ITLGameChargeMgr g_tlGameChargeMgr = null;
		public static JrPlugForm g_samplePlugForm = null;

		public static void	InitPlug( ITLValidateCode tlvc, ITLGameChargeMgr gcmgr )
		{
			g_validateCode = tlvc;
			g_tlGameChargeMgr = gcmgr;
		}

		public static String  GetPlugName()
		{
			return "测试插件";
		}

		public static String  GetPlugUrl()
		{
			return "w5.plugsite.example:5500";
		}

		public static String  GetPlugAuthor()
		{
			return "中心";
		}

		public static String  GetPlugVersion()
		{
			return "1.0.0.2";
		}

		public static String  GetPlugGUID()
		{
			return "{14330F10-48CF-4909-90F9-4D8E8109A613}";
		}

		public static int  GetPlugType()
		{
			return 1; // 网银
		}
		//网银插件支持的充值卡类型列表
		//返回的是以"|"字符分割的充值卡类型集合 ，类型定义见后面的表
		//比如："1|2|3|90"
		public static String GetPlugSupportCardTypes()
		{
			// A result of -1 means the name is not registered yet, so the card type is added, and
			// later calls reuse its id; only one id is returned, never a "|" list.
			long cardType = g_tlGameChargeMgr.GetCardTypeIdByCardName("俊网一卡通");
			if (cardType == -1)
				cardType = g_tlGameChargeMgr.AddCardType("俊网一卡通");
			
			return cardType.ToString();
		}

		//网银插件支持的游戏列表
		//返回的是一个以"\r\n"分割的 支持的游戏名列表
		//比如："画语江湖\r\n征服无限\r\n超级舞者"
		public static String  GetPlugSupportGames()
		{
			return "动作类\\新飞飞\r\n大话西游系列\r\n百变金刚\r\n梦幻西游";
		}

		//根据游戏名创建指定游戏的充值界面, 插件需要创建一个完全的WIN32窗口, 并返回窗口句柄
		//这个窗口显示的时候会作为插件选项页填入到游戏充值乐园主程序界面上
		//所以，建议插件窗口的大小不要比充值乐园主程序上分配给插件的大小更大了
		//窗口内的背景色及子控件的背景色最好为(236, 233, 216)，就是与TAB控件的颜色一致
		//插件窗口不需要创建确定，取消按钮，因为外部已经统一提供了
		//这些按钮的事件，会通过
		//UserEnterParamValid()
		//GetChargeGameName()
		//GetChargeOtherDesc()
		//几个接口函数告诉外面
		public static  IntPtr CreatePlugUI(  String gameName, String paramInfo )
		{
			// The same form serves every game and call; gameName is ignored, and each call only
			// reapplies paramInfo.
			if( g_samplePlugForm==null )
				g_samplePlugForm = new JrPlugForm();

			g_samplePlugForm.SetDefaultValue( paramInfo );

			return g_samplePlugForm.Handle;
		}

		//当前用户在插件创建的用户信息界面输入了一系列的信息
		//这些信息需要通过这个函数整理成一个字符串
		//方便在外面应用程序获得及处理
		//有关字符串的协定，由插件自己规划
		//如果该函数返回了空字符串，则插件主程序界面会认为充值数据无效
		public static String  SerialCurUserEnterInfo( String gameName )
		{
			// Before any CreatePlugUI call this yields an empty string, which the host treats as
			// invalid data.
			if( g_samplePlugForm!=null )
				return g_samplePlugForm.SerialUserEnterInfo();
			else
				return "";
		}

		//检查当前用户在插件创建的用户信息界面输入的信息是否有效
		public static String  UserEnterParamValid( String gameName )
		{
			// Returns "T" for every gameName without looking at the form.
			return "T";
		}

		public static String  GetChargeGameName( String paramInfo )
		{
			return "XXXXXXX";
		}

		public static String  GetChargeOtherDesc( String paramInfo )
		{
			return "";
		}

		public static String  ChargeGame( String  cardId, String  cardPass,
			long cardType, String userName, String otherInfo, String paramInfo )
		{
			// Ignores all its arguments and returns this same "T"-prefixed string.
			return "T充值成功的信息";
		}
	};
}
