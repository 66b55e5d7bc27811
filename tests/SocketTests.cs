/*
 * Tests that launch each built program through dotnet as a child process and check its captured
 * text output. Start redirects the streams, Run waits for the exit and requires exit code 0, and
 * Server blocks until the ready banner is printed. Each test that starts a server kills it in
 * finally, which frees the port for the next test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

// Runs the four programs as a user does; all share port 2048, so the tests stay in this one class.
public class SocketTests
{
  static Process Start(string program, string args = "")
  {
    var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, program + ".dll") + " " + args)
      { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
    Process p = Process.Start(info);
    // Closing standard input at once means any console read in the program sees end of input
    // instead of blocking the test.
    p.StandardInput.Close();
    return p;
  }

  static string Run(string program, string args = "")
  {
    Process p = Start(program, args);
    // Standard output is read to its end first, then standard error is appended.
    string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
    p.WaitForExit();
    Assert.Equal(0, p.ExitCode);
    return output;
  }

  static Process Server(string program)
  {
    Process p = Start(program);
    // Lines are discarded until the banner appears, so clients start only after it.
    while (!p.StandardOutput.ReadLine().Contains("Press Ctrl+c to Quit")) { }
    return p;
  }

  /// <summary>
  /// Matches two digits, slash, two digits, slash, four digits, a space, then hh:mm:ss.
  /// </summary>
  const string Stamp = @"\d\d/\d\d/\d{4} \d\d:\d\d:\d\d";

  [Fact]
  public void ClientReadsDateTimeFromTCPServer()
  {
    Process server = Server("TCPServer");
    try
    {
      for (int i = 0; i < 2; ++i)
      {
        string output = Run("Client", "localhost");
        Assert.Contains("Received 19 bytes", output);
        Assert.Matches("Current date and time is: " + Stamp, output);
        // A zero linger time makes Close send a reset, so the second Client run checks that the
        // server survives ten aborted connections.
        for (int reset = 0; reset < 10; ++reset)
        {
          var client = new TcpClient("localhost", 2048) { LingerState = new LingerOption(true, 0) };
          client.Close();
        }
      }
    }
    finally { server.Kill(); server.WaitForExit(); }
  }

  [Fact]
  public void ClientQuitsPrintTwentyDateTimesFromMtServer()
  {
    Process server = Server("mtServer");
    try
    {
      Process[] clients = { Start("ClientQuit", "localhost"), Start("ClientQuit", "localhost") };
      // The five-second receive timeout makes a stalled read throw rather than hang the test.
      var raw = new TcpClient("localhost", 2048) { ReceiveTimeout = 5000 };
      foreach (Process client in clients)
      {
        string output = client.StandardOutput.ReadToEnd();
        // Exactly twenty stamp lines must appear, each ending with a newline.
        Assert.Equal(20, Regex.Matches(output, "Server date and time is: " + Stamp + "\n").Count);
        Assert.EndsWith("Quitting\n\n  Press Return to exit\n", output);
      }
      string text = "";
      byte[] buffer = new byte[400];
      int count;
      // Chunks are appended until the text ends with "Quit" or Receive returns 0 because the peer
      // closed.
      while (!text.EndsWith("Quit") && (count = raw.Client.Receive(buffer)) > 0)
        text += Encoding.ASCII.GetString(buffer, 0, count);
      raw.Client.Shutdown(SocketShutdown.Send);
      Assert.Equal(0, raw.Client.Receive(buffer));  // the server closes its end once the client has closed
    }
    finally { server.Kill(); server.WaitForExit(); }
  }

  [Fact]
  public void ClientsReportMissingServerNameAndSocketError()
  {
    Assert.Contains("Server name needed in command line", Run("Client"));
    Assert.Contains("A server name is needed in command line", Run("ClientQuit"));
    // No server is running here, yet Run still requires exit code 0 after the refusal.
    string output = Run("Client", "localhost");
    Assert.Contains("Connection refused", output);
    Assert.Contains("Press Return to exit", output);
  }

  [Fact]
  public void SecondServerReportsPortInUse()
  {
    Process server = Server("TCPServer");
    try
    {
      Assert.Contains("Another server is listening on this port.", Run("TCPServer"));
      Assert.Contains("Another server is listening on this port.", Run("mtServer"));
    }
    finally { server.Kill(); server.WaitForExit(); }
  }

  [Fact]
  public void ClientsEndCleanlyOnUnknownServer()
  {
    foreach (string program in new[] { "Client", "ClientQuit" })
    {
      // A name under the .invalid top-level domain never resolves, which exercises the lookup
      // failure path.
      string output = Run(program, "nosuchhost.invalid");
      Assert.Contains("Press Return to exit", output);
      Assert.DoesNotContain("Unhandled exception", output);
    }
  }
}
