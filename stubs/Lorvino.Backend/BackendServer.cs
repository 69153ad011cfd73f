// Stand-in for the Lorvino web services (the real servers cannot be reached here): a small HTTP server on 127.0.0.1
// that keeps everything in memory and answers the requests of the program's service clients. It returns only what was
// stored or what follows from the request; its sign-in accepts a registered email with its password, and its licence
// answer always refuses (every licence is expired). Paths outside api/ form a plain file store (PUT/POST keep a body,
// GET returns it): templates, fonts, media files, and the addresses the program forwards (host as first segment).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Lorvino.Backend
{
    public class BackendServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly object gate = new object();
        private readonly Dictionary<string, User> users = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        private readonly Dictionary<string, Lorvino> lorvinos = new Dictionary<string, Lorvino>();
        private readonly Dictionary<string, JObject> links = new Dictionary<string, JObject>();
        private readonly Dictionary<string, JObject> uploads = new Dictionary<string, JObject>();
        private readonly Dictionary<string, JObject> conversions = new Dictionary<string, JObject>();
        private readonly Dictionary<string, StoredFile> files = new Dictionary<string, StoredFile>();

        /// <param name="port">0 for a free port.</param>
        public BackendServer(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }

            BaseUrl = new Uri($"http://127.0.0.1:{port}/");
            listener.Prefixes.Add(BaseUrl.ToString());
        }

        public Uri BaseUrl { get; }

        public void Start()
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await listener.GetContextAsync();
                    }
                    catch (Exception) when (!listener.IsListening)
                    {
                        return;
                    }

                    _ = Task.Run(() => Answer(context));
                }
            });
        }

        public void Stop()
        {
            if (listener.IsListening)
            {
                listener.Stop();
            }
        }

        public void Dispose()
        {
            Stop();
            listener.Close();
        }

        private void Answer(HttpListenerContext context)
        {
            Reply reply;
            try
            {
                var request = context.Request;
                byte[] body;
                using (var buffer = new MemoryStream())
                {
                    request.InputStream.CopyTo(buffer);
                    body = buffer.ToArray();
                }

                var path = Uri.UnescapeDataString(request.Url.AbsolutePath).Trim('/');
                lock (gate)
                {
                    reply = path.StartsWith("api/")
                        ? Api(request, path.Substring(4).Split('/'), body)
                        : Files(request.HttpMethod, path, body, request.ContentType, request.Headers["If-None-Match"]);
                }
            }
            catch (Exception)
            {
                // A request the stand-in cannot read (bad JSON, base64, multipart or path).
                reply = Status(400);
            }

            var response = context.Response;
            response.StatusCode = reply.Status;
            if (reply.ETag != null)
            {
                response.Headers["ETag"] = reply.ETag;
            }

            if (reply.Body != null && reply.Status != 304)
            {
                response.ContentType = reply.ContentType;
                response.ContentLength64 = reply.Body.Length;
                response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
            }

            response.Close();
        }

        private Reply Files(string method, string path, byte[] body, string contentType, string ifNoneMatch)
        {
            switch (method)
            {
                case "GET":
                    if (!files.TryGetValue(path, out var file))
                    {
                        return Status(404);
                    }

                    var etag = "\"" + Hex(MD5.Create().ComputeHash(file.Body)) + "\"";
                    return new Reply { Status = ifNoneMatch == etag ? 304 : 200, Body = file.Body, ContentType = file.ContentType, ETag = etag };
                case "PUT":
                case "POST":
                    files[path] = new StoredFile { Body = body, ContentType = contentType ?? "application/octet-stream" };
                    return new Reply { Status = 200, Body = body, ContentType = files[path].ContentType };
                case "DELETE":
                    return Status(files.Remove(path) ? 204 : 404);
                default:
                    return Status(405);
            }
        }

        private Reply Api(HttpListenerRequest request, string[] route, byte[] body)
        {
            var method = request.HttpMethod;
            var json = body.Length > 0 && (request.ContentType ?? "").StartsWith("application/json") ? JObject.Parse(Encoding.UTF8.GetString(body)) : new JObject();
            var resource = route[0];
            if (resource == "users" && method == "POST")
            {
                return Register(json);
            }

            if (resource == "sessions" && route.Length == 1 && method == "POST")
            {
                return users.TryGetValue((string)json["Email"] ?? "", out var known) && known.Password == (string)json["Password"]
                    ? Json(NewSession(known))
                    : Status(401);
            }

            var auth = request.Headers["Authorization"] ?? "";
            if (!auth.StartsWith("Bearer ") || !sessions.TryGetValue(auth.Substring(7), out var session))
            {
                return Status(401);
            }

            if (resource == "sessions")
            {
                sessions.Remove(auth.Substring(7));
                return method == "POST" ? Json(NewSession(session.User)) : Status(204);
            }

            if (method != "GET" && request.Headers["X-CSRF-Token"] != session.Csrf)
            {
                return Status(403);
            }

            var user = session.User;
            switch (resource)
            {
                case "account":
                    return Json(Account(user));
                case "contacts":
                    return Json(new JObject { ["Contacts"] = new JArray(users.Values.Where(other => other != user).OrderBy(other => other.Id)
                        .Select(other => new JObject { ["Email"] = other.Email, ["Name"] = other.Name })) });
                case "settings" when method == "GET":
                    return Json(user.Settings);
                case "settings":
                    user.Settings[route[1]] = user.Settings[route[1]] as JObject ?? new JObject();
                    user.Settings[route[1]][route[2]] = json["Value"];
                    return Status(204);
                case "lorvinos":
                    return Lorvinos(method, route, json, body, user);
                case "links":
                    return Link(method, route[1], json, user);
                case "media":
                    return Media(method, route, body, request.ContentType, json, user);
                case "conversions":
                    return Conversion(route, body);
                default:
                    return Status(404);
            }
        }

        private Reply Register(JObject json)
        {
            var email = (string)json["Email"];
            if (string.IsNullOrEmpty(email) || users.ContainsKey(email))
            {
                return Status(409);
            }

            var user = new User
            {
                Id = users.Count + 1, Email = email, Password = (string)json["Password"], FirstName = (string)json["FirstName"],
                LastName = (string)json["LastName"], RegisteredAt = DateTime.UtcNow
            };
            users[email] = user;
            return Json(new JObject { ["UserId"] = user.Id }, 201);
        }

        private JObject NewSession(User user)
        {
            var session = new Session { User = user, Csrf = NewId() };
            var token = NewId();
            sessions[token] = session;
            return new JObject { ["SessionToken"] = token, ["CsrfToken"] = session.Csrf };
        }

        /// <summary>
        /// Every licence ended when the account was registered: the licence answer always refuses.
        /// </summary>
        private static JObject Account(User user)
        {
            JObject Expired(string name) => new JObject
            {
                ["IsEnabled"] = true, ["IsExpired"] = true, ["IsInTrial"] = false, ["IsSingleUser"] = true, ["LicenseName"] = name,
                ["ValidUntil"] = ToBudapestTime(user.RegisteredAt).ToString("yyyy-MM-ddTHH:mm:ss"), ["Features"] = new JObject()
            };

            return new JObject
            {
                ["UserId"] = user.Id, ["Email"] = user.Email, ["FirstName"] = user.FirstName, ["IsEdu"] = false, ["IsAutoRenewal"] = false,
                ["Pitch"] = Expired("Pitch"), ["Core"] = Expired("Core")
            };
        }

        private Reply Lorvinos(string method, string[] route, JObject json, byte[] body, User user)
        {
            if (route.Length == 1)
            {
                if (method == "GET")
                {
                    return Json(new JArray(lorvinos.Values.Where(item => item.RoleOf(user) != null).Select(item => new JObject
                    {
                        ["Oid"] = item.Oid, ["OwnerId"] = item.Owner.Id, ["Title"] = item.Title, ["Schema"] = item.Schema, ["Privacy"] = item.Privacy,
                        ["CanEdit"] = item.RoleOf(user) == "owner" || item.RoleOf(user) == "editor", ["PitchHash"] = Hash(item.Xml),
                        ["ModifiedAt"] = ToBudapestTime(item.ModifiedAt).ToString("yyyy-MM-ddTHH:mm:ss")
                    })));
                }

                if (method != "POST")
                {
                    return Status(405);
                }

                var created = new Lorvino
                {
                    Oid = NewId().Substring(0, 12), Owner = user, Title = (string)json["Title"], Schema = (string)json["SchemaVersion"],
                    Privacy = (string)json["Privacy"] ?? "public", ModifiedAt = DateTime.UtcNow
                };
                lorvinos[created.Oid] = created;
                return Json(new JObject { ["Oid"] = created.Oid, ["Privacy"] = created.Privacy, ["PreviewUrls"] = null });
            }

            if (!lorvinos.TryGetValue(route[1], out var lorvino) || lorvino.RoleOf(user) == null)
            {
                return Status(404);
            }

            var role = lorvino.RoleOf(user);
            var canEdit = role == "owner" || role == "editor";
            switch (route.Length == 2 ? method : route[2])
            {
                case "DELETE":
                    return role == "owner" && lorvinos.Remove(lorvino.Oid) ? Status(204) : Status(403);
                case "PATCH" when canEdit:
                    lorvino.Title = json["Title"] != null ? (string)json["Title"] : lorvino.Title;
                    lorvino.Privacy = (string)json["Privacy"] ?? lorvino.Privacy;
                    return Status(204);
                case "xml" when method == "GET":
                    return lorvino.Xml == null ? Status(404) : new Reply { Status = 200, Body = Encoding.UTF8.GetBytes(lorvino.Xml), ContentType = "text/xml; charset=utf-8" };
                case "xml" when canEdit:
                    lorvino.Store(Inflate(Convert.FromBase64String((string)json["CompressedXml"])));
                    return Json(new JObject { ["Version"] = lorvino.Version, ["Hash"] = Hash(lorvino.Xml) });
                case "previews" when method == "GET":
                    return lorvino.Previews.TryGetValue(route[3], out var image) ? new Reply { Status = 200, Body = image, ContentType = "image/png" } : Status(404);
                case "previews" when canEdit:
                    foreach (var field in Form(body))
                    {
                        lorvino.Previews[field.Key] = Convert.FromBase64String(field.Value);
                    }

                    return Status(204);
                case "coedit" when canEdit:
                    return Json(Coedit(lorvino, (string)json["LorvinoXml"], (string)json["SyncInfo"]));
                case "collaborators":
                    return Collaborators(method, route, json, lorvino, user);
                case "links" when method == "GET":
                    return Json(new JArray(links.Values.Where(link => (string)link["Oid"] == lorvino.Oid)
                        .Select(link => new JObject(link.Properties().Where(p => p.Name != "Oid")))));
                case "links" when canEdit:
                    var id = NewId().Substring(0, 10);
                    links[id] = new JObject
                    {
                        ["LinkId"] = id, ["Oid"] = lorvino.Oid, ["Name"] = json["Name"], ["VisibleOnAnalytics"] = json["VisibleOnAnalytics"],
                        ["ViewerIdentificationRequired"] = json["ViewerIdentificationRequired"], ["CreatedAt"] = DateTime.UtcNow.ToString("o")
                    };
                    return Json(new JObject { ["LinkId"] = id }, 201);
                default:
                    return Status(canEdit ? 404 : 403);
            }
        }

        /// <summary>
        /// The upload is merged when it was made on the server's latest copy (its SyncInfo is the
        /// server's) or the server has none yet; otherwise the server's copy comes back unmerged.
        /// </summary>
        private static JObject Coedit(Lorvino lorvino, string xml, string syncInfo)
        {
            var merged = lorvino.Xml == null || (syncInfo != null && syncInfo == lorvino.SyncInfo);
            if (merged)
            {
                lorvino.Store(xml);
            }

            return new JObject { ["IsSuccessful"] = merged, ["LorvinoXml"] = lorvino.Xml, ["Hash"] = Hash(lorvino.Xml), ["SyncInfo"] = lorvino.SyncInfo };
        }

        /// <summary>
        /// Each person's rights follow from their role (owner and editor: all; commenter: comment and view; viewer: view). One
        /// may invite to a role one holds the right of, remove anyone with the right to edit, and always remove oneself.
        /// </summary>
        private Reply Collaborators(string method, string[] route, JObject json, Lorvino lorvino, User user)
        {
            bool May(User person, string right) => lorvino.RoleOf(person) is string role &&
                (role == "owner" || role == "editor" || role == right || right == "viewer");
            if (method == "GET")
            {
                return Json(new JArray(new[] { lorvino.Owner }.Concat(lorvino.Roles.Keys.Select(email => users[email])).Select(person => new JObject
                {
                    ["Email"] = person.Email, ["FirstName"] = person.FirstName, ["LastName"] = person.LastName, ["Name"] = person.Name,
                    ["IsOwner"] = person == lorvino.Owner, ["IsCurrentUser"] = person == user,
                    ["CanView"] = May(person, "viewer"), ["CanEdit"] = May(person, "editor"), ["CanComment"] = May(person, "commenter")
                })));
            }

            if (method == "DELETE")
            {
                var known = users.TryGetValue(route[3], out var removed);
                return !May(user, "editor") && removed != user ? Status(403) : Status(known && lorvino.Roles.Remove(removed.Email) ? 204 : 404);
            }

            if (!May(user, (string)json["Role"] ?? ""))
            {
                return Status(403);
            }

            if (!users.TryGetValue((string)json["Email"] ?? "", out var invited))
            {
                return Json(new JObject { ["Result"] = "UserNotLorvinoUser" });
            }

            if ((string)json["Role"] == "commenter")
            {
                return Json(new JObject { ["Result"] = "NoProPermission" }); // inviting commenters is licensed; every licence has expired
            }

            if (invited != lorvino.Owner)
            {
                lorvino.Roles[invited.Email] = (string)json["Role"];
            }

            return Json(new JObject
            {
                ["Result"] = "Success",
                ["AddedCollaborator"] = new JObject { ["FirstName"] = invited.FirstName, ["LastName"] = invited.LastName, ["Name"] = invited.Name }
            });
        }

        private Reply Link(string method, string id, JObject json, User user)
        {
            if (!links.TryGetValue(id, out var link) || !lorvinos.TryGetValue((string)link["Oid"], out var lorvino) ||
                !(lorvino.RoleOf(user) == "owner" || lorvino.RoleOf(user) == "editor"))
            {
                return Status(404);
            }

            if (method == "DELETE")
            {
                links.Remove(id);
                return Status(204);
            }

            foreach (var name in new[] { "Name", "VisibleOnAnalytics", "ViewerIdentificationRequired" })
            {
                link[name] = json[name];
            }

            return Status(204);
        }

        /// <summary>
        /// Initialize → token; PUT the file (multipart) → its location in the file store; finalize
        /// → the media entry.
        /// </summary>
        private Reply Media(string method, string[] route, byte[] body, string contentType, JObject json, User user)
        {
            if (route.Length == 2)
            {
                var token = NewId();
                json["Owner"] = user.Email;
                uploads[token] = json;
                return Json(new JObject { ["Token"] = token });
            }

            if (!uploads.TryGetValue(route[2], out var upload) || (string)upload["Owner"] != user.Email)
            {
                return Status(404);
            }

            if (method == "PUT")
            {
                var path = $"files/media/{route[2]}/{(string)upload["Name"]}";
                files[path] = new StoredFile { Body = FilePart(body, contentType), ContentType = (string)upload["MimeType"] ?? "application/octet-stream" };
                upload["Location"] = new Uri(BaseUrl, string.Join("/", path.Split('/').Select(Uri.EscapeDataString))).ToString();
                return Json(new JObject { ["Location"] = upload["Location"] });
            }

            if (upload["Location"] == null)
            {
                return Status(409);
            }

            var result = new JObject { ["media_id"] = route[2], ["media_url"] = upload["Location"], ["mime"] = upload["MimeType"] };
            if ((bool?)upload["IsConversionNeeded"] == true)
            {
                result["ConversionToken"] = new JObject { ["Token"] = NewConversionToken("start", upload["Location"]) };
            }

            return Json(result);
        }

        /// <summary>
        /// The stand-in cannot render documents: a conversion hands back its source as the one
        /// converted page (and as the PDF), and fails when no source was given.
        /// </summary>
        private Reply Conversion(string[] route, byte[] body)
        {
            if (route[1] == "tokens")
            {
                return Json(new JObject { ["Token"] = NewConversionToken("start", null) });
            }

            if (!conversions.TryGetValue(route[2], out var step) || (string)step["Step"] != route[1])
            {
                return Status(404);
            }

            if (route[1] != "status")
            {
                conversions.Remove(route[2]); // the editor polls the status until its download of the result ends
            }

            switch (route[1])
            {
                case "start":
                    var source = Form(body).Where(field => field.Key == "source").Select(field => field.Value).FirstOrDefault() ?? (string)step["Source"];
                    return Json(new JObject { ["ConversionStatusToken"] = new JObject { ["Token"] = NewConversionToken("status", source) } });
                case "status":
                    var finished = (string)step["Source"] != null;
                    var status = new JObject { ["Status"] = finished ? "FINISHED" : "FAILED" };
                    if (finished)
                    {
                        status["Results"] = new JArray(new JObject { ["media_url"] = step["Source"], ["pdf"] = step["Source"], ["slides"] = new JArray(step["Source"]) });
                        status["ConversionFinishedToken"] = new JObject { ["Token"] = NewConversionToken("finish", step["Source"]) };
                    }

                    return Json(status);
                default:
                    return Json(new JObject { ["MediaEntries"] = new JArray(new JObject { ["media_url"] = step["Source"] }) });
            }
        }

        private string NewConversionToken(string step, JToken source)
        {
            var token = NewId();
            conversions[token] = new JObject { ["Step"] = step, ["Source"] = source };
            return token;
        }

        /// <summary>
        /// The first file part of a multipart/form-data body.
        /// </summary>
        private static byte[] FilePart(byte[] body, string contentType)
        {
            var boundary = Encoding.ASCII.GetBytes("\r\n--" + contentType.Split(new[] { "boundary=" }, StringSplitOptions.None)[1].Trim('"'));
            var start = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), 0) + 4;
            var end = IndexOf(body, boundary, start);
            if (start < 4 || end < 0)
            {
                throw new InvalidDataException("not multipart");
            }

            return body.Skip(start).Take(end - start).ToArray();
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (var i = from; i <= data.Length - pattern.Length; i++)
            {
                var j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                {
                    j++;
                }

                if (j == pattern.Length)
                {
                    return i;
                }
            }

            return -1;
        }

        private static IEnumerable<KeyValuePair<string, string>> Form(byte[] body)
        {
            return Encoding.ASCII.GetString(body).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .Select(pair => new KeyValuePair<string, string>(WebUtility.UrlDecode(pair[0]), WebUtility.UrlDecode(pair.Length > 1 ? pair[1] : "")));
        }

        /// <summary>
        /// zlib: a two-byte header, deflate data and a checksum the deflate reader ignores.
        /// </summary>
        private static string Inflate(byte[] zlib)
        {
            using (var deflate = new DeflateStream(new MemoryStream(zlib, 2, zlib.Length - 2), CompressionMode.Decompress))
            using (var reader = new StreamReader(deflate, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static string Hash(string text)
        {
            return text == null ? null : Hex(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(text)));
        }

        private static string Hex(byte[] data)
        {
            return BitConverter.ToString(data).Replace("-", "").ToLowerInvariant();
        }

        private static string NewId()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// The backend writes its times in Budapest local time.
        /// </summary>
        private static DateTime ToBudapestTime(DateTime utc)
        {
            foreach (var id in new[] { "Europe/Budapest", "Central Europe Standard Time" })
            {
                try
                {
                    return TimeZoneInfo.ConvertTimeFromUtc(utc, TimeZoneInfo.FindSystemTimeZoneById(id));
                }
                catch (Exception)
                {
                }
            }

            return utc.AddHours(1);
        }

        private static Reply Json(JToken body, int status = 200)
        {
            return new Reply { Status = status, Body = Encoding.UTF8.GetBytes(body.ToString(Formatting.None)), ContentType = "application/json; charset=utf-8" };
        }

        private static Reply Status(int status)
        {
            return new Reply { Status = status };
        }

        private class Reply
        {
            public int Status;
            public byte[] Body;
            public string ContentType;
            public string ETag;
        }

        private class StoredFile
        {
            public byte[] Body;
            public string ContentType;
        }

        private class Session
        {
            public User User;
            public string Csrf;
        }

        private class User
        {
            public int Id;
            public string Email, Password, FirstName, LastName;
            public DateTime RegisteredAt;
            public JObject Settings = new JObject { ["boolean_settings"] = new JObject() };

            public string Name => $"{FirstName} {LastName}".Trim();
        }

        private class Lorvino
        {
            public string Oid, Title, Schema, Privacy, Xml, SyncInfo;
            public User Owner;
            public int Version;
            public DateTime ModifiedAt;
            public readonly Dictionary<string, byte[]> Previews = new Dictionary<string, byte[]>();

            /// <summary>
            /// Collaborators by email: "editor", "commenter" or "viewer".
            /// </summary>
            public readonly Dictionary<string, string> Roles = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            public string RoleOf(User user)
            {
                return user == Owner ? "owner" : Roles.TryGetValue(user.Email, out var role) ? role : null;
            }

            public void Store(string xml)
            {
                Xml = xml;
                Version++;
                SyncInfo = "v" + Version;
                ModifiedAt = DateTime.UtcNow;
            }
        }
    }
}
