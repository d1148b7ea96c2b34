/*
 * Sends one HTTP request described by an HttpConfig and returns the reply as single-line text or
 * as an image. CreateRequest copies headers, proxy and cookies into a new request and writes the
 * body. Processor and GetImage each call it and then read the response. Both record the status
 * code and the last error message, and both write received cookies back into the shared config.
 * None of the state fields are cleared at the start of a call, so a reused instance keeps values
 * from earlier calls.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;

namespace ChargeGamePlug{
	internal class HttpProcessor{
		private HttpConfig _Config;
		/// <summary>
		/// Processor sets this false when reading the body fails, but a failing GetImage leaves it
		/// unchanged.
		/// </summary>
		private bool _Success=false;
		private string _ErrorCode="";
		private string _StatusCode="";

		/// <summary>
		/// 错误信息
		/// </summary>
		public string ErrorCode{
			get{return _ErrorCode;}
		}

		/// <summary>
		/// http状态码
		/// </summary>
		public string StatusCode{
			get{return _StatusCode;}
		}

		/// <summary>
		/// 请求是否成功
		/// </summary>
		public bool Success{
			get{return _Success;}
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		public HttpProcessor(){
			_Config=new HttpConfig();
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="config">请求配置</param>
		public HttpProcessor(HttpConfig config){
			_Config=config;
		}

		/// <summary>
		/// 创建请求
		/// </summary>
		/// <returns></returns>
		private HttpWebRequest CreateRequest(){
			HttpWebRequest req=null;
			req=(HttpWebRequest)WebRequest.Create(_Config.Url);

			req.Accept=_Config.Accept;
			req.UserAgent=_Config.UserAgent;
			req.Method=_Config.Method;
			req.CookieContainer=new CookieContainer();
			req.Referer=_Config.Referer;
			req.ContentType=_Config.ContentType;
			req.KeepAlive=_Config.KeepAlive;

			if(_Config.IsMultipart){
				req.ContentType+="boundary="+_Config.Boundary;
			}
			
			//设置代理
			if(_Config.ProxyServer.Length>0){
				WebProxy proxy=new WebProxy();
				proxy.Address=new Uri(string.Format("http://{0}:{1}",_Config.ProxyServer,_Config.ProxyPort));
				if(_Config.ProxyUsername.Length>0 & _Config.ProxyPassword.Length>0){
					proxy.Credentials=new NetworkCredential(_Config.ProxyUsername,_Config.ProxyPassword);
				}
				req.Proxy=proxy;
			}
			
			//附加cookie
			if(_Config.CookiePost!=null){

				Uri uri=new Uri(_Config.Url);

				// The caller's Cookie objects have their Domain overwritten with the request host,
				// so the container accepts them for this URL.
				foreach(Cookie cookie in _Config.CookiePost){
					cookie.Domain=uri.Host;
				}
				req.CookieContainer.Add(_Config.CookiePost);
			}

			//附加post数据
			if(_Config.PostData!=null && _Config.PostData.Count>0){

				// ContentLength is the byte count in the config encoding, which can differ from
				// the string length for multibyte text. A failed write is recorded in _ErrorCode,
				// but the request is still returned.
				byte[] data=_Config.Encoding.GetBytes(_Config.PostDataString);
				req.ContentLength=data.Length;

				Stream s=null;
				try{
					s=req.GetRequestStream();
					s.Write(data,0,data.Length);
				}catch(Exception ex){
					_ErrorCode=ex.Message;
				}finally{
					if(s!=null){
						s.Close();
					}
				}
			}
			

			return req;
		}

		/// <summary>
		/// 取内容
		/// </summary>
		/// <returns></returns>
		public string Processor(){
			HttpWebRequest req=CreateRequest();
				
			HttpWebResponse response=null;
			StreamReader sr=null;
			string str=string.Empty;

			// An error status throws a WebException that still carries the response, so error
			// pages are read like normal replies. Only a failure with no response at all returns
			// an empty string.
			try{
				response=(HttpWebResponse)req.GetResponse();
			}catch(WebException webEx){
				response=(HttpWebResponse)webEx.Response;
				_ErrorCode=webEx.Message;
				if(response==null){
					return string.Empty;
				}
			}
			try{

				sr=new StreamReader(response.GetResponseStream(),_Config.Encoding);
				str=sr.ReadToEnd();
				_Success=true;
			}catch(Exception ex){
				_Success=false;
				_ErrorCode=ex.Message;
			}finally{
				if(sr!=null){
					sr.Close();
				}
			}

			_StatusCode=((int)response.StatusCode).ToString();

			if(_StatusCode=="302"){
				str=response.Headers["location"];
			}

			// CookieGet is replaced only when the response sets cookies; otherwise it keeps its
			// earlier value.
			if(response.Cookies.Count>0){
				_Config.CookieGet=response.Cookies;
			}

			return str.Replace("\r","").Replace("\n","");
		}

		/// <summary>
		/// 图片
		/// </summary>
		/// <returns></returns>
		public Image GetImage(){
			// Unlike Processor, any exception here, including an error status, returns null
			// without setting a status code.
			HttpWebRequest req=CreateRequest();

			HttpWebResponse response=null;
			Image img;
			try{
				response=(HttpWebResponse)req.GetResponse();
				img=Image.FromStream(response.GetResponseStream());
				_Success=true;
			}catch(Exception ex){
				_ErrorCode=ex.Message;
				return null;
			}finally{

			}

			_StatusCode=((int)response.StatusCode).ToString();
			if(response.Cookies.Count>0){
				_Config.CookieGet=response.Cookies;
			}

			return img;
		}
	}
}
