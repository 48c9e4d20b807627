/*
 * Keeps one WebSocket client link to the address fixed by Link. Open connects synchronously, calls
 * onOpened and starts a background thread that receives while the socket is open. That thread
 * joins message fragments into whole texts for onMessageReceived and calls onClosed when it ends.
 * priSync guards replacing the socket and its cancellation source, so a new Open cancels and
 * disposes the previous ones. Failures in Open, Send, Close and receiving go to onException
 * instead of being thrown.
 */
using System;
using System.Net.WebSockets;
using System.Text;
using System.Threading;

namespace SOLNOTEC.Support
{
	//
	//  A WebSocket client that reports opening, closing and text messages through callbacks
	//
	public class CPLLCWS : IDisposable
	{

		#region Variables


		private readonly object priSync = new object();
		private Uri priUri;
		private ClientWebSocket priSocket;
		private CancellationTokenSource priCancel;


		#endregion Variables

		#region Delegates


		public Action<string> onConsole;
		public Action<string, Exception> onException;
		public Action onOpened;
		public Action onClosed;
		public Action<string> onMessageReceived;


		#endregion Delegates

		#region Methods


		//
		//  Take the address to open; false when it is not a ws:// or wss:// address
		//
		public bool Link( string url )
		{
			onConsole?.Invoke( "CPLLCWS.Link " + url );
			// A scheme starting with "ws" accepts both ws and wss. An http address is refused and
			// the earlier address is kept.
			if( !Uri.TryCreate( url, UriKind.Absolute, out var uri ) || !uri.Scheme.StartsWith( "ws" ) )
				return false;
			priUri = uri;
			return true;
		}

		//
		//  Connect, then receive on a thread of its own until the link closes
		//
		public void Open()
		{
			onConsole?.Invoke( "CPLLCWS.Open " + priUri );
			ClientWebSocket socket;
			CancellationTokenSource cancel;
			lock( priSync )
			{
				// Without an address, or while a socket is open, Open does nothing.
				if( priUri == null || Connected )
					return;
				priCancel?.Cancel();
				priSocket?.Dispose();
				socket = priSocket = new ClientWebSocket();
				cancel = priCancel = new CancellationTokenSource();
			}
			try
			{
				// The socket and token are held in locals, so the receiving thread keeps this
				// socket even when a later Open replaces priSocket.
				socket.ConnectAsync( priUri, cancel.Token ).GetAwaiter().GetResult();
			} catch( Exception e ) { onException?.Invoke( "CPLLCWS.Open", e ); return; }
			onOpened?.Invoke();
			new Thread( () => receive( socket, cancel.Token ) ) { IsBackground = true }.Start();
		}

		void receive( ClientWebSocket socket, CancellationToken cancel )
		{
			var buffer = new byte[8192];
			var text = new StringBuilder();
			try
			{
				while( socket.State == WebSocketState.Open )
				{
					var result = socket.ReceiveAsync( new ArraySegment<byte>( buffer ), cancel ).GetAwaiter().GetResult();
					if( result.MessageType == WebSocketMessageType.Close )
						break;
					text.Append( Encoding.UTF8.GetString( buffer, 0, result.Count ) );
					// Partial frames are collected until EndOfMessage, so a message longer than
					// the 8192-byte buffer still arrives as one string.
					if( !result.EndOfMessage )
						continue;
					onMessageReceived?.Invoke( text.ToString() );
					text.Clear();
				}
			} catch( Exception e ) { if( !cancel.IsCancellationRequested ) onException?.Invoke( "CPLLCWS.receive", e ); }
			// Runs once per receive loop, whether the loop ended on a close frame, a state change
			// or an exception. An exception after cancellation is not reported.
			onClosed?.Invoke();
		}

		public void Send( string message )
		{
			onConsole?.Invoke( "CPLLCWS.Send " + message );
			try
			{
				priSocket?.SendAsync( new ArraySegment<byte>( Encoding.UTF8.GetBytes( message ) ), WebSocketMessageType.Text, true, CancellationToken.None ).GetAwaiter().GetResult();
			} catch( Exception e ) { onException?.Invoke( "CPLLCWS.Send", e ); }
		}

		//
		//  Close the link; with wait, the close handshake is awaited
		//
		public void Close( bool wait )
		{
			onConsole?.Invoke( "CPLLCWS.Close" );
			ClientWebSocket socket;
			lock( priSync )
				socket = priSocket;
			try
			{
				if( socket != null && socket.State == WebSocketState.Open )
				{
					// Only the output side is closed here, and the receive loop ends when the
					// peer's close frame arrives or the token is cancelled.
					var closing = socket.CloseOutputAsync( WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None );
					if( wait )
						closing.GetAwaiter().GetResult();
				}
			} catch( Exception e ) { onException?.Invoke( "CPLLCWS.Close", e ); }
			// Cancelling ends a pending receive, and the receive loop then skips onException
			// because cancellation was requested.
			priCancel?.Cancel();
		}

		public void Dispose()
		{
			onConsole?.Invoke( "CPLLCWS.Dispose" );
			Close( false );
			lock( priSync )
			{
				priSocket?.Dispose();
				priSocket = null;
			}
		}


		#endregion Methods

		#region Properties


		/// <summary>
		/// False before the first Open and after Dispose, because the socket is then null.
		/// </summary>
		public bool Connected { get { return priSocket?.State == WebSocketState.Open; } }


		#endregion Properties


	}

}
