/*
 * Parses command-line options into properties, opens an RDP connection with the given host,
 * credentials and desktop size, and then keeps the process alive. Main passes the arguments to
 * CommandLineApplication, which checks the Required and Range attributes before it calls
 * OnExecute. OnExecute takes the password from the option, or else reads it from an anonymous
 * pipe. It then connects and waits, and exits the process with the server's error code when
 * ErrorInfo fires.
 */
using FreeRDP.Core;
using System.IO;
using System.IO.Pipes;
using System.ComponentModel.DataAnnotations;
using McMaster.Extensions.CommandLineUtils;
using System;
using System.Threading;

namespace FreeRdpClient
{
	class Program
	{
		[Option("--host", "Server host name.", CommandOptionType.SingleValue)]
		[Required]
		public string HostName { get; set; } = null!;

		[Option("--domain", "Domain.", CommandOptionType.SingleValue)]
		public string Domain { get; set; } = null!;

		[Option("--port", "Server port.", CommandOptionType.SingleValue)]
		[Required]
		public int Port { get; set; }

		[Option("-u|--user", "User name.", CommandOptionType.SingleValue)]
		[Required]
		public string UserName { get; set; } = null!;

		[Option("-p|--password", "Password.", CommandOptionType.SingleValue)]
		public string Password { get; set; } = null!;

		[Option("--pipehandle", "Pipe handle.", CommandOptionType.SingleValue)]
		public string PipeHandle { get; set; } = null!;

		/// <summary>
		/// With Range, a width below 800 or a height below 600 fails validation, so OnExecute never
		/// runs.
		/// </summary>
		[Option("-w|--width", "Desktop width.", CommandOptionType.SingleValue)]
		[Required]
		[Range(800, int.MaxValue)]
		public int DesktopWidth { get; set; }

		[Option("-h|--height", "Desktop height.", CommandOptionType.SingleValue)]
		[Required]
		[Range(600, int.MaxValue)]
		public int DesktopHeight { get; set; }

		public void OnExecute()
		{
			using var connection = new RDP();

			// The wait loop below never ends, so this exit is how an interrupted connection ends
			// the process.
			connection.ErrorInfo += (object? sender, ErrorInfoEventArgs args) =>
			{
				Console.WriteLine($"FreeRdpClient: connection interrupted (code {args.ErrorCode}).");
				Environment.Exit((int)args.ErrorCode);
			};

			var connectionSettings = new ConnectionSettings
			{
				DesktopWidth = this.DesktopWidth,
				DesktopHeight = this.DesktopHeight,
			};

			var password = this.GetPassword();

			try
			{
				connection.Connect(this.HostName, this.Domain, this.UserName, password, this.Port, connectionSettings);
			}
			catch (Exception ex)
			{
				Console.WriteLine($"FreeRDPClient: exception {ex}");
				throw ex;
			}

			// Handles a Connect call that returns without throwing but leaves Connected false.
			if (connection.Connected)
			{
				Console.WriteLine($"FreeRdpClient: connected to {this.HostName}.");
			}
			else
			{
				Console.WriteLine("FreeRdpClient: connection failure...");
				throw new InvalidOperationException($"Could not connect to {this.HostName}.");
			}

			// Loop indefinitely to keep the connection running.
			while (true)
			{
				// The using declaration disposes the connection only when OnExecute returns, so
				// looping here keeps it open.
				Thread.Sleep(100);
			}
		}

		private string GetPassword()
		{
			// A password given on the command line wins over the pipe.
			if (!string.IsNullOrEmpty(this.Password))
			{
				return this.Password;
			}

			if (!string.IsNullOrEmpty(this.PipeHandle))
			{
				using var pipeClient = new AnonymousPipeClientStream(PipeDirection.In, this.PipeHandle);
				using var reader = new BinaryReader(pipeClient);

				// ReadString expects a length-prefixed string, as written by
				// BinaryWriter.Write(string).
				return reader.ReadString();
			}

			throw new InvalidOperationException("Either password or pipe handle must be specified.");
		}

		static int Main(string[] args) => CommandLineApplication.Execute<Program>(args);
	}
}
