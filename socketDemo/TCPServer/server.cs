/*
 * Runs a TCP server that sends each connecting client the current local date and time as ASCII
 * text, then closes that connection. It loops until the process is stopped.
 */
using System;
using System.Text;
using System.Threading;
using System.Net.Sockets;

namespace socketDemo
{
  class Server {
    [STAThread]
    public static void Main() {

      Console.Write("\n  Demonstrating Basic TCPServer Operation ");
      Console.Write("\n =========================================\n");
      DateTime now;
      Encoding ASCII = Encoding.ASCII;
      string dateString;
      // Invariant culture fixes the date and time format, so the sent text doesn't depend on the
      // machine's regional settings.
      Thread.CurrentThread.CurrentCulture = 
        System.Globalization.CultureInfo.InvariantCulture;

      TcpListener listen;
      Socket soc;
      byte[] b;
      try {
        listen = new TcpListener(2048);
        listen.Start();

        Console.WriteLine("  Waiting for clients to connect");
        Console.WriteLine("  Press Ctrl+c to Quit...");

        while(true) {
          soc = listen.AcceptSocket();
          now = DateTime.Now;
          dateString = now.ToShortDateString()+" "+now.ToLongTimeString();
          b = ASCII.GetBytes(dateString.ToCharArray());
          try {
            // Each client gets one message. If the send fails, the socket is still closed and the
            // error is printed, so the accept loop keeps serving.
            soc.Send(b,b.Length,SocketFlags.None);
            soc.Close();
            Console.WriteLine("\n  Sent {0}",dateString);
          }
          catch(SocketException ex) {
            soc.Close();
            Console.WriteLine("\n  {0}",ex.Message);
          }
        }
      }
      catch(SocketException ex) {
        // Only an address-in-use error is reported; any other socket error from Start or
        // AcceptSocket ends Main without a message.
        if(ex.SocketErrorCode == SocketError.AddressAlreadyInUse) {
          Console.WriteLine("\n  Connection to this port failed.");
          Console.WriteLine("\n  Another server is listening on this port.\n\n");
        }
      }
    }
  }
}
