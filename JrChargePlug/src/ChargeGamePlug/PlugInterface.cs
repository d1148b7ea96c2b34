/*
 * Static entry points the host calls into. InitPlug stores the host's card-type manager and
 * validation service. CreatePlugUI builds one shared form and returns its window handle, and later
 * calls read the user's entry back from that form. The entry is Base64 text, decoded with the
 * system default encoding, and the account is taken from its "account=" part. ChargeGame fetches
 * the charge page once, then posts the card and account as multipart form data and reads the
 * page's red message. Validation and charge results start with T or F, followed by a message.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Web;
using JrProxy;
using CommonDefine;

namespace ChargeGamePlug{
	/// <summary>
	/// 插件主接口类
	/// </summary>
	public class PlugInterface{
		public static ITLValidateCode g_validateCode = null;		//验证码接口
		public static ITLGameChargeMgr g_tlGameChargeMgr = null;	//充值管理器

		public static JrPlugForm g_jrPlugForm=null;
		static string ChargeUrl="http://pay.ztgame.com:81/qfillcard.php";

		public static void InitPlug(ITLValidateCode tlvc,ITLGameChargeMgr gcmgr){
			g_validateCode = tlvc;
			g_tlGameChargeMgr = gcmgr;
		}

		public static string GetPlugName(){
			return "巨人";
		}

		public static string GetPlugUrl(){
			return "www.ztgame.com";
		}

		public static string GetPlugAuthor(){
			return "Sam.Lee";
		}

		public static string GetPlugVersion(){
			return "2.0.0.0";
		}

		public static int GetPlugType(){
			return 1;
		}

		public static string GetPlugGUID(){
			return "{9135992E-D17B-4731-AB0D-68E0E4121CA0}";
		}

		public static string GetPlugSupportCardTypes(){
			// The card type is looked up by name and only added when the lookup returns -1, so
			// repeated calls do not register it twice.
			long cardTypeId = g_tlGameChargeMgr.GetCardTypeIdByCardName("巨人充值卡");
			if (cardTypeId == -1)
				cardTypeId = g_tlGameChargeMgr.AddCardType("巨人充值卡");
			return cardTypeId.ToString();
		}

		public static string GetPlugSupportGames(){
			return "巨人游戏\\巨人通行证";
		}

		public static IntPtr CreatePlugUI(string gameName,string paramInfo){
			// The form is created once and reused for every game. Later calls only pass the new
			// paramInfo to it.
			if(g_jrPlugForm==null)g_jrPlugForm=new JrPlugForm();
			g_jrPlugForm.SetDefaultValue(paramInfo);
			return g_jrPlugForm.Handle;
		}

		public static string SerialCurUserEnterInfo(string gameName){
			// Gives an empty string until CreatePlugUI has built the form. GetAccount then decodes
			// that to an empty account.
			if(g_jrPlugForm!=null){
				return g_jrPlugForm.SerialUserEnterInfo();
			}else{
				return string.Empty;
			}
		}

		/// <summary>
		/// 从共享信息中获取当前充值的游戏名称
		/// </summary>
		/// <param name="paramInfo"></param>
		/// <returns></returns>
		public static string GetChargeGameName(string paramInfo){
			return "巨人通行证";
		}

		/// <summary>
		/// 从共享信息中获取共享的其他信息
		/// </summary>
		/// <param name="paramInfo"></param>
		/// <returns></returns>
		public static string GetChargeOtherDesc(string paramInfo){
			return string.Empty;
		}

		/// <summary>
		/// 检查充值参数
		/// </summary>
		/// <param name="gameName"></param>
		/// <returns></returns>
		public static string UserEnterParamValid(string gameName){
			string account=GetAccount(SerialCurUserEnterInfo(gameName));

			// An entry with no "account=" part also lands here, because the regex group is then
			// empty.
			if(account.Trim().Length<=0){
				return BuildResult(false,"帐号不能为空!");
			}
			
			if(account=="信息传输错误"){
				return BuildResult(false,"信息传输错误");
			}

			return BuildResult(true,string.Empty);
		}

		/// <summary>
		/// 充值
		/// </summary>
		/// <param name="paramInfo"></param>
		/// <returns></returns>
		public static string ChargeGame(string cardId,string cardPass,long cardType,string userName,string otherInfo,string paramInfo){
			// The account comes from paramInfo, not from userName.
			string account=GetAccount(paramInfo);

			if(account=="信息传输错误"){
				return BuildResult(false,account);
			}

			//充值请求
			HttpConfig cfg=new HttpConfig();
			cfg.Url=ChargeUrl;
			cfg.Referer=ChargeUrl;

			//获取初始cookie
			HttpProcessor pro=new HttpProcessor(cfg);
			// This first request uses the default method, so it is a GET of the same page. Its
			// cookies are then passed into the POST below.
			pro.Processor();

			cfg.CookiePost=cfg.CookieGet;
			cfg.Method="POST";
			cfg.PostData.Add(new HttpPostData("__EVENTTARGET","nextStep"));
			cfg.PostData.Add(new HttpPostData("__EVENTARGUMENT","undefined"));
			cfg.PostData.Add(new HttpPostData("__VIEWSTATE","YToxOntzOjExOiJjdXJyZW50VXNlciI7YjowO30="));
			cfg.PostData.Add(new HttpPostData("account_jr",account));
			cfg.PostData.Add(new HttpPostData("reaccount_jr",account));
			cfg.PostData.Add(new HttpPostData("cardcode_jr",cardId));
			cfg.PostData.Add(new HttpPostData("cardpassword_jr",cardPass));
			cfg.PostData.Add(new HttpPostData("account_51",""));
			cfg.PostData.Add(new HttpPostData("reaccount_51",""));
			cfg.PostData.Add(new HttpPostData("cardcode_51",""));
			cfg.PostData.Add(new HttpPostData("cardpassword_51",""));
			cfg.PostData.Add(new HttpPostData("account",account));
			cfg.PostData.Add(new HttpPostData("reaccount",account));
			cfg.PostData.Add(new HttpPostData("cardcode",cardId));
			cfg.PostData.Add(new HttpPostData("cardpassword",cardPass));
			cfg.ContentType="multipart/form-data;";
			cfg.IsMultipart=true;
			cfg.Boundary="abc";
			cfg.KeepAlive=true;

			// The same processor is called again after cfg is changed.
			string result=pro.Processor();

			// The message is the text inside the fontRed span with a 14px font size. It is empty
			// when no such span is found.
			string match=Regex.Match(result,"<span class=\"fontRed\" style=\"font-size:14px\">(?<msg>(?!<\\/span>).*)<\\/span>",RegexOptions.IgnoreCase).Groups["msg"].Value;

			// For example, a message of "充值成功" gives "T充值成功". An empty match gives "F未知错误".
			return BuildResult((match.IndexOf("成功")>=0) ,match.Length>0?match:"未知错误");
		}

		private static string BuildResult(bool right,string result){
			// For example, BuildResult(false, "x") gives "Fx".
			return string.Format("{0}{1}",right?"T":"F",result);
		}

		private static string GetAccount(string paramInfo){
			string fullEnterInfo=string.Empty;
			try{
				// Null or invalid Base64 throws here. The catch turns that into the error text
				// that callers compare against.
				fullEnterInfo=System.Text.Encoding.Default.GetString(Convert.FromBase64String(paramInfo));
			}catch{
				return "信息传输错误";
			}
			// ".*" takes the rest of the line after "account=". For example, "account=abc" gives
			// "abc".
			return Regex.Match(fullEnterInfo,@"account=(?<account>.*)").Groups["account"].Value;
		}
	}
}
