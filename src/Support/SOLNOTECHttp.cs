/*
 * Sends GET and POST requests with text bodies through one HttpClient and returns the response
 * text. Link sets the base address, timeout and default content type that later requests use. Each
 * send clears and then refills Answered, Status, Succeeded and NoAnswerReason, so they describe
 * only the last request. Exceptions are caught, and a null return means there was no answer or the
 * address was invalid.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace SOLNOTEC.Support
{
	//
	//  GET and POST of text against one base address over HttpClient
	//
	public class SOLNOTECHttp : IDisposable
	{

		#region Variables


		private readonly HttpClient priClient;
		private Uri priBase;
		private string priContentType = "application/json";
		private bool priAnswered = default( bool );
		private int priStatus = default( int );
		private bool priSucceeded = default( bool );
		private string priNoAnswerReason = string.Empty;


		#endregion Variables

		#region Delegates


		public Action<string> onConsole;
		public Action<string, Exception> onException;


		#endregion Delegates

		#region Constructors


		public SOLNOTECHttp( bool useProxy, bool acceptAnyCertificate )
		{
			var handler = new HttpClientHandler { UseProxy = useProxy };
			if( acceptAnyCertificate )
				handler.ServerCertificateCustomValidationCallback = ( m, c, ch, e ) => true;
			priClient = new HttpClient( handler );
		}


		#endregion Constructors

		#region Methods


		//
		//  Set the base address that relative urls are taken from, the timeout and the content type
		//
		public void Link( string url, int timeoutSeconds, string contentType )
		{
			onConsole?.Invoke( $"SOLNOTECHttp.Link {url} {timeoutSeconds}" );
			// A url that does not parse leaves priBase null, and later urls must then be absolute.
			Uri.TryCreate( url, UriKind.Absolute, out priBase );
			// The timeout is at least one second, so zero or a negative count becomes 1.
			priClient.Timeout = TimeSpan.FromSeconds( Math.Max( 1, timeoutSeconds ) );
			priContentType = contentType;
		}

		//
		//  GET, tried up to the given number of times until something answers
		//
		public string getString( string url, int attempts )
		{
			string result = null;
			// Example: attempts 3 sends up to three GETs and stops at the first that gets any
			// response, even an error status. Zero or less still sends once, and the last
			// attempt's text is returned.
			for( int i = 0; i < Math.Max( 1, attempts ); i++ )
			{
				result = send( HttpMethod.Get, url, null, null, null );
				if( Answered )
					break;
			}
			return result;
		}

		public string postString( string url, string body, IDictionary<string, string> headers, string contentType )
		{
			return send( HttpMethod.Post, url, body, headers, contentType );
		}

		string send( HttpMethod method, string url, string body, IDictionary<string, string> headers, string contentType )
		{
			onConsole?.Invoke( $"SOLNOTECHttp.{method} {url}" );
			priAnswered = false;
			priStatus = 0;
			priSucceeded = false;
			priNoAnswerReason = string.Empty;
			try
			{
				Uri target;
				// Relative urls resolve against priBase when it is set. The scheme must start with
				// "http", so http and https pass, while other schemes get a reason and no request.
				if( !( priBase != null ? Uri.TryCreate( priBase, url, out target ) : Uri.TryCreate( url, UriKind.Absolute, out target ) ) || !target.Scheme.StartsWith( "http" ) )
				{
					priNoAnswerReason = "invalid address " + url;
					return null;
				}
				using( var request = new HttpRequestMessage( method, target ) )
				{
					if( body != null )
						request.Content = new StringContent( body, Encoding.UTF8, contentType ?? priContentType );
					foreach( var header in headers ?? new Dictionary<string, string>() )
						request.Headers.TryAddWithoutValidation( header.Key, header.Value );
					using( var response = priClient.Send( request ) )
					{
						// Any response counts as an answer, so an error status leaves Answered
						// true with Succeeded false.
						priAnswered = true;
						priStatus = (int)response.StatusCode;
						priSucceeded = response.IsSuccessStatusCode;
						return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
					}
				}
			} catch( Exception e ) { priNoAnswerReason = e.Message; }
			return null;
		}

		public void Dispose()
		{
			onConsole?.Invoke( "SOLNOTECHttp.Dispose" );
			priClient.Dispose();
		}


		#endregion Methods

		#region Properties


		public bool Answered { get { return priAnswered; } }
		public int Status { get { return priStatus; } }
		public bool Succeeded { get { return priSucceeded; } }
		public string NoAnswerReason { get { return priNoAnswerReason; } }


		#endregion Properties


	}

}
