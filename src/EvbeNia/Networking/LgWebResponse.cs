/*
 * Holds a received response's status, message, body text and cookie string, all read-only after
 * construction. ID is set separately through SetID and stays 0 until then.
 */
namespace EvbeNia.Networking{
	public class LgWebResponse {

		#region Properties
		public string http_status { get; private set; }
		public string http_message { get; private set; }
		public string Text { get; private set; }
		public int ID {get; private set;}
		public string SetCookies {get; private set;}
		
		#endregion

		public LgWebResponse(string status, string message, string body, string cookie){
			this.http_message = message;
			this.http_status = status;
			this.Text = body;
			this.SetCookies = cookie;
		}
		public void SetID(int id) { ID = id; }
	}
}
