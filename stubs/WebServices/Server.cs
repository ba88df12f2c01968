// Stand-in for the game's web services: log in, scores with replays, challenges, replays, catalogue (kept in memory).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;

namespace WebServices
{
	public class Server
	{
		class Entry
		{
			public int score;
			public byte[] replay;
		}

		HttpListener listener;
		Thread thread;
		readonly object sync = new object();
		readonly string worldXmlPath;
		readonly string catalogXmlPath;
		Stockage.WorldDefinition world;
		byte[] catalogue;

		// session token -> user id
		readonly Dictionary<string, int> sessions = new Dictionary<string, int>();
		// level name -> (user id -> best score and its replay)
		readonly SortedDictionary<string, Dictionary<int, Entry>> scores = new SortedDictionary<string, Dictionary<int, Entry>>(StringComparer.Ordinal);

		public int Port { get; private set; }

		public Server(int port, string worldXmlPath = null, string catalogXmlPath = null)
		{
			Port = port;
			string res = Path.Combine(AppContext.BaseDirectory, "Resources");
			this.worldXmlPath = worldXmlPath ?? Path.Combine(res, "world.xml");
			this.catalogXmlPath = catalogXmlPath ?? Path.Combine(res, "catalog.xml");
		}

		public void Start()
		{
			world = Storage.XmlStorage.Deserialize<Stockage.WorldDefinition>(File.ReadAllText(worldXmlPath));
			catalogue = BuildCatalogue();
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
			listener.Start();
			thread = new Thread(Loop);
			thread.IsBackground = true;
			thread.Name = "WebServices";
			thread.Start();
		}

		public void Stop()
		{
			if (listener == null)
				return;
			listener.Close();
			thread.Join();
			listener = null;
		}

		// The catalogue file as Catalogue.load() reads it, made by the game's own import_xml()
		// and save() with the data path pointed at a private folder; null when there is no catalog.xml.
		byte[] BuildCatalogue()
		{
			if (!File.Exists(catalogXmlPath))
			{
				Console.Error.WriteLine("web services: no catalogue at " + catalogXmlPath);
				return null;
			}
			string dir = Path.Combine(Path.GetTempPath(), "webservices-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			string old = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
			try
			{
				File.Copy(catalogXmlPath, Path.Combine(dir, "catalog.xml"));
				Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
				Catalogue.Catalogue.import_xml().save();
				return File.ReadAllBytes(Catalogue.Catalogue.Filename);
			}
			finally
			{
				Environment.SetEnvironmentVariable("GAME_DATA_PATH", old);
				Directory.Delete(dir, true);
			}
		}

		void Loop()
		{
			while (true)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = listener.GetContext();
				}
				catch (HttpListenerException)
				{
					return; // closed by Stop()
				}
				catch (ObjectDisposedException)
				{
					return;
				}
				try
				{
					Handle(ctx);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("web services: " + e);
					try
					{
						ctx.Response.StatusCode = 500;
						ctx.Response.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		void Handle(HttpListenerContext ctx)
		{
			HttpListenerRequest req = ctx.Request;
			string path = req.Url.AbsolutePath;
			byte[] body;
			using (MemoryStream ms = new MemoryStream())
			{
				req.InputStream.CopyTo(ms);
				body = ms.ToArray();
			}
			Dictionary<string, byte[]> form = Form.Parse(req.ContentType, body);
			foreach (string key in req.QueryString.AllKeys)
			{
				if (key != null && !form.ContainsKey(key))
					form[key] = Encoding.UTF8.GetBytes(req.QueryString[key]);
			}
			Console.WriteLine("web services: " + req.HttpMethod + " " + path);

			string[] parts = path.Trim('/').Split('/');
			byte[] answer = null;
			string type = "text/xml; charset=utf-8";
			lock (sync)
			{
				if (path == "/user/auth/" || path == "/user/auth")
					answer = Xml(Auth(form));
				else if (path == "/score/add/" || path == "/score/add")
					answer = Xml(AddScore(form));
				else if (path == "/challenge/findByFriends/" || path == "/challenge/findByFriends")
					answer = Xml(FindByFriends(form));
				else if (parts.Length == 4 && parts[0] == "replay" && parts[1] == "get")
				{
					answer = GetReplay(parts[2], parts[3]);
					type = "application/octet-stream";
				}
				else if (path == "/catalogue/getDb/catalog")
				{
					answer = catalogue;
					type = "application/octet-stream";
				}
			}

			HttpListenerResponse resp = ctx.Response;
			if (answer == null)
			{
				resp.StatusCode = 404;
				answer = Encoding.UTF8.GetBytes("not found");
				type = "text/plain";
			}
			resp.ContentType = type;
			resp.ContentLength64 = answer.Length;
			resp.OutputStream.Write(answer, 0, answer.Length);
			resp.Close();
		}

		static byte[] Xml(string inner)
		{
			return Encoding.UTF8.GetBytes("<response>" + inner + "</response>");
		}

		static string Field(Dictionary<string, byte[]> form, string name)
		{
			byte[] v;
			return form.TryGetValue(name, out v) ? Encoding.UTF8.GetString(v) : null;
		}

		string Auth(Dictionary<string, byte[]> form)
		{
			int id;
			if (!int.TryParse(Field(form, "id"), out id) || id <= 0)
				return "<auth>0</auth><error>invalid user</error>";
			string token = Guid.NewGuid().ToString("N");
			sessions[token] = id;
			return "<auth>1</auth><sess>" + token + "</sess>";
		}

		bool User(Dictionary<string, byte[]> form, out int user)
		{
			user = 0;
			string sess = Field(form, "sess");
			return sess != null && sessions.TryGetValue(sess, out user);
		}

		string AddScore(Dictionary<string, byte[]> form)
		{
			int user, score;
			if (!User(form, out user))
				return "<error>unknown session</error>";
			string level = Field(form, "level");
			if (string.IsNullOrEmpty(level) || !int.TryParse(Field(form, "score"), out score))
				return "<error>invalid score</error>";
			Dictionary<int, Entry> users;
			if (!scores.TryGetValue(level, out users))
			{
				users = new Dictionary<int, Entry>();
				scores[level] = users;
			}
			Entry mine;
			if (!users.TryGetValue(user, out mine) || score > mine.score)
			{
				byte[] replay;
				form.TryGetValue("replay", out replay);
				mine = new Entry { score = score, replay = replay };
				users[user] = mine;
			}
			int rank = 1;
			foreach (KeyValuePair<int, Entry> kv in users)
			{
				if (kv.Key != user && kv.Value.score > mine.score)
					rank++;
			}
			return "<rank>" + rank + "</rank>";
		}

		bool IsRace(string level)
		{
			string[] ss = level.Split('_');
			int u, l;
			if (ss.Length != 2 || !int.TryParse(ss[0], out u) || !int.TryParse(ss[1], out l))
				return false;
			u--;
			l--;
			if (world == null || world.universes == null || u < 0 || u >= world.universes.Length)
				return false;
			Stockage.LevelDefinition[] levels = world.universes[u].levels;
			return levels != null && l >= 0 && l < levels.Length && levels[l].type == Stockage.LevelType.race;
		}

		string FindByFriends(Dictionary<string, byte[]> form)
		{
			int user;
			if (!User(form, out user))
				return "<error>unknown session</error>";
			List<int> friends = new List<int>();
			string list = Field(form, "friends");
			if (list != null)
			{
				foreach (string s in list.Split(','))
				{
					int f;
					if (int.TryParse(s.Trim(), out f))
						friends.Add(f);
				}
			}
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, Dictionary<int, Entry>> lv in scores)
			{
				if (!IsRace(lv.Key))
					continue;
				int friend = -1, stranger = -1;
				foreach (KeyValuePair<int, Entry> kv in lv.Value)
				{
					if (friends.Contains(kv.Key))
					{
						if (friend < 0 || kv.Value.score > lv.Value[friend].score)
							friend = kv.Key;
					}
					else if (kv.Key != user)
					{
						if (stranger < 0 || kv.Value.score > lv.Value[stranger].score)
							stranger = kv.Key;
					}
				}
				if (friend >= 0)
					Challenge(sb, lv.Key, friend, lv.Value[friend].score, 1);
				if (stranger >= 0)
					Challenge(sb, lv.Key, stranger, lv.Value[stranger].score, 0);
			}
			return sb.ToString();
		}

		static void Challenge(StringBuilder sb, string level, int user, int score, int friend)
		{
			sb.Append("<challenge><level_name>").Append(SecurityElement.Escape(level)).Append("</level_name><user>").Append(user)
				.Append("</user><score>").Append(score).Append("</score><friend>").Append(friend).Append("</friend></challenge>");
		}

		byte[] GetReplay(string level, string user)
		{
			Dictionary<int, Entry> users;
			Entry e;
			int id;
			if (!int.TryParse(user, out id) || !scores.TryGetValue(level, out users) || !users.TryGetValue(id, out e))
				return null;
			return e.replay;
		}
	}

	// Form bodies as WWWForm sends them: application/x-www-form-urlencoded or multipart/form-data.
	static class Form
	{
		public static Dictionary<string, byte[]> Parse(string contentType, byte[] body)
		{
			Dictionary<string, byte[]> form = new Dictionary<string, byte[]>();
			if (contentType == null || body.Length == 0)
				return form;
			if (contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
			{
				string boundary = Param(contentType, "boundary");
				if (boundary != null)
					Multipart(form, body, Encoding.ASCII.GetBytes("--" + boundary));
			}
			else
			{
				foreach (string pair in Encoding.ASCII.GetString(body).Split('&'))
				{
					if (pair.Length == 0)
						continue;
					int eq = pair.IndexOf('=');
					string k = eq < 0 ? pair : pair.Substring(0, eq);
					string v = eq < 0 ? "" : pair.Substring(eq + 1);
					form[Unescape(k)] = Encoding.UTF8.GetBytes(Unescape(v));
				}
			}
			return form;
		}

		static string Unescape(string s)
		{
			return Uri.UnescapeDataString(s.Replace('+', ' '));
		}

		// value of name=value or name="value" in a header line
		static string Param(string header, string name)
		{
			foreach (string p in header.Split(';'))
			{
				string t = p.Trim();
				if (t.StartsWith(name + "=", StringComparison.OrdinalIgnoreCase))
					return t.Substring(name.Length + 1).Trim('"');
			}
			return null;
		}

		static void Multipart(Dictionary<string, byte[]> form, byte[] body, byte[] delim)
		{
			int pos = Find(body, delim, 0);
			while (pos >= 0)
			{
				int start = pos + delim.Length;
				// "--" after the delimiter closes the body
				if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-')
					return;
				int headEnd = Find(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
				if (headEnd < 0)
					return;
				int next = Find(body, delim, headEnd + 4);
				if (next < 0)
					return;
				int end = next;
				if (end >= 2 && body[end - 2] == '\r' && body[end - 1] == '\n')
					end -= 2;
				string name = null;
				foreach (string line in Encoding.UTF8.GetString(body, start, headEnd - start).Split('\n'))
				{
					if (line.TrimStart().StartsWith("Content-Disposition", StringComparison.OrdinalIgnoreCase))
						name = Param(line.Trim(), "name");
				}
				if (name != null)
				{
					byte[] data = new byte[Math.Max(0, end - (headEnd + 4))];
					Array.Copy(body, headEnd + 4, data, 0, data.Length);
					form[name] = data;
				}
				pos = next;
			}
		}

		static int Find(byte[] hay, byte[] needle, int from)
		{
			for (int i = from; i <= hay.Length - needle.Length; i++)
			{
				int j = 0;
				while (j < needle.Length && hay[i + j] == needle[j])
					j++;
				if (j == needle.Length)
					return i;
			}
			return -1;
		}
	}
}
