/*
 * The LMS servers' replacement under stubs/ (see README): one small web server on 127.0.0.1 that
 * answers the site discovery service, the on-prem LMS site service (with its SCORM packages and
 * course pages) and the part of the cloud LMS service the app reaches, from the seed data in
 * seed/ beside it and from what the app posts. The port is 5080 unless `--port N` or the
 * LMS_SERVER_PORT variable says otherwise (0 picks a free port).
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.Logging;

namespace LmsServer
{
    /// <summary>
    /// Create builds a Kestrel app with one catch-all handler over a Store read from the seed
    /// folder, and Handle routes each request by path. Discovery requests and the cloud paths are
    /// answered first; the cloud paths need a Bearer token that decodes to a name containing '@'.
    /// Any other path must start with one of the store's site paths. Under a site, operations on
    /// the service route need Basic credentials accepted by Store.Authenticate, while package
    /// files, photos and course pages are served from the store directly. Unmatched paths and null
    /// store results give 404.
    /// </summary>
    public static class ServerHost
    {
        public const int DefaultPort = 5080;
        const string DataServicesNs = "http://schemas.microsoft.com/ado/2007/08/dataservices";

        public static void Main(string[] args)
        {
            var i = Array.IndexOf(args, "--port");
            var port = i >= 0 && i + 1 < args.Length ? args[i + 1] : Environment.GetEnvironmentVariable("LMS_SERVER_PORT");
            Create(string.IsNullOrEmpty(port) ? DefaultPort : int.Parse(port)).Run();
        }

        /// <summary>Builds the server on 127.0.0.1:port with a fresh store read from the seed folder; the caller starts it.</summary>
        public static WebApplication Create(int port, string seedFolder = null)
        {
            var store = new Store(seedFolder ?? Path.Combine(AppContext.BaseDirectory, "seed"));
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseKestrel(o => o.Listen(IPAddress.Loopback, port));
            var app = builder.Build();
            app.Run(context => Handle(context, store));
            return app;
        }

        static async Task Handle(HttpContext context, Store store)
        {
            var request = context.Request;
            var path = request.Path.Value ?? "";
            var origin = $"{request.Scheme}://{request.Host}";

            if (path.Equals("/discovery/sites", StringComparison.OrdinalIgnoreCase))
            {
                await WriteJson(context, store.GetSites(request.Query["domain"], origin));
                return;
            }
            if (path.StartsWith("/odata/v2/Users/me", StringComparison.OrdinalIgnoreCase) || path.StartsWith("/License/", StringComparison.OrdinalIgnoreCase))
            {
                await HandleCloud(context, store, path);
                return;
            }

            var sitePath = store.SitePaths.FirstOrDefault(p => path.StartsWith(p + "/", StringComparison.OrdinalIgnoreCase));
            if (sitePath == null)
            {
                context.Response.StatusCode = 404;
                return;
            }
            var rest = path.Substring(sitePath.Length);
            var site = origin + sitePath;

            if (rest.StartsWith(store.ServiceRoute + "/", StringComparison.OrdinalIgnoreCase))
            {
                await HandleService(context, store, rest.Substring(store.ServiceRoute.Length + 1), site);
            }
            else if (rest.StartsWith("/scorm/", StringComparison.OrdinalIgnoreCase))
            {
                var parts = rest.Substring("/scorm/".Length).Split('/', 2);
                var file = Guid.TryParse(parts[0], out var scormId) && parts.Length == 2 ? store.GetPackageFile(scormId, parts[1]) : null;
                if (file == null)
                {
                    context.Response.StatusCode = 404;
                    return;
                }
                context.Response.ContentType = new FileExtensionContentTypeProvider().TryGetContentType(file, out var type) ? type : "application/octet-stream";
                await context.Response.SendFileAsync(file);
            }
            else if (rest.StartsWith("/photos/", StringComparison.OrdinalIgnoreCase) && store.GetPhotoFile(rest.Substring("/photos/".Length)) is string photo)
            {
                context.Response.ContentType = "image/png";
                await context.Response.SendFileAsync(photo);
            }
            else if (rest.StartsWith("/courses/", StringComparison.OrdinalIgnoreCase)
                     && Guid.TryParse(rest.Substring("/courses/".Length), out var courseId) && store.GetCoursePage(courseId) is string page)
            {
                context.Response.ContentType = "text/html; charset=utf-8";
                await context.Response.WriteAsync(page);
            }
            else
            {
                context.Response.StatusCode = 404;
            }
        }

        /// <summary>The site service: every operation needs the Basic credentials of a seeded DOMAIN\user.</summary>
        static async Task HandleService(HttpContext context, Store store, string operation, string site)
        {
            var user = store.Authenticate(ReadBasic(context.Request));
            if (user == null)
            {
                context.Response.StatusCode = 401;
                context.Response.Headers.WWWAuthenticate = "Basic realm=\"LMS\"";
                return;
            }

            var query = context.Request.Query;
            Guid Id(string name) => Guid.TryParse(query[name], out var id) ? id : Guid.Empty;

            switch (operation.ToLowerInvariant())
            {
                case "getcurrentuserprofle":
                    await WriteXml(context, new XElement(XName.Get("GetCurrentUserProfle", DataServicesNs),
                        new XElement(XName.Get("ImageUrl", DataServicesNs), store.PhotoUrl(user, site)),
                        new XElement(XName.Get("LoginName", DataServicesNs), user.Login),
                        new XElement(XName.Get("Name", DataServicesNs), user.Name)));
                    return;
                case "islicenseacivated":
                    // A licence-server answer: the replacement never activates a licence.
                    await WriteXml(context, new XElement(XName.Get("IsLicenseAcivated", DataServicesNs), "false"));
                    return;
                case "getcoursestatuses":
                    await WriteJson(context, store.GetCourseStatuses(user, site));
                    return;
                case "getcurriculumstatuses":
                    await WriteJson(context, store.GetCurriculumStatuses(user, site));
                    return;
                case "getcoursestatus":
                    await WriteJson(context, store.GetCourseStatus(user, Id("courseId"), site));
                    return;
                case "getcurriculumstatus":
                    await WriteJson(context, store.GetCurriculumStatus(user, Id("curriculumId"), site));
                    return;
                case "getscorms":
                    await WriteJson(context, store.GetScorms(Id("courseId"), site));
                    return;
                case "getscormstatuses":
                    await WriteJson(context, store.GetScormStatuses(user, Id("courseId")));
                    return;
                case "getscormpackage":
                    var folder = store.GetPackageFolder(Id("scormId"));
                    if (folder == null)
                    {
                        context.Response.StatusCode = 404;
                        return;
                    }
                    context.Response.ContentType = "application/zip";
                    await context.Response.Body.WriteAsync(Zip(folder));
                    return;
                case "saveattempt" when HttpMethods.IsPost(context.Request.Method):
                    Attempt attempt;
                    try
                    {
                        attempt = await JsonSerializer.DeserializeAsync<Attempt>(context.Request.Body, Store.Json);
                    }
                    catch (JsonException)
                    {
                        attempt = null;
                    }
                    if (attempt == null)
                    {
                        context.Response.StatusCode = 400;
                        return;
                    }
                    var (code, saved) = store.SaveAttempt(user, attempt);
                    if (saved == null)
                    {
                        context.Response.StatusCode = code;
                        return;
                    }
                    await WriteJson(context, saved);
                    return;
                default:
                    context.Response.StatusCode = 404;
                    return;
            }
        }

        /// <summary>The cloud service as far as the app reaches it: the bearer token is Base64 of the user's sign-in name.</summary>
        static async Task HandleCloud(HttpContext context, Store store, string path)
        {
            string name = null;
            var header = (string)context.Request.Headers.Authorization ?? "";
            if (header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    name = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(7).Trim()));
                }
                catch (FormatException)
                {
                }
            }
            if (name == null || !name.Contains('@'))
            {
                context.Response.StatusCode = 401;
                return;
            }

            if (path.StartsWith("/License/", StringComparison.OrdinalIgnoreCase))
            {
                // A licence-server answer: the replacement never finds a valid licence.
                await WriteJson(context, new { AppType = path.Substring("/License/".Length), Valid = false, OfflinePlayer = false });
                return;
            }
            await WriteJson(context, store.GetCloudUser(name));
        }

        static (string, string) ReadBasic(HttpRequest request)
        {
            var header = (string)request.Headers.Authorization ?? "";
            if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                return (null, null);
            try
            {
                var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
                var colon = pair.IndexOf(':');
                return colon < 0 ? (null, null) : (pair.Substring(0, colon), pair.Substring(colon + 1));
            }
            catch (FormatException)
            {
                return (null, null);
            }
        }

        static byte[] Zip(string folder)
        {
            using (var memory = new MemoryStream())
            {
                using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
                {
                    foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                        zip.CreateEntryFromFile(file, Path.GetRelativePath(folder, file).Replace('\\', '/'));
                }
                return memory.ToArray();
            }
        }

        static Task WriteJson(HttpContext context, object value)
        {
            if (value == null)
            {
                context.Response.StatusCode = 404;
                return Task.CompletedTask;
            }
            context.Response.ContentType = "application/json; charset=utf-8";
            return context.Response.WriteAsync(JsonSerializer.Serialize(value, Store.Json));
        }

        static Task WriteXml(HttpContext context, XElement element)
        {
            context.Response.ContentType = "application/xml; charset=utf-8";
            return context.Response.WriteAsync(element.ToString(SaveOptions.DisableFormatting));
        }
    }
}
