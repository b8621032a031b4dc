// Stand-in for UnityHTTP: HTTP.Response, the status and body of a finished request.
using System.Text;

namespace HTTP
{
	public class Response
	{
		public int status;

		readonly byte[] bytes;

		public Response(int status, byte[] bytes)
		{
			this.status = status;
			this.bytes = bytes;
		}

		/// <summary>The body read as UTF-8.</summary>
		public string Text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}
	}
}
