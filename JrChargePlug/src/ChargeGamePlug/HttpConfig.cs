/*
 * Holds the settings for one HTTP request and renders its form fields as a request body.
 * HttpPostData is one key/value pair, and HttpConfig keeps an ordered list of them with the
 * headers, target URL, optional proxy, text encoding and two cookie collections. PostDataString
 * joins the list either as URL-encoded form text or as multipart form-data parts split by
 * Boundary. HttpProcessor reads the whole object to build its request and writes any cookies it
 * receives back into CookieGet, so the caller must copy them into CookiePost to send them again.
 */
using System.Net;
using System.Text;
using System.Web;
using System.Collections.Generic;
namespace ChargeGamePlug{
	/// <summary>
	/// One form field; key and value are both stored as given, and any encoding happens only when
	/// PostDataString builds the body.
	/// </summary>
	public class HttpPostData{
		private string _Key;
		private string _Value;

		public string Key{
			get{return _Key;}
			set{_Key=value;}
		}

		public string Value{
			get{return _Value;}
			set{_Value=value;}
		}

		public HttpPostData(){}

		public HttpPostData(string key,string value){
			this.Key=key;
			this.Value=value;
		}
	}

	public class HttpConfig{
		private string _Accept="*/*";
		private string _UserAgent="Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.1.4322)";
		private string _ContentType="application/x-www-form-urlencoded";
		private string _Method="GET";
		private string _Url="";
		private string _Referer="";
		private string _ProxyServer="";
		private string _ProxyPort="";
		private string _ProxyUsername="";
		private string _ProxyPassword="";

		/// <summary>
		/// False by default, so the body is URL-encoded; Boundary stays null until a caller sets
		/// it.
		/// </summary>
		private bool _IsMultipart;
		private string _Boundary;

		private bool _KeepAlive;

		/// <summary>
		/// CookiePost is sent with the next request, while CookieGet is only ever filled from a
		/// response.
		/// </summary>
		private CookieCollection _CookiePost;
		private CookieCollection _CookieGet;
		
		/// <summary>
		/// Used both to turn the body into bytes and to decode the response text; on .NET Framework
		/// the default is the system code page.
		/// </summary>
		private Encoding _Encoding = Encoding.Default;

		private List<HttpPostData> _PostData=new List<HttpPostData>();

		public string Accept{
			get{return _Accept;}
			set{_Accept=value;}
		}

		public string UserAgent{
			get{return _UserAgent;}
			set{_UserAgent=value;}
		}

		public string Method{
			get{return _Method;}
			set{_Method=value;}
		}

		public string ContentType{
			get{return _ContentType;}
			set{_ContentType=value;}
		}

		public string Url{
			get{return _Url;}
			set{_Url=value;}
		}

		public string Referer{
			get{return _Referer;}
			set{_Referer=value;}
		}

		public string ProxyServer{
			get{return _ProxyServer;}
			set{_ProxyServer=value;}
		}

		public string ProxyPort{
			get{return _ProxyPort;}
			set{_ProxyPort=value;}
		}

		public string ProxyUsername{
			get{return _ProxyUsername;}
			set{_ProxyUsername=value;}
		}

		public string ProxyPassword{
			get{return _ProxyPassword;}
			set{_ProxyPassword=value;}
		}

		public CookieCollection CookiePost{
			get{return _CookiePost;}
			set{_CookiePost=value;}
		}

		public CookieCollection CookieGet{
			get{return _CookieGet;}
			set{_CookieGet=value;}
		}

		public Encoding Encoding{
			get{return _Encoding;}
			set{_Encoding=value;}
		}

		public List<HttpPostData> PostData{
			get{return _PostData;}
			set{_PostData=value;}
		}

		public bool IsMultipart{
			get{return _IsMultipart;}
			set{_IsMultipart=value;}
		}

		public string Boundary{
			get{return _Boundary;}
			set{_Boundary=value;}
		}

		public bool KeepAlive{
			get{return _KeepAlive;}
			set{_KeepAlive=value;}
		}

		/// <summary>
		/// Returns an empty string when there are no fields. Form example: (a,"x y") and (b,"1")
		/// give "a=x+y&amp;b=1", with values URL-encoded and keys left raw. Multipart example:
		/// Boundary "B" and (a,"1") give "--B\r\nContent-Disposition: form-data;
		/// name=\"a\"\r\n\r\n1\r\n--B--", with values left raw.
		/// </summary>
		public string PostDataString{
			get{
				if(_PostData.Count<=0){
					return string.Empty;
				}

				StringBuilder sb=new StringBuilder();
				if(!IsMultipart){
					for(int i=0;i<_PostData.Count;i++){
						if(i==0){
							sb.AppendFormat("{0}={1}",_PostData[i].Key,HttpUtility.UrlEncode(_PostData[i].Value));
						}else{
							sb.AppendFormat("&{0}={1}",_PostData[i].Key,HttpUtility.UrlEncode(_PostData[i].Value));
						}
					}
				}else{
					for(int i=0;i<_PostData.Count;i++){
						sb.AppendFormat("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n",Boundary,_PostData[i].Key,_PostData[i].Value);
					}
					sb.AppendFormat("--{0}--",Boundary);
				}
				return sb.ToString();
			}
		}
	}
}
