/*
 * A TCP server accepts clients on port 2048 and gives each accepted socket its own thread. Each
 * thread sends the current date and time as ASCII text once a second, twenty times. It then sends
 * "Quit", waits until the socket is readable and closes it. The accept loop never exits on its
 * own, and only an address-in-use socket error gets a message.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Globalization;

namespace socketDemo
{
  class threadProc
  {
    /// <summary>
    /// Owned from construction; proc closes it when done.
    /// </summary>
    private Socket _sock = null;
    public threadProc(Socket sock)
    {
      _sock = sock;
    }
    public void proc()
    {
      try
      {
        for (int i = 0; i < 20; ++i)
        {
          DateTime now = DateTime.Now;
          String str = now.ToShortDateString() + " " + now.ToLongTimeString();
          System.Byte[] sendBytes = Encoding.ASCII.GetBytes(str.ToCharArray());
          _sock.Send(sendBytes, sendBytes.Length, SocketFlags.None);
          Console.Write("\n  Sent {0}", str);
          System.Threading.Thread.Sleep(1000);
        }
        String stopStr = "Quit";
        System.Byte[] sendByte = Encoding.ASCII.GetBytes(stopStr.ToCharArray());
        _sock.Send(sendByte, sendByte.Length, SocketFlags.None);
        // Waits, checking every 100 ms, until the client sends data or closes after "Quit", so the
        // socket is not closed first.
        while (!_sock.Poll(0, SelectMode.SelectRead))
        {
          System.Threading.Thread.Sleep(100);
        }
      }
      catch (Exception e)
      {
        Console.Write("\n\n  {0}\n\n", e.Message);
      }
      // Reached after normal completion and after a caught error alike, so the socket is always
      // closed.
      _sock.Close();
    }
  }
  class mtServer
  {
    [STAThread]
    public static void Main()
    {
      Console.Write("\n  Demonstrating Multi-Threaded TCPServer Operation ");
      Console.Write("\n ==================================================\n");
      System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

      int port = 2048;

      try
      {
        TcpListener listener = new TcpListener(port);
        listener.Start();
        Console.WriteLine("  Waiting for clients to connect");
        Console.WriteLine("  Press Ctrl+c to Quit...");

        while (true)
        {
          // Blocks until a client connects, then hands it to a new thread so the loop can accept
          // again.
          Socket sock = listener.AcceptSocket();
          Console.Write("\n  Connecting to client: {0}", sock.RemoteEndPoint.ToString());
          threadProc proc = new threadProc(sock);
          Thread t = new Thread(proc.proc);
          t.Start();
        }
      }
      catch (SocketException err)
      {
        if (err.SocketErrorCode == SocketError.AddressAlreadyInUse)
        {
          Console.WriteLine("\n  Connection to this port failed.");
          Console.WriteLine("\n  Another server is listening on this port.\n\n");
        }
      }
    }
  }
}
