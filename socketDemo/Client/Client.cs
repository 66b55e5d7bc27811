/*
 * Description:
 * ============
 *   This client connects to a server which retrieves the current
 *   date/time value from the machine running the server program,
 *   returns it to the client which displays the result before
 *   terminating.
 *
 *   While not very useful, it demonstrates basic client operations
 *   using System.Net.Sockets:
 *     - use TcpClient class to connect to a given IP address and port
 *     - using NetworkStream class to send and receive data
 *
 *   To use this program
 *   - start the server then the client (or vice versa)
 */
using System;
namespace socketDemo
{
  ///////////////////////////////////////////////////////////////////////
  // client class

  class Client
  {
    [STAThread]
    public static void Main(string[] args)
    {
      Console.Write("\n  Demonstrating Basic TCPClient Operation ");
      Console.Write("\n =========================================\n");

      System.Net.Sockets.TcpClient tcpClient = 
              new System.Net.Sockets.TcpClient();

      // Holds one whole reply: the server sends 19 ASCII bytes ("MM/dd/yyyy HH:mm:ss"), which fits
      // in 32.
      Byte[] data = new Byte[32];
      String server;
      System.IO.Stream ns;
      int bytes;
      String str;

      if(args.Length != 1)
      {
        Console.WriteLine("\n  Server name needed in command line\n\n");
        return;
      }
      server = args[0];   // extract server's name

      try
      {
        // check that we can get server via Dns

        if(System.Net.Dns.GetHostByName(server) == null)
        {
          Console.WriteLine("\n  Cannot find server: {0}\n\n",server);
          return;
        }

        // Port 2048 must match the port the servers listen on.
        tcpClient.Connect(server, 2048);
        ns = tcpClient.GetStream();
        // A single Read returns what has arrived so far, up to 32 bytes. It returns 0 if the
        // server closes without sending.
        bytes = ns.Read(data, 0, data.Length);
        // Decode only the bytes read, not the whole buffer.
        str = System.Text.Encoding.ASCII.GetString(data, 0, bytes);

        Console.WriteLine("\n  Received {0} bytes",bytes);
        Console.WriteLine("  Current date and time is: {0}",str);
        tcpClient.Close();
      }
      catch(System.Net.Sockets.SocketException e)
      {
        Console.WriteLine(e.Message);
      }
      Console.WriteLine("\n\n  Press Return to exit");
      // Returns at once if standard input is closed, so the process then exits.
      Console.Read();
    }
  }
}
