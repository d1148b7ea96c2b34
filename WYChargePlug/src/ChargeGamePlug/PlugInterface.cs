/*
 * Implements a card-recharge plug-in whose static entry points let a host register its service
 * objects, show an account-entry form, validate the input and submit a card charge. HttpConfig
 * holds request settings and form fields. HttpProcessor turns one config into an HttpWebRequest
 * and returns the response text with line breaks removed. ChargeGame posts the card to a payment
 * URL and, when the reply is a refresh to a failure page, fetches that page for the error text.
 * Account input travels between host and plug-in as Base64 of "account=...", and results are
 * strings starting with T or F.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using CommonDefine;
using WYChargePlug;

namespace ChargeGamePlug
{
    #region Post参数类
    /// <summary>
    /// One form field; PostDataString writes Key verbatim and URL-encodes only Value, and only in
    /// non-multipart mode.
    /// </summary>
    public class HttpPostData
    {
        private string _Key = "";
        private string _Value = "";
        /// <summary>
        /// Post数据参数名称
        /// </summary>
        public string Key
        {
            get { return _Key; }
            set { _Key = value; }
        }
        /// <summary>
        /// Post数据参数值
        /// </summary>
        public string Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        public HttpPostData() { }
        public HttpPostData(string key, string value)
        {
            this.Key = key;
            this.Value = value;
        }
    }
    #endregion
    /// <summary>
    /// HTTP请求设置主类
    /// </summary>
    public class HttpConfig
    {
        private string _Accept = "*/*";
        private string _UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.1.4322)";
        private string _ContentType = "application/x-www-form-urlencoded";
        private string _Method = "GET";
        private string _Url = "";
        private string _Referer = "";
        private string _ProxyServer = "";
        private string _ProxyPort = "";
        private string _ProxyUsername = "";
        private string _ProxyPassword = "";
        /// <summary>
        /// Cookies sent with the request; CreateRequest rewrites each one's Domain to the request
        /// URL's host before adding it.
        /// </summary>
        private System.Net.CookieCollection _CookiePost;
        /// <summary>
        /// Filled by Processor from the response, and only when the response carries cookies.
        /// </summary>
        private System.Net.CookieCollection _CookieGet;
        /// <summary>
        /// Encoding.Default is the system ANSI code page on .NET Framework, so body bytes,
        /// URL-encoding and response decoding all follow the machine's locale unless a caller sets
        /// this.
        /// </summary>
        private System.Text.Encoding _Encoding = System.Text.Encoding.Default;
        /// <summary>
        /// Starts non-null so callers can Add directly; CreateRequest checks for null before
        /// building a body, but PostDataString does not.
        /// </summary>
        private List<HttpPostData> _PostData = new List<HttpPostData>();
        private bool _IsMultipart = false;
        /// <summary>
        /// Used both in the Content-Type and as the part separator in the body; it is empty by
        /// default, so multipart mode needs it set.
        /// </summary>
        private string _Boundary = "";
        private bool _KeepAlive = false;
        /// <summary>
        /// 请求与响应的数据类型
        /// </summary>
        public string Accept
        {
            get { return _Accept; }
            set { _Accept = value; }
        }
        /// <summary>
        /// 浏览器兼容信息
        /// </summary>
        public string UserAgent
        {
            get { return _UserAgent; }
            set { _UserAgent = value; }
        }
        /// <summary>
        /// 请求方式
        /// </summary>
        public string Method
        {
            get { return _Method; }
            set { _Method = value; }
        }
        /// <summary>
        /// 内容类型
        /// </summary>
        public string ContentType
        {
            get { return _ContentType; }
            set { _ContentType = value; }
        }
        /// <summary>
        /// 请求目标的URL地址
        /// </summary>
        public string Url
        {
            get { return _Url; }
            set { _Url = value; }
        }
        /// <summary>
        /// 来源网址
        /// </summary>
        public string Referer
        {
            get { return _Referer; }
            set { _Referer = value; }
        }
        /// <summary>
        /// 代理服务器
        /// </summary>
        public string ProxyServer
        {
            get { return _ProxyServer; }
            set { _ProxyServer = value; }
        }
        /// <summary>
        /// 代理端口
        /// </summary>
        public string ProxyPort
        {
            get { return _ProxyPort; }
            set { _ProxyPort = value; }
        }
        /// <summary>
        /// 代理用户名
        /// </summary>
        public string ProxyUsername
        {
            get { return _ProxyUsername; }
            set { _ProxyUsername = value; }
        }
        /// <summary>
        /// 代理密码
        /// </summary>
        public string ProxyPassword
        {
            get { return _ProxyPassword; }
            set { _ProxyPassword = value; }
        }
        /// <summary>
        /// Cookie
        /// </summary>
        public System.Net.CookieCollection CookiePost
        {
            get { return _CookiePost; }
            set { _CookiePost = value; }
        }
        public System.Net.CookieCollection CookieGet
        {
            get { return _CookieGet; }
            set { _CookieGet = value; }
        }
        /// <summary>
        /// 系统默认字符编码
        /// </summary>
        public System.Text.Encoding Encoding
        {
            get { return _Encoding; }
            set { _Encoding = value; }
        }
        /// <summary>
        /// Post参数集合
        /// </summary>
        public List<HttpPostData> PostData
        {
            get { return _PostData; }
            set { _PostData = value; }
        }
        /// <summary>
        /// 是否以multipart形式提交Form
        /// </summary>
        public bool IsMultipart
        {
            get { return _IsMultipart; }
            set { _IsMultipart = value; }
        }
        /// <summary>
        /// Form提交的Boundary
        /// </summary>
        public string Boundary
        {
            get { return _Boundary; }
            set { _Boundary = value; }
        }
        /// <summary>
        /// 是否保持连接状态
        /// </summary>
        public bool KeepAlive
        {
            get { return _KeepAlive; }
            set { _KeepAlive = value; }
        }
        /// <summary>
        /// Post数据字符串
        /// </summary>
        public string PostDataString
        {
            // Builds the body from PostData in list order. Keys are inserted as given and values
            // URL-encoded in Encoding. For example, entries a=1 and b=2 give "a=1&b=2".
            get
            {
                if (_PostData.Count <= 0)
                    return string.Empty;
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                if (!IsMultipart)
                {
                    for (int i = 0; i < _PostData.Count; i++)
                    {
                        if (i == 0)
                            sb.AppendFormat("{0}={1}", _PostData[i].Key, System.Web.HttpUtility.UrlEncode(_PostData[i].Value, Encoding));
                        else
                            sb.AppendFormat("&{0}={1}", _PostData[i].Key, System.Web.HttpUtility.UrlEncode(_PostData[i].Value, Encoding));
                    }
                }
                else
                {
                    for (int i = 0; i < _PostData.Count; i++)
                        sb.AppendFormat("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n", Boundary, _PostData[i].Key, _PostData[i].Value);
                    // Closing delimiter; for example, one field a=1 with boundary X gives
                    // "--X\r\nContent-Disposition: form-data; name=\"a\"\r\n\r\n1\r\n--X--".
                    sb.AppendFormat("--{0}--", Boundary);
                }
                return sb.ToString();
            }
        }
    }
    #region 用于POST和GET数据至指定URL的类
    /// <summary>
    /// HTTP处理器，用于将Post和Get请求指定的URL，并以字符串形式返回响应正文。
    /// </summary>
    class HttpProcessor
    {
        /// <summary>
        /// 使用HttpConfig类配置参数
        /// </summary>
        private HttpConfig _Config;
        /// <summary>
        /// Set to true only when a response body is read; no call resets it to false.
        /// </summary>
        private bool _Success = false;
        /// <summary>
        /// Holds the message of the most recent exception from CreateRequest or Processor; later
        /// successful calls do not clear it.
        /// </summary>
        private string _ErrorCode = "";
        private string _StatusCode = "";
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorCode
        {
            get { return _ErrorCode; }
        }
        /// <summary>
        /// 响应状态码
        /// </summary>
        public string StatusCode
        {
            get { return _StatusCode; }
        }
        /// <summary>
        /// 是否正常响应
        /// </summary>
        public bool Success
        {
            get { return _Success; }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public HttpProcessor()
        {
            _Config = new HttpConfig();
        }
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="config">HttpConfig对象</param>
        public HttpProcessor(HttpConfig config)
        {
            // The config is held by reference, so changes made to it afterwards, as ChargeGame
            // does, shape the next Processor call.
            _Config = config;
        }
        /// <summary>
        /// 创建HttpWebRequest对象
        /// </summary>
        private System.Net.HttpWebRequest CreateRequest()
        {
            System.Net.HttpWebRequest req = null;
            req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(_Config.Url);
            req.Accept = _Config.Accept;
            req.UserAgent = _Config.UserAgent;
            req.Method = _Config.Method;
            // A fresh container per request means cookies do not carry over between calls on their
            // own; only CookiePost is sent, and a container must be set for response cookies to
            // appear in res.Cookies.
            req.CookieContainer = new System.Net.CookieContainer();
            req.Referer = _Config.Referer;
            req.ContentType = _Config.ContentType;
            req.KeepAlive = _Config.KeepAlive;
            if (_Config.IsMultipart)
                req.ContentType += "boundary=" + _Config.Boundary;
            if (_Config.ProxyServer.Length > 0)
            {
                System.Net.WebProxy proxy = new System.Net.WebProxy();
                proxy.Address = new Uri(string.Format("http://{0}:{1}", _Config.ProxyServer, _Config.ProxyPort));
                // Credentials are attached only when both the user name and the password are
                // non-empty.
                if (_Config.ProxyUsername.Length > 0 & _Config.ProxyPassword.Length > 0)
                {
                    proxy.Credentials = new System.Net.NetworkCredential(_Config.ProxyUsername, _Config.ProxyPassword);
                }
                req.Proxy = proxy;
            }
            if (_Config.CookiePost != null)
            {
                Uri callingUrl = new Uri(_Config.Url);
                foreach (System.Net.Cookie c in _Config.CookiePost)
                    c.Domain = callingUrl.Host;
                req.CookieContainer.Add(_Config.CookiePost);
            }
            // 附加Post数据
            if (_Config.PostData != null && _Config.PostData.Count > 0)
            {
                // The body is encoded with the same Encoding used for URL-encoding, and
                // ContentLength is set to its byte count before the request stream is opened.
                byte[] data = _Config.Encoding.GetBytes(_Config.PostDataString);
                req.ContentLength = data.Length;
                System.IO.Stream myRequestStream = null;
                try
                {
                    myRequestStream = req.GetRequestStream();
                    myRequestStream.Write(data, 0, data.Length);
                }
                catch (Exception e)
                {
                    // A failed write is only recorded; the request is still returned and Processor
                    // goes on to call GetResponse on it.
                    _ErrorCode = e.Message;
                }
                finally
                {
                    if (myRequestStream != null)
                    {
                        myRequestStream.Close();
                    }
                }
            }
            return req;
        }
        /// <summary>
        /// 处理器主程序
        /// </summary>
        public string Processor()
        {
            // Builds the request first, which for a POST already writes the body.
            System.Net.HttpWebRequest req = CreateRequest();
            System.Net.HttpWebResponse res = null;
            System.IO.StreamReader sr = null;
            string html = string.Empty;
            try
            {
                // HttpWebRequest throws WebException for error status codes, so those responses
                // reach the catch block and yield an empty string.
                res = (System.Net.HttpWebResponse)req.GetResponse();
                sr = new System.IO.StreamReader(res.GetResponseStream(), _Config.Encoding);
                html = sr.ReadToEnd();
                _Success = true;
            }
            catch (Exception e)
            {
                _ErrorCode = e.Message;
                // On failure StatusCode and CookieGet keep their previous values.
                return "";
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }
            // Stored as the numeric code in text, for example "302".
            _StatusCode = ((int)res.StatusCode).ToString();
            if (_StatusCode == "302")
            {
                // For a redirect the result is the Location header rather than the body.
                html = res.Headers["location"];
            }
            if (res.Cookies.Count > 0)
                _Config.CookieGet = res.Cookies;
            // Removing CR and LF makes the page one line, which ChargeGame's patterns rely on.
            return html.Replace("\r", "").Replace("\n", "");
        }
    }
    #endregion
    /// <summary>
    /// 充值游戏接口
    /// </summary>
    public class PlugInterface
    {
        /// <summary>
        /// Shared by every static call; set by InitPlug.
        /// </summary>
        public static ITLValidateCode g_validateCode = null;

        public static ITLGameChargeMgr g_tlGameChargeMgr = null;

        /// <summary>
        /// Created lazily by CreatePlugUI and reused for later calls.
        /// </summary>
        public static WYChargePlug.WYChargeForm g_WYChargeForm = null;

        public static void InitPlug(ITLValidateCode tlvc,
            ITLGameChargeMgr gcmgr)
        {
            g_validateCode = tlvc;

            g_tlGameChargeMgr = gcmgr;
        }

        /// <summary>
        /// 得到插件名称
        /// </summary>
        public static string GetPlugName()
        {
            return "网易";
        }

        /// <summary>
        /// 得到插件URL地址
        /// </summary>
        public static string GetPlugUrl()
        {
            return "www.163.com";
        }

        /// <summary>
        /// 得到插件作者姓名
        /// </summary>
        public static string GetPlugAuthor()
        {
            return "张三";
        }

        /// <summary>
        /// 得到插件版本号
        /// </summary>
        public static string GetPlugVersion()
        {
            return "2.0.0.0";
        }

        /// <summary>
        /// 得到插件类型
        /// </summary>
        public static int GetPlugType()
        {
            return 1;//在线充值类型
        }

        public static string GetPlugGUID()
        {
            return "{37FE87DC-5959-40A0-8A56-5C7F2004FA22}";
        }

        /// <summary>
        /// 支持的游戏点卡类型
        /// </summary>
        public static string GetPlugSupportCardTypes()
        {
            // The host's charge manager returns -1 for an unknown name, and the type is then
            // registered, so the first call creates it and later calls find it. The ID is returned
            // as decimal text. InitPlug must have run, or g_tlGameChargeMgr is null.
            long lID = g_tlGameChargeMgr.GetCardTypeIdByCardName("网易一卡通");
            if (lID == -1)
            {
                lID = g_tlGameChargeMgr.AddCardType("网易一卡通");
            }
            return lID.ToString();
        }

        public static string GetPlugSupportGames()
        {
            // Entries are separated by \r\n; the first carries a prefix separated by a backslash.
            return "动作类\\百变金刚\r\n新飞飞\r\n天下贰\r\n大话西游系列\r\n梦幻西游\r\n大话外传";
        }

        /// <summary>
        /// 为插件创建UI界面
        /// </summary>
        /// <param name="gameName">插件支持的游戏名称</param>
        /// <returns>插件UI界面的句柄</returns>
        public static IntPtr CreatePlugUI(string gameName, string paramInfo)
        {
            if (g_WYChargeForm == null)
                g_WYChargeForm = new WYChargePlug.WYChargeForm();

            // paramInfo is decoded as Base64, so a value that is not valid Base64 throws
            // FormatException out of this method.
            g_WYChargeForm.SetDefaultValue(paramInfo);

            // Reading Handle creates the native window if needed, so the host gets a handle it can
            // embed.
            return g_WYChargeForm.Handle;
        }

        /// <summary>
        /// 将用户输入的信息串成字符串，在给插件创建的UI上用户输账户，密码，和其他信息（比如区，服等）
        /// </summary>
        /// <param name="gameName">插件支持的游戏名称</param>
        /// <returns>将串成功的字符串</returns>
        public static string SerialCurUserEnterInfo(string gameName)
        {
            if (g_WYChargeForm != null)
            {
                return g_WYChargeForm.SerialUserEnterInfo();
            }

            // Empty before CreatePlugUI has made the form.
            return string.Empty;
        }

        /// <summary>
        /// 得到充值的游戏名称
        /// </summary>
        /// <param name="paramInfo"> 使用SerialCurUserEnterInfo从插件UI上提取出来的信息字符串（不同插件传入的字符串的格式不同）</param>
        /// <returns>充值的游戏名称</returns>
        public static string GetChargeGameName(string paramInfo)
        {
            // Returns a fixed name whatever paramInfo holds.
            return "网易通行证";
        }

        public static string GetChargeOtherDesc(string paramInfo)
        {
            if (g_WYChargeForm != null)
            {
                // Returns the same Base64 string as SerialCurUserEnterInfo; paramInfo is not read.
                return g_WYChargeForm.SerialUserEnterInfo();
            }

            return string.Empty;
        }

        /// <summary>
        /// 验证用户输入的信息有效性
        /// </summary>
        /// <param name="gameName">插件支持的游戏名称</param>
        /// <returns>如果用户输入的信息有效返回空字符串，否则返回提示用户出错的信息字符串</returns>
        public static string UserEnterParamValid(string gameName)
        {
            // The form's text is serialised and then decoded again. With no form, the empty string
            // decodes to an empty account, so the result is the empty-account error.
            string acc = GetAccount(SerialCurUserEnterInfo(gameName));

            if (acc.Trim().Length <= 0)
            {
                return BuildResult(false, "帐号不能为空!");
            }

            // This is GetAccount's marker for a decode failure; an account typed as exactly this
            // text is reported the same way.
            if (acc == "信息传输错误")
            {
                return BuildResult(false, "信息传输错误");
            }

            // A lone "T" means the input is valid.
            return BuildResult(true, string.Empty);
        }

        /// <summary>
        /// 充值游戏。
        /// </summary>
        /// <param name="cardId">充值卡卡号。</param>
        /// <param name="cardPass">充值卡密码。</param>
        /// <param name="cardType">充值卡类型。</param>
        /// <param name="userName">充值的账号。</param>
        /// <param name="otherInfo">其他信息。</param>
        /// <param name="paramInfo">GetChargeOtherDesc 获取的数据。</param>
        /// <returns>以T或F开头的在线充值的调用情况报告字符串。</returns>
        public static string ChargeGame(string cardId, string cardPass,
            long cardType, string userName, string otherInfo, string paramInfo)
        {
            string web_account = userName;
            // Catches the decode-failure marker if the host passes GetAccount's result through as
            // userName.
            if (web_account == "信息传输错误")
            {
                return BuildResult(false, web_account);
            }
            HttpConfig http = new HttpConfig();
            http.Url = @"https://pay.163.com/servlet/controller?operation=dofastfillvalue&from=pcard";
            http.Referer = @"http://pay.163.com/index.jsp";
            http.Method = "POST";
            // The account is posted under two field names, followed by the card number and
            // password, as form-urlencoded text.
            http.PostData.Add(new HttpPostData("ursName", web_account));
            http.PostData.Add(new HttpPostData("userName2", web_account));
            http.PostData.Add(new HttpPostData("cardNo", cardId));
            http.PostData.Add(new HttpPostData("cardPass", cardPass));
            HttpProcessor client = new HttpProcessor(http);
            String chargePage = client.Processor();
            // A request that throws is a failure with its error. Otherwise failure is recognised
            // only by an immediate meta refresh to chargeFail.jsp with a negative errorID, and any
            // other page falls through to the T result.
            if (!client.Success)
                return BuildResult(false, client.ErrorCode);
            if (Regex.IsMatch(chargePage, "<head><META HTTP-EQUIV=REFRESH CONTENT=\"0;URL=http\\:\\/\\/pay\\.163\\.com\\/jsp\\/chargeFail\\.jsp\\?errorID\\=\\-\\d+\"></head>"))
            {
                // The second match pulls out the failure URL, whose errorID is a negative integer.
                string url = Regex.Match(chargePage, "<head><META HTTP-EQUIV=REFRESH CONTENT=\"0;URL=(?<ErrorUrl>http\\:\\/\\/pay\\.163\\.com\\/jsp\\/chargeFail\\.jsp\\?errorID\\=\\-\\d+)\"></head>").Groups["ErrorUrl"].Value;
                // The same client and config are reused: the charge URL becomes the referer, the
                // method becomes GET, and clearing PostData stops CreateRequest from writing a
                // body.
                http.Referer = http.Url;
                http.Url = url;
                http.Method = "GET";
                http.PostData.Clear();
                string html = client.Processor();
                // The error text is whatever precedes the two &nbsp; and the return link inside
                // the h3. If the pattern does not match, or the second request fails and returns
                // "", the result is just "F".
                return "F" + Regex.Match(html, @"\<h3\>(?<ErrorMessage>.+)\&nbsp\;\&nbsp\;\<a href\=""\/servlet\/controller\?operation\=fillvalue""\>\[返回继续充值\]\<\/a\>\<\/h3\>").Groups["ErrorMessage"].Value;
            }
            else return "T" + "未经测试的成功";
        }

        /// <summary>
        /// 根据是否成功充值和其他信息组成信息传输协议字符串
        /// </summary>
        /// <param name="right">是否充值成功</param>
        /// <param name="result">其他信息</param>
        /// <returns>符合传输协议的信息字符串</returns>
        private static string BuildResult(bool right, string result)
        {
            // For example, BuildResult(false, "x") gives "Fx" and BuildResult(true, "") gives "T".
            return string.Format("{0}{1}", right ? "T" : "F", result);
        }

        /// <summary>
        /// 从用户输入的信息字符串中取出帐号
        /// </summary>
        /// <param name="paramInfo">SerialCurUserEnterInfo得到的信息字符串</param>
        /// <returns>帐号，信息无法解码时返回"信息传输错误"</returns>
        private static string GetAccount(string paramInfo)
        {
            string fullEnterInfo = string.Empty;
            try
            {
                // Malformed Base64 throws and returns the marker string; decoding otherwise uses
                // the machine's default code page, matching WYChargeForm.
                fullEnterInfo = Encoding.Default.GetString(Convert.FromBase64String(paramInfo));
            }
            catch
            {
                return "信息传输错误";
            }
            // The capture runs to the end of the line, so "account=abc" gives "abc"; text without
            // "account=" gives an empty string.
            return Regex.Match(fullEnterInfo, @"account=(?<account>.*)").Groups["account"].Value;
        }
    }
}
