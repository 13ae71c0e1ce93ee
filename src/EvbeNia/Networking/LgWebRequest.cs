/*
 * Holds a request's URL, parameter dictionary and HTTP method, keeping the method both as the
 * LgHttpMethods enum and as upper-case text. Each constructor fills in one of those forms from the
 * other.
 */
using System;
using System.Collections.Generic;

namespace EvbeNia.Networking{
	public class LgWebRequest : LgBaseClass {
		
		public string url;
		public LgHttpMethods http_method;
		public Dictionary<string, object> parameters; //to send to the server
		public string str_http_method;

		public LgWebRequest(string url, string method, Dictionary<string, object> envelope) {
			{
				// Upper-casing lets "post" or "Post" match. A null method throws here.
				method = method.ToUpper();
				switch (method)
				{
				case "GET":
					http_method = LgHttpMethods.GET;
					break;
				case "POST":
					http_method = LgHttpMethods.POST;
					break;
				case "PUT":
					http_method = LgHttpMethods.PUT;
					break;
				case "DELETE":
					http_method = LgHttpMethods.DELETE;
					break;
				// On an unrecognized method, http_method keeps its default enum value, but
				// str_http_method still stores the upper-cased text.
				default:
					DebugAssert (false, "Invalid method passed into the WebRequest: " + method);
					break;
				}
				
				this.url = url;
				this.parameters = envelope;
				this.str_http_method = method;
			}
		}

		public LgWebRequest(string url, LgHttpMethods method, Dictionary<string, object> envelope) {
			this.url = url;
			this.parameters = envelope;
			this.http_method = method;
			// Fills the text form so both forms name the same method.
			switch (method)
			{
			case LgHttpMethods.DELETE:
				this.str_http_method = "DELETE";
				break;
			case LgHttpMethods.GET:
				this.str_http_method = "GET";
				break;
			case LgHttpMethods.POST:
				this.str_http_method = "POST";
				break;
			case LgHttpMethods.PUT:
				this.str_http_method = "PUT";
				break;
			default:
				DebugAssert (false, "Bad enum passed into the WebRequest: " + method.ToString());
				break;
			}
		}
	}
}
