// Stand-in for the game's server: an HttpListener on localhost that answers the client's commands (GameState holds the data).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using BradaNo.SwapDrop.Web.Contracts;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GameServer
{
	/// <summary>
	/// POST /&lt;CommandTypeName&gt; with the command's JSON; the answer is 200 with the response DTO's JSON ({} for a plain
	/// DtoBase) or 500 with an ErrorDto. Port: first argument, else SWAPDROP_SERVER_PORT, else 5080. Requests are served
	/// one at a time, so the state needs no locks.
	/// </summary>
	public static class Program
	{
		/// <summary>As the client's JsonFx stand-in writes and reads: enums by name, dates in UTC.</summary>
		static readonly JsonSerializerSettings Json = new JsonSerializerSettings { Converters = { new StringEnumConverter() }, DateTimeZoneHandling = DateTimeZoneHandling.Utc };

		public static void Main(string[] args)
		{
			string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SWAPDROP_SERVER_PORT");
			if (string.IsNullOrEmpty(port))
				port = "5080";
			Dictionary<string, Type> commandTypes = DtoBase.GetKnownTypes().ToDictionary(t => t.Name);
			GameState state = new GameState();
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://localhost:" + port + "/");
			listener.Start();
			Console.WriteLine("Game server stand-in listening on http://localhost:" + port + "/");
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				string name = context.Request.Url.AbsolutePath.Trim('/');
				object reply;
				try
				{
					Type type;
					if (context.Request.HttpMethod != "POST" || !commandTypes.TryGetValue(name, out type))
						throw new GameState.Refusal("Unknown command: " + context.Request.HttpMethod + " /" + name);
					string json = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
					DtoBase command = (DtoBase)(JsonConvert.DeserializeObject(json, type, Json) ?? Activator.CreateInstance(type));
					reply = state.Handle(command);
					context.Response.StatusCode = 200;
				}
				catch (Exception e)
				{
					reply = new ErrorDto { ErrorMessage = e.Message };
					context.Response.StatusCode = 500;
				}
				Console.WriteLine(context.Request.HttpMethod + " /" + name + " -> " + context.Response.StatusCode + (reply is ErrorDto ? " " + ((ErrorDto)reply).ErrorMessage : ""));
				byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply, Json));
				try
				{
					context.Response.ContentType = "application/json";
					context.Response.ContentLength64 = body.Length;
					context.Response.OutputStream.Write(body, 0, body.Length);
					context.Response.Close();
				}
				catch (Exception e)
				{
					// The client gave up waiting (its timeout) and closed the connection.
					Console.WriteLine("Answer to /" + name + " not delivered: " + e.Message);
				}
			}
		}
	}
}
