/*
 * A console TCP client takes a server name from the command line, connects on port 2048 and reads
 * short ASCII messages, printing each as the server's date and time. It stops when the server
 * closes, sends exactly "Quit", or a read throws, then waits for Return before exiting.
 */
using System;
using System.Net.Sockets;
using System.Text;

namespace socketDemo {
    class Client {
        [STAThread]
        public static void Main(string[] args) {
            Console.Write("\n  Demonstrating TCPClient Operation ");
            Console.Write("\n ===================================\n");

            TcpClient socket = new TcpClient();
            // Each read takes at most 32 bytes, so a longer message arrives in pieces printed as
            // separate lines.
            Byte[] read = new Byte[32];
            String server;
            NetworkStream stream;
            int count;
            string str;
            if (args.Length != 1) {
                System.Console.WriteLine("\n  A server name is needed in command line\n\n");
                return;
            }
            server = args[0];

            try {
                if (System.Net.Dns.GetHostByName(server) == null) {
                    System.Console.WriteLine("\n  Cannot find server: {0}\n\n", server);
                    return;
                }
                // Connect to server
                socket.Connect(server, 2048);
                stream = socket.GetStream();
                while (true) 
                {
                    try
                    {
                        // Read from server and process result

                        count = stream.Read(read, 0, read.Length);
                        // Zero bytes read means the server closed the connection.
                        if (count == 0)
                        {
                            break;
                        }
                        str = Encoding.ASCII.GetString(read);
                        // The buffer still holds bytes from earlier reads, so the string is cut to
                        // count characters; with count 4 only the first four remain, letting
                        // "Quit" match.
                        str = str.Remove(count, str.Length - count);
                        // The match succeeds only when "Quit" arrives alone in a single read.
                        if (str == "Quit")
                        {
                            System.Console.Write("\n  Quitting");
                            break;
                        }
                        Console.WriteLine("  Server date and time is: {0}", str);
                    }
                    catch (Exception ex)
                    {
                        System.Console.Write("\n  {0}\n\n", ex.Message);
                        break;
                    }
                }
                socket.Close();
            }
            catch (SocketException socketException) {
                Console.WriteLine("\n  {0}\n\n", socketException.Message);
            }

            Console.WriteLine("\n\n  Press Return to exit");
            Console.Read();
        }
    }
}
